/*
 * Shows the signed-in user's person groups as a list of clients, sorted by name, narrowed by the
 * search box, with tax numbers reformatted. Tapping a client asks UserService whether terms are
 * signed and copies the group's id, name, bank data and tax number into LoginProvider. It then
 * tells the menu page which items to remove and either replaces the main page with Index or pushes
 * the Terms page. Both constructors and OnResume run inicialize, which sets the texts and rebuilds
 * the list.
 */
#pragma warning disable 1591

using System;
using System.Linq;

using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace PRIBETRO.App.Views.Client
{
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class Client : BaseContentPage
	{
		public Client()
		{
			InitializeComponent();
			inicialize();
		}

		public Client(global::Xamarin.Forms.ContentPage authorizationRoot)
		{
			InitializeComponent();
			inicialize();
		}

		public override void OnResume(Code.NavigationParam[] parameters)
		{
			inicialize();
		}

		/// <summary>
		/// Rebuilds the list with no filter, so resuming the page clears any earlier search result.
		/// </summary>
		private void inicialize() {
			this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
			Title = PRIBETRO.App.Resources.AppMsg.APP0158;
			SetClients();

			lblpageSubtitle.Text = PRIBETRO.App.Resources.AppMsg.APP0182; 
			chooseAccount.Text = PRIBETRO.App.Resources.AppMsg.APP0706;
			accountSearch.Placeholder = PRIBETRO.App.Resources.AppMsg.APP0707;
		}

		/// <summary>
		/// The filter is compared with upper-cased name and tax number, so callers must pass it
		/// already upper-cased; a null or empty filter keeps every group.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Models.Client.ClientModel> GetClients(string filter = null)
		{
			var personGroups = new System.Collections.ObjectModel.ObservableCollection<Models.Client.ClientModel>();

			var ordered = Code.LoginProvider.PersonGroups.OrderBy(x => {
				return x.Name;
			});

			foreach (Models.PersonGroup.PersonGroupModel ex in ordered)
			{
				if (!string.IsNullOrEmpty(filter))
				{
					string name = ex.Name.ToUpper();
					string taxNumber = ex.TaxNumber.ToUpper();

					// A group is kept if either field contains the filter, so a search on part of
					// a formatted or raw tax number matches as stored.
					if (!name.Contains(filter) && !taxNumber.Contains(filter))
					{
						continue;
					}
				}

				// Keeps digits only, so any existing punctuation is dropped before the mask is
				// applied; a tax number with no digits makes Convert.ToUInt64 throw.
				string tax = System.Text.RegularExpressions.Regex.Replace(ex.TaxNumber, @"[^\d]", "");
			    // Above 11 digits the 14-digit mask is used, otherwise the 11-digit one; for
			    // example "12345678901" becomes "123.456.789-01", and leading zeros lost by the
			    // number are padded back by the mask.
			    if (tax.Length > 11)
			        tax = Convert.ToUInt64(tax).ToString(@"00\.000\.000\/0000\-00");
                else
                    tax = Convert.ToUInt64(tax).ToString(@"000\.000\.000\-00");

                var pGroup = new PRIBETRO.App.Models.Client.ClientModel();
				pGroup.Name = ex.Name;
				pGroup.TaxNumber = tax;
				pGroup.PersonGroupId = ex.PersonGroupId.Value;
				pGroup.Bank = ex.Bank;
				pGroup.BankBranch = ex.BankBranch;
				pGroup.BankAccount = ex.BankAccount;
				pGroup.BankAccountDigit = ex.BankAccountDigit;

				personGroups.Add(pGroup);

			}
			return personGroups;
		}

		public void SetClients()
		{
			listViewClient.ItemsSource = GetClients();
		}

		async public void Handle_ItemTappedAsync(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			try
			{
				var personGroup = (Models.Client.ClientModel)e.Item;

				var jPersonGroupId = new  Models.Client.JSON.JsonSendPersonGroupId{
					PersonGroupId = personGroup.PersonGroupId
				};

				// The terms answer is awaited before any selection is stored, so a failing call
				// leaves LoginProvider unchanged and ends in the alert.
				var jsonTerms = await Services.UserService.IsSigned(jPersonGroupId);

				PRIBETRO.App.Code.LoginProvider.SetCurrentPersonGroupId(personGroup.PersonGroupId);
				PRIBETRO.App.Code.LoginProvider.SetCurrentNamePersonGroup(personGroup.Name);

				PRIBETRO.App.Code.LoginProvider.SetCurrentBankInfos(
					personGroup.Bank,
					personGroup.BankBranch,
					personGroup.BankAccount,
					personGroup.BankAccountDigit);

				// Stores digits only, undoing the display mask added in GetClients.
				PRIBETRO.App.Code.LoginProvider.SetCurrentTaxNumberPersonGroup(
					System.Text.RegularExpressions.Regex.Replace(personGroup.TaxNumber, @"[^\d]", ""));

				// remove as páginas que não conseguem acessar de acordo com as permissões: não listadas, observadas ou somente leitura

				var removeItems = await Code.NavigatorHelper.GetItemsInMenuToRemove(personGroup.PersonGroupId);

				// The menu page is reached as the master of App.MasterDetailPage and receives the
				// items to drop for this group.
				Xamarin.Forms.MessagingCenter.Send(
					(Views.Index.MenuPage)App.MasterDetailPage.Master,
					"MenuItemRemoved",
					removeItems);

				string APP0199low = PRIBETRO.App.Resources.AppMsg.APP0199.ToLower();

				// Either signed terms or the APP0199 resource text matching "garritia" skips the
				// Terms page.
				if (jsonTerms.TermsOfService.IsSigned || APP0199low == "garritia")
				{
					Xamarin.Forms.MessagingCenter.Send(
						(Views.Index.MenuPage)App.MasterDetailPage.Master,
						"LoginSetted",
						Code.LoginProvider.SocialSecurity);

					Xamarin.Forms.MessagingCenter.Send(
						(Views.Index.MenuPage)App.MasterDetailPage.Master,
						"NameSetted",
						Code.LoginProvider.Name);

					Xamarin.Forms.MessagingCenter.Send(
						(Views.Index.MenuPage)App.MasterDetailPage.Master,
						"PersonGroupSetted");

					Services.NavigationService.SetMainPage<Index.Index>();
				}
				else
				{
					// redireciona para aceite dos termos e exibe
					await Navigation.PushAsync(new Terms(personGroup.PersonGroupId));
				}

				jsonTerms = null;
			}
			catch (Exception ex)
			{
				// Any exception in the tap flow is shown as an alert with its message.
				await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message , PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
			}
		}

		/// <summary>
		/// Events for event input for search input.
		/// </summary>
		/// <param name="sender">Sender element</param>
		/// <param name="e">Generic event interface element</param>
		void InputSearch_TextChanged (object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			// upper string for compare
			var filter = e.NewTextValue?.ToUpper ();

			// reset the results
			if (e.NewTextValue == null || e.NewTextValue == String.Empty) {
				// Empty or cleared text restores the full list.
				SetClients ();
				return;
			}

			listViewClient.ItemsSource = GetClients (filter);
		}

		protected override bool OnBackButtonPressed ()
		{
			Services.NavigationService.SetMainPage<Index.Index>();
			// Returning true stops the default back navigation; Index is set as the main page
			// instead.
			return true;
		}
	}
}

#pragma warning restore 1591
