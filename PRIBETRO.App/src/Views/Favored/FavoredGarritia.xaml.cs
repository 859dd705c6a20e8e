/*
 * Shows a Xamarin.Forms page that lists Direta favoreds, loaded page by page from FavoredService
 * and merged with the device address book by formatted phone number, with a name search.
 * GetFavored is the single load path: it dims the page, reads contacts when permission is granted,
 * fetches the page at index/size, merges the two, binds the sorted result and restores the page.
 * Scrolling to the last row, OnResume and the "FavoredList" message all call GetFavored again,
 * while index, isLoading and items carry the paging state between calls. The isInCall flag keeps
 * taps from pushing two pages at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Components;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Favored.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Plugin.ContactService;
using Plugin.ContactService.Shared;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Favored
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FavoredGarritia : BaseContentPage, IMainNavigation
	{
		/// <summary>
		/// Set while a tap or create handler awaits a navigation push, so a second tap in that time
		/// is ignored.
		/// </summary>
		bool isInCall;

		bool isLoading;
		/// <summary>
		/// Page size, also the step index moves by per page.
		/// </summary>
		int size = 300;
		/// <summary>
		/// All favoreds loaded so far across pages; rebuilt when index is 0 and appended to
		/// otherwise.
		/// </summary>
		ObservableCollection<FavoredModel> items;
		IList<Contact> contacts;
		/// <summary>
		/// Holds the collection GetGarritiaFavored returns, which is items itself, and
		/// Handle_ItemTapped searches it to find the tapped model.
		/// </summary>
		IList<FavoredModel> favoreds;
		/// <summary>
		/// The merged, sorted list bound to the list view, which the scroll check and the search
		/// filter both read.
		/// </summary>
		IList<FavoredMerged> FavoredsAndContacts;
		int index = 0;

		public FavoredGarritia()
		{

			// InitializeComponent has to run first, because GetFavored touches the named controls
			// before its first await.
			InitializeComponent();
			inicialize();
			GetFavored();
			listViewFavored.ItemAppearing += (object sender, ItemVisibilityEventArgs e) =>
			{
				// Skips while a request is in flight so scrolling cannot queue overlapping pages,
				// and guards the last shown row against an empty list.
				if (isLoading || FavoredsAndContacts == null || FavoredsAndContacts.Count == 0) return;
				if (e.Item == FavoredsAndContacts[FavoredsAndContacts.Count - 1])
				{
					// Moves the offset by one page, for example from 0 to 300, before the load.
					// GetGarritiaFavored takes it back if that page fails.
					index += size;
					GetFavored();
				}
			};
            Subscribe();
		}

		public override void OnResume(NavigationParam[] parameters)
		{
			// Restarting at offset 0 makes GetGarritiaFavored rebuild items instead of appending
			// to it.
			index = 0;
			size = 300;
			GetFavored();
		}

		void inicialize()
		{
			On<iOS>().SetUseSafeArea(true);

			Title = FavoredType.Direta.ToString();
			lblFavoredsNotFound.Text = AppMsg.App_ContentEmptyDefault;
			lblLoading.Text = AppMsg.APP0026;

			items = new ObservableCollection<FavoredModel>();
			listViewFavored.ItemsSource = items;

			txtSearchName.Placeholder = "Nome do contato ou favorecido";
		}

		async Task<bool> GetPermission()
		{
			var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Contacts);
			// The user is only prompted when the permission is not yet granted, and the method
			// returns true only for Granted.
			if (status != PermissionStatus.Granted)
			{
				var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Contacts });
				status = results[Permission.Contacts];
			}

			if (status == PermissionStatus.Granted)
			{
				return true;
			}

			return false;
		}

		public async void GetFavored()
		{
			try
			{
				DisabledContent();
				// MergeContacts removes matched contacts from this list, so each load reads the
				// address book again (empty when the permission is refused).
				contacts = await GetPermission() ? await GetContact() : new List<Contact>();
				favoreds = await GetGarritiaFavored();

				FavoredsAndContacts = MergeContacts(favoreds, contacts);
				listViewFavored.ItemsSource = FavoredsAndContacts;

				// Visibility depends on favoreds alone, so the search bar stays hidden when only
				// phone contacts exist.
				if (favoreds.Count == 0)
					search.IsVisible = false;
				else
					search.IsVisible = true;

				EnableContent();
			}
			catch (Exception ex)
			{
				await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
			}
		}

		public async Task<IList<FavoredModel>> GetGarritiaFavored()
		{
			try
			{
				isLoading = true;

				var response = await FavoredService.GetFavoredsAsync(FavoredType.Direta, index, size);
				if (Convert.ToBoolean(response.Success))
				{
					foreach (var favored in response.Favoreds)
					{
						// For Other-type favoreds only the phone is formatted, and the tax number
						// is blanked so it is neither formatted nor shown.
						if (favored.Type == FavoredType.Other)
						{
							favored.PhoneNumber = TextFormatter.PhoneFormat(favored.PhoneNumber);
							favored.TaxNumber = string.Empty;
						}
						else
						{
							if (!string.IsNullOrEmpty(favored.PhoneNumber))
								favored.PhoneNumber = TextFormatter.PhoneFormat(favored.PhoneNumber);

							// Strips every non-digit character, then parses the digits as a number
							// and formats them again. Parsing drops leading zeros and the mask
							// pads them back, so "01234567890" becomes "012.345.678-90". A value
							// with no digits makes Convert.ToUInt64 throw, and the catch below
							// handles it.
							var cpfNumberFiltered = Regex.Replace(favored.TaxNumber, "[^\\d]", "");

							if (cpfNumberFiltered.Length > 11)
							{
								// More than 11 digits uses the 14-digit mask, so "12345678000195"
								// becomes "12.345.678/0001-95".
								var cpfNumberForm = Convert.ToUInt64(cpfNumberFiltered);
								cpfNumberFiltered = cpfNumberForm.ToString(@"00\.000\.000\/0000\-00");
							}
							else
							{
								var cpfNumberForm = Convert.ToUInt64(cpfNumberFiltered);
								cpfNumberFiltered = cpfNumberForm.ToString(@"000\.000\.000\-00");
							}
							favored.TaxNumber = cpfNumberFiltered;
						}
					}

					if (index == 0)
						items = new ObservableCollection<FavoredModel>();

					foreach (var favored in response.Favoreds)
					{
						items.Add(favored);
					}
				}
				else
				{
					// A failed next page takes the offset back, so it is asked for again.
					if (index > 0) index -= size;
					NavigationService.GoToErrorPage(response);
				}

				isLoading = false;
			}
			catch (Exception ex)
			{
				if (index > 0) index -= size;
				isLoading = false;
				await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
			}

			// Returns every page accumulated so far, not just this response, so MergeContacts
			// always sees the full loaded list.
			return items;
		}

		public async Task<IList<Contact>> GetContact()
		{
			IList<Contact> contacts = new List<Contact>();
			contacts = await CrossContactService.Current.GetContactListAsync();

			return contacts;
		}

		/// <summary>
		/// Makes one row per favored and one per unmatched contact. A favored whose formatted phone
		/// equals a contact's formatted phone becomes HaveAccountAndIsFavored and takes that
		/// contact out of the list. Other unmatched favoreds become JustHaveAccount, or JustContact
		/// when their type is Other.
		/// </summary>
		public IList<FavoredMerged> MergeContacts(IList<FavoredModel> favoreds, IList<Contact> contacts)
		{
			var favoredsAndContacts = new List<FavoredMerged>();

			foreach (var favored in favoreds)
			{
				if (favored.PhoneNumber != null)
				{
					bool matchedContact = false;

					foreach (var contact in contacts)
					{
						// Formatting both sides lets numbers written with different punctuation
						// still match.
						var contactFone = TextFormatter.PhoneFormat(contact.Number);
						var phoneFormat = TextFormatter.PhoneFormat(favored.PhoneNumber);
						if (contactFone == phoneFormat)
						{
							favoredsAndContacts.Add(new FavoredMerged
							{
								Name = favored.Name,
								TaxNumber = favored.TaxNumber,
								Number = phoneFormat,
								Type = ContactType.HaveAccountAndIsFavored
							});

							// The break right after Remove ends the loop, so the enumerator never
							// advances over the changed list. Removing the contact also keeps it
							// from being added again as a plain contact below.
							contacts.Remove(contact);
							matchedContact = true;
							break;
						}
					}


                    if (!matchedContact && favored.Type != FavoredType.Other)
                    {
                        favoredsAndContacts.Add(new FavoredMerged
                        {
                            Name = favored.Name,
                            TaxNumber = favored.TaxNumber,
                            Number = favored.PhoneNumber != null && favored.PhoneNumber != "" ? favored.PhoneNumber : "Número não cadastrado",
                            Type = ContactType.JustHaveAccount
                        });
                    }
                    else if (!matchedContact && favored.Type == FavoredType.Other)
                    {
                        favoredsAndContacts.Add(new FavoredMerged
                        {
                            Name = favored.Name,
                            TaxNumber = string.Empty,
                            Number = favored.PhoneNumber != null && favored.PhoneNumber != "" ? favored.PhoneNumber : "Número não cadastrado",
                            Type = ContactType.JustContact
                        });
                    }
				}
				else
				{
					// A favored with no phone cannot match a contact, so it always becomes
					// JustHaveAccount.
					var phoneFormat = TextFormatter.PhoneFormat(favored.PhoneNumber);
					favoredsAndContacts.Add(new FavoredMerged
					{
						Name = favored.Name,
						TaxNumber = favored.TaxNumber,
						Number = phoneFormat,
						Type = ContactType.JustHaveAccount
					});
				}
			}

			// Only contacts that matched no favored remain here. Their TaxNumber slot carries a
			// label in place of a document number.
			foreach (var contact in contacts)
			{
				var phoneFormat = TextFormatter.PhoneFormat(contact.Number);

				favoredsAndContacts.Add(new FavoredMerged
				{
					Name = contact.Name,
					TaxNumber = "Contato telefônico",
					Number = phoneFormat,
					Type = ContactType.JustContact
				});
			}
			ToggleEmptyContent(favoredsAndContacts.Count);

			// The row icons and the tax-number line depend only on Type. The transfer icon shows
			// only for matched favoreds, and JustContact rows show neither icon.
			foreach (var favoriteMerged in favoredsAndContacts)
			{
				if (favoriteMerged.Type == ContactType.HaveAccountAndIsFavored)
				{
					favoriteMerged.IsVisibleIconFavoredGarriTia = true;
					favoriteMerged.IsVisibleIconTransferd = true;
					favoriteMerged.IsVisibleTaxNumber = true;
				}
				else if (favoriteMerged.Type == ContactType.JustHaveAccount)
				{
					favoriteMerged.IsVisibleIconFavoredGarriTia = true;
					favoriteMerged.IsVisibleIconTransferd = false;
					favoriteMerged.IsVisibleTaxNumber = true;
				}
				else {
					favoriteMerged.IsVisibleIconFavoredGarriTia = false;
					favoriteMerged.IsVisibleIconTransferd = false;
					favoriteMerged.IsVisibleTaxNumber = false;
				}
			}
			// Sorts by the numeric order of the ContactType values first, then by name within each
			// type.
			return favoredsAndContacts.OrderBy(c => c.Type).ThenBy(c => c.Name).ToList();
		}


		async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (isInCall) return;
			isInCall = true;

			try
			{
				var favored = (FavoredMerged)e.Item;

				if (favored.Type == ContactType.JustHaveAccount || favored.Type == ContactType.HaveAccountAndIsFavored)
				{
					FavoredModel favoredModel = null;
					if (favored.Type == ContactType.HaveAccountAndIsFavored || favored.Type == ContactType.JustHaveAccount)
					{
						// A favored with a blank tax number, such as an Other-type one, is found
						// by phone, and every other favored is found by tax number.
						if (string.IsNullOrEmpty(favored.TaxNumber))
						{
							favoredModel = favoreds.FirstOrDefault(x => x.PhoneNumber == favored.Number);
						}
						else {						
							favoredModel = favoreds.FirstOrDefault(x => x.TaxNumber.Equals(favored.TaxNumber)); 
						}
						// Changes the shared model held in favoreds, so the Direta type stays on
						// it for later taps until the next reload.
						favoredModel.Type = FavoredType.Direta;
					}
					else {
						favoredModel = favoreds.FirstOrDefault(x => x.PhoneNumber.Equals(favored.Number));
					}

					await Navigation.PushAsync(new FavoredDetails(favoredModel, true));
				}
				else if (favored.Type == ContactType.JustContact)
				{
					await Navigation.PushAsync(new InviteContact(favored));
				}
			}
			finally
			{
				// Resets in finally so a failed push does not block every later tap.
				isInCall = false;
			}
		}

		async void CreateFavored_Clicked(object sender, EventArgs e)
		{
			if (isInCall) return;
			isInCall = true;

			try
			{
				await Navigation.PushAsync(new FavoredCreate(this));
			}
			finally
			{
				isInCall = false;
			}
		}

		/// <summary>
		/// Shows either the list or the empty-state view, never both.
		/// </summary>
		void ToggleEmptyContent(int itemsCount)
		{
			if (itemsCount > 0)
			{
				listViewFavored.IsVisible = true;
				EmptyContent.IsVisible = false;
			}
			else
			{
				listViewFavored.IsVisible = false;
				EmptyContent.IsVisible = true;
			}
		}

		void DisabledContent()
		{
			// Dims the content and shows the overlay so the page cannot be used while a load runs.
			mainContent.Opacity = 0.2;
			absLoading.IsVisible = true;
			overlayMask.IsVisible = true;
		}

		void EnableContent()
		{
			mainContent.Opacity = 1;
			absLoading.IsVisible = false;
			overlayMask.IsVisible = false;
		}

		protected override bool OnBackButtonPressed()
		{
			// Closes the side menu and swaps the main page for Index. Returning true stops the
			// default back navigation.
			App.MasterDetailPage.IsPresented = false;
			NavigationService.SetMainPage<Index.Index>();

			return true;
		}

        void Subscribe()
        {
            // The FilterMessage.FavoredAssigned flag lets only a call made while it is still false
            // register the handler, so later page instances do not add duplicate subscriptions.
            if (!FilterMessage.FavoredAssigned)
            {
                MessagingCenter.Subscribe<ContentPage, string>(this, "FavoredList",
                                                                   (sender, item) =>
                {
                    // Runs inicialize again before reloading, which rebinds a new empty items
                    // collection and resets the labels.
                    inicialize();
                    GetFavored();
                });
                FilterMessage.FavoredAssigned = true;
            }
        }
        void InputSearch_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
			// Both sides are lowercased, so the match ignores case, and a null or empty text
			// brings back the full merged list.
			string textValue = e.NewTextValue?.ToLower();

			if (string.IsNullOrEmpty(textValue))
			{
				listViewFavored.ItemsSource = FavoredsAndContacts;
			}
			else
			{
				// Filters by name only and binds a new list, so FavoredsAndContacts itself stays
				// whole for the next search.
				listViewFavored.ItemsSource = FavoredsAndContacts.Where(f => f.Name.ToLower().Contains(textValue)).ToList();
			}
		}
    }
}
