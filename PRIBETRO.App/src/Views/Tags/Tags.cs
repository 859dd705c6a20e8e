/*
 * Lets the user build a list of tag strings and hands that list back to the page that opened it.
 * Tags come from three places: the constructor, typed text confirmed by the add image or the
 * finish button, and an autocomplete list filled by PaymentService.GetTagsAsync as the user types.
 * Each tag becomes a TagLabel in stkSelectedTags and a string in selectedTags, and tapping a label
 * removes both. On finish, back or disappearing, GoToBefore sends selectedTags once through
 * MessagingCenter, under a message name chosen by the opening page's exact type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Models;
using PRIBETRO.App.Services;
using PRIBETRO.App.Resources;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Internals;


using System.Runtime.ExceptionServices;


using PRIBETRO.App.Views.Payment.DARF;
using PRIBETRO.App.Views.Payment.Boleto;
using PRIBETRO.App.Views.Payment.GARE;
using PRIBETRO.App.Views.Payment.FGTS;
using PRIBETRO.App.Views.Payment.GPS;
using PRIBETRO.App.Views.BillsToPay;

namespace PRIBETRO.App.Views.Tags
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tags : ContentPage
    {
        /// <summary>
        /// Page that opened this one; its exact runtime type selects the message in GoToBefore and
        /// blocks typed tags in AddTag when it is a BillsToPayFilter.
        /// </summary>
        ContentPage NotificationPage;
        /// <summary>
        /// Set on the first GoToBefore call so the list is sent only once, even though finish or
        /// back and the later OnDisappearing each call it.
        /// </summary>
        bool isInCall;
        /// <summary>
        /// Strings kept in step with the TagLabels in stkSelectedTags; duplicate checks use this
        /// list, and it is what gets sent back.
        /// </summary>
        List<string> selectedTags = new List<string>();

        /// <summary>
        /// A null tags list starts the page empty; given tags are shown and recorded without a
        /// duplicate check, so repeated entries stay repeated.
        /// </summary>
        public Tags(ContentPage notification, List<string> tags)
        {
            InitializeComponent();
            // The overlay shown here is hidden again by EnableContent at the end of this same
            // synchronous constructor run.
            DisabledContent();

            this.isInCall = false;


            if(tags != null)
            {
                foreach (var tag in tags)
                {
                    var newTagLabel = new TagLabel();
                    newTagLabel.Image = (FileImageSource)(ImageSource.FromFile("remove.png"));
                    newTagLabel.Tag = tag;
                    // The lambda captures this label, so a tap passes exactly it to
                    // removeTag_Clicked as sender.
                    newTagLabel.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() => removeTag_Clicked(newTagLabel, null)),
                        NumberOfTapsRequired = 1
                    });
                    this.stkSelectedTags.Children.Add(newTagLabel);


                    this.selectedTags.Add(tag);
                }
            }
            

            // Tapping the add image commits the current entry text through AddTag.
            imgAddTag.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => AddTag())
            });
        

            this.NotificationPage = notification;
            this.getResources();
            this.EnableContent();
        }

        public void AddTag()
        {
            // Adds only when the text is non-empty, not already selected (exact, case-sensitive
            // match) and the opening page is not a BillsToPayFilter; otherwise nothing happens and
            // the text stays in the entry. For example, with "rent" selected, typing "Rent" still
            // adds a second tag.
            if (!selectedTags.Any(x => x.ToString() == this.txtTag.Text) && !string.IsNullOrEmpty(txtTag.Text) && NotificationPage.GetType() != typeof(BillsToPayFilter))
            {
                var newTagLabel = new TagLabel();
                newTagLabel.Image = (FileImageSource)(ImageSource.FromFile("remove.png"));
                newTagLabel.Tag = txtTag.Text;
                newTagLabel.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => removeTag_Clicked(newTagLabel, null)),
                    NumberOfTapsRequired = 1
                });
                this.stkSelectedTags.Children.Add(newTagLabel);


                this.selectedTags.Add(txtTag.Text);

                this.lstAutoCompleteTags.IsVisible = false;
                // Detaching the handler while clearing keeps the empty text from starting a new
                // tag search and showing the list again.
                this.txtTag.TextChanged -= txtTag_TextChanged;
                this.txtTag.Text = "";
                this.txtTag.TextChanged += txtTag_TextChanged;

            }
        }

        public void getResources()
        {
            this.Title = AppMsg.APP0109;
            this.lblpageSubtitle.Text = AppMsg.APP0201;
            this.lblTag.Text = AppMsg.APP0202;
            this.lblTags.Text = AppMsg.APP0203;
            this.btnFinish.Text = AppMsg.APP0204;

            // The suggestion list stays hidden until a search returns results.
            this.lstAutoCompleteTags.IsVisible = false;
            this.imgAddTag.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");
        }

       
        /// <summary>
        /// Each text change, including deletions, starts its own service query with the new text.
        /// </summary>
        async void txtTag_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var _tagSearch = await PaymentService.GetTagsAsync(e.NewTextValue);

                if (_tagSearch.Success)
                {
                    var tags = new List<TagModel>();

                    if (_tagSearch.Tags.Count > 0)
                    {

                        foreach (var tag in _tagSearch.Tags)
                        {
                            // Already selected tags are filtered out. If every suggestion is
                            // filtered, the list is still shown, only empty, because visibility
                            // follows the service count and not the filtered count.
                            if (!this.selectedTags.Any(x => x.ToString() == tag.Tag.ToString()))
                            {
                                tags.Add(tag);
                            }
                        }
                            
                        this.lstAutoCompleteTags.ItemsSource = tags;
                        this.lstAutoCompleteTags.IsVisible = true;
                    }
                    else
                    {
                        this.lstAutoCompleteTags.IsVisible = false;
                    }
                        

                }
                else
                    await DisplayAlert(AppMsg.APP_AlertTitleError, _tagSearch.Message, AppMsg.APP_AlertActionTextOkay);
            }
            catch (Exception ex)
            {
                // Failures are shown as an alert instead of escaping this async void handler,
                // where no caller could catch them.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }   

        void lstAutoCompleteTags_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null item arrives when the selection is cleared. Picking a suggestion skips
            // AddTag's BillsToPayFilter check, so it is the only way, besides the constructor, to
            // add tags for that page.
            if(e.SelectedItem != null && !selectedTags.Any(x => x.ToString() == ((TagModel)e.SelectedItem).Tag))
            {
                try
                {

                    var newTagLabel = new TagLabel();
                    newTagLabel.Image = (FileImageSource)(ImageSource.FromFile("remove.png"));
                    newTagLabel.Tag = ((TagModel)e.SelectedItem).Tag;
                    newTagLabel.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() => removeTag_Clicked(newTagLabel, null)),
                        NumberOfTapsRequired = 1
                    });
                    this.stkSelectedTags.Children.Add(newTagLabel);


                    this.selectedTags.Add(((TagModel)e.SelectedItem).Tag);

                    this.lstAutoCompleteTags.IsVisible = false;
                    this.txtTag.TextChanged -= txtTag_TextChanged;
                    this.txtTag.Text = "";
                    this.txtTag.TextChanged += txtTag_TextChanged;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            
        }

        private void removeTag_Clicked(object sender, EventArgs e)
        {
            // The sender is the TagLabel captured by its own tap command.
            var itemSelected = (TagLabel)sender;

            
            if (itemSelected.Tag != null)
            {
                this.stkSelectedTags.Children.Remove((TagLabel)sender);
                // List.Remove drops only the first equal string.
                selectedTags.Remove(itemSelected.Tag.ToString());
            }
        }

        void btnFinish_Clicked(object sender, EventArgs e)
        {
            // Text still in the entry is committed first, so it is included in what GoToBefore
            // sends.
            this.AddTag();
            this.GoToBefore();
            
            // Popping later raises OnDisappearing, whose GoToBefore call is then skipped because
            // isInCall is set.
            Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            this.GoToBefore();
            
            Navigation.PopAsync();
            // Returning true stops the default back handling, since the page pops itself here.
            return true;
        }

        protected override void OnDisappearing()
        {
            // Sends the list when the page is left by any route other than finish or
            // OnBackButtonPressed.
            this.GoToBefore();
        }

        protected void GoToBefore()
        {
            if (!this.isInCall)
            {
                this.isInCall = true;

                // Types are compared exactly, so a subclass of these pages, or any other page,
                // gets no message. The opening page itself is passed as the sender.
                if (NotificationPage.GetType() == typeof(PaymentDarf))
                {
                    MessagingCenter.Send((PaymentDarf)this.NotificationPage, "PaymentDarfTags", selectedTags);
                }
                else if (NotificationPage.GetType() == typeof(ResumeBoleto))
                {
                    MessagingCenter.Send((ResumeBoleto)this.NotificationPage, "PaymentBoletoTags", selectedTags);
                }
                else if (NotificationPage.GetType() == typeof(Transfer.Transfer))
                {
                    MessagingCenter.Send((Transfer.Transfer)this.NotificationPage, "TransferTags", selectedTags);
                }
                else if (NotificationPage.GetType() == typeof(BillsToPayFilter))
                {
                    MessagingCenter.Send((BillsToPayFilter)this.NotificationPage, "BillsToPayFilterTags", selectedTags);
                }
                else if (NotificationPage.GetType() == typeof(PaymentGare))
                {
                    MessagingCenter.Send((PaymentGare)this.NotificationPage, "PaymentGareTags", selectedTags);
                }
                else if (NotificationPage.GetType() == typeof(PaymentGps))
                {
                    MessagingCenter.Send((PaymentGps)this.NotificationPage, "PaymentGpsTags", selectedTags);
                }
                else if (NotificationPage.GetType() == typeof(PaymentFgts))
                {
                    MessagingCenter.Send((PaymentFgts)this.NotificationPage, "PaymentFgtsTags", selectedTags);
                }
            }
        }

        void DisabledContent()
        {
            // Dims the content and shows the loading indicator and mask; EnableContent reverses
            // all three.
            this.mainContent.Opacity = 0.2;
            this.absLoading.IsVisible = true;
            this.overlayMask.IsVisible = true;
        }

        void EnableContent()
        {
            this.mainContent.Opacity = 1;
            this.absLoading.IsVisible = false;
            this.overlayMask.IsVisible = false;
        }
    }
}
