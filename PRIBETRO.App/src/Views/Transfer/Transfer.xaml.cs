/*
 * Runs a Xamarin.Forms page that shows the details of a chosen favored party and collects a
 * transfer's value, date, description, tags and images. The constructor builds the controls, sets
 * the label texts, adds tap gestures that open the Tags page with the current tag list, subscribes
 * to MessagingCenter messages and then fills the form from Favored. Tags and image data come back
 * as messages: "TransferTags" replaces the tag list and rebuilds its labels, and "TransferImage"
 * replaces the image model. The transfer button is enabled only while the value field parses to a
 * positive decimal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Transfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Transfer : ContentPage
    {
        /// <summary>
        /// Set only when a non-null favored is passed to the constructor or OnResume; a null
        /// argument keeps the earlier value.
        /// </summary>
        Models.Favored.FavoredModel Favored;
        DateTime? ExpectedTransferDate;
        bool isInCall;
        /// <summary>
        /// Lets repeated toolbar taps push only one Tags page; cleared in OnAppearing and when the
        /// "TransferTags" message arrives.
        /// </summary>
        bool isInCallTags = false;
        /// <summary>
        /// Set by inicialize from the caller's flag and cleared in OnAppearing after the single
        /// page removal.
        /// </summary>
        bool isFromCreate;

        /// <summary>
        /// Handed to each Tags page and replaced as a whole by the list in the "TransferTags"
        /// message.
        /// </summary>
        List<string> tags = new List<string>();
        InputPaymentImageModel inputPaymentImageModel = new InputPaymentImageModel();

        public Transfer(Models.Favored.FavoredModel favored, bool _isFromCreate)
        {
            InitializeComponent();
            Initialize();
            animationPageSubtitle();

            // Sets isFromCreate here so the value is ready when OnAppearing first runs.
            inicialize(_isFromCreate);

            boxTags.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this,tags));
                })
            });

            imgAdd.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                })
            });

            Subscribe();
            SubscribeButtons();

            if (favored != null)
            {
                this.Favored = favored;
            }

            // Runs after Favored is assigned, so the form shows the passed party; with a null
            // favored it only toggles the loading overlay.
            GetFavoredDetails();
        }

        public void Initialize()
        {
            On<iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// Repeats the constructor's setup without Subscribe or SubscribeButtons, so the
        /// MessagingCenter handlers are not registered twice. InitializeComponent rebuilds the
        /// controls, which is why both tap gestures are added again. Tags and image model are reset
        /// last, dropping earlier selections.
        /// </summary>
        public void OnResume(Models.Favored.FavoredModel favored, bool isFromCreate)
        {
            InitializeComponent();
            animationPageSubtitle();
            inicialize(isFromCreate);

            boxTags.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                })
            });

            imgAdd.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                })
            });

            if (favored != null)
            {
                this.Favored = favored;
            }

            GetFavoredDetails();

            tags = new List<string>();
            inputPaymentImageModel = new InputPaymentImageModel();
        }

        protected override void OnAppearing()
        {
            isInCallTags = false;

            if (isFromCreate)
            {
                // Count - 2 is the page just below this one: with the stack [Home, CreateFavored,
                // Transfer], Count is 3 and index 1 is removed, so Back returns to Home. The stack
                // needs at least two pages.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                isFromCreate = false;
            }
        }

        void Subscribe()
        {
            // Writes the new id into the Favored object this page currently holds.
            MessagingCenter.Subscribe<Transfer, long>(this, "FavoredCreated", (sender, item) =>
            {
                this.Favored.FavoredId = item;
            });

            MessagingCenter.Subscribe<Transfer, List<string>>(this, "TransferTags", (sender, item) =>
            {
                isInCallTags = false;
                if (item != null)
                {
                    // Clearing first makes the shown labels match exactly the new list; a null
                    // payload leaves both list and labels unchanged.
                    stkTagsSelect.Children.Clear();
                    tags = item;
                    foreach (var result in tags)
                    {
                        var l = new TagLabel();
                        l.Tag = result;

                        stkTagsSelect.Children.Add(l);
                    }

                }
            });

            // Registered with ContentPage as the sender type, so a message from any page type is
            // accepted.
            MessagingCenter.Subscribe<ContentPage, InputPaymentImageModel>(this, "TransferImage", (sender, item) =>
            {
                if (item != null)
                {
                    inputPaymentImageModel = item;
                }
            });
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (!isInCallTags)
            {
                isInCallTags = true;
                await Navigation.PushAsync(new Tags.Tags(this, tags));
            }
        }

        private void inicialize(bool _isFromCreate)
        {
            On<iOS>().SetUseSafeArea(true);
            Title = AppMsg.APP0245;
            lblValue.Text = AppMsg.APP0042;
            lblRateValue.Text = AppMsg.APP0789;
            lblDate.Text = AppMsg.APP0170;
            lblDescription.Text = AppMsg.APP0059;
            lblName.Text = AppMsg.APP0161;
            lblTaxNumber.Text = AppMsg.APP0162;
            lblBankCode.Text = AppMsg.APP0077;
            lblAccountType.Text = AppMsg.APP0169;
            lblBankBranch.Text = AppMsg.APP0056;
            lblBankAccount.Text = AppMsg.APP0163;
            lblOwnership.Text = AppMsg.APP0188;
            btnTransfer.Text = AppMsg.APP0165;
            lblTag.Text = AppMsg.APP0109;
            lblInfos.Text = AppMsg.APP0168.ToUpper();
            lblpageSubtitle.Text = AppMsg.APP0244;
            btnImages.Text = AppMsg.APP0113;
            activeIndicator.Text = AppMsg.APP0026;

            // Loaded from an embedded resource by its full resource name.
            imgAdd.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");
            isFromCreate = _isFromCreate;
        }

        async void animationPageSubtitle()
        {
            // Fades out over 5000 ms; callers don't await it, so the constructor carries on at
            // once.
            await pageSubtitle.FadeTo(0, 5000);
        }

        // Populates the form with the selected favored data
        public void GetFavoredDetails()
        {
            // The overlay is shown and hidden inside this one synchronous call.
            DisabledContent();

            if (Favored != null)
            {
                if(Favored.Type != FavoredType.Direta)
                {
                    txtBankCode.Text = Favored.BankName;
                    // Maps the numeric account type to its display text; First throws if no entry
                    // matches Favored.AccountType.
                    txtAccountType.Text = BankingDataAccountTypeClass.GetBankingDataAccountType().Where(x => (BankingDataAccountType)x.Key == Favored.AccountType).First().Value.ToString();
                    txtBankBranch.Text = Favored.BankBranch;
                    // Joins account and check digit, e.g. "1234" and "5" give "1234-5".
                    txtBankAccount.Text = Favored.BankAccount + "-" + Favored.BankAccountDigit;
                }

                txtName.Text = Favored.Name;
                txtTaxNumber.Text = Favored.TaxNumber;

                if(Favored.Ownership != null) {
                    // Capitalises only the first letter, e.g. "JOINT" gives "Joint"; Substring(0,
                    // 1) needs at least one character.
                    txtOwnership.Text = Favored.Ownership.Substring(0, 1).ToUpper() + Favored.Ownership.Substring(1).ToLower();
                }
                // Hides the bank block for Direta, matching the bank fields skipped above.
                stkInfoBankType.IsVisible = Favored.Type != FavoredType.Direta;
            }

            EnableContent();
        }

        private async void GetTransferRateValue()
        {
        }

        async void btnTransfer_Clicked(object sender, EventArgs e) {
        }

        private void DisabledContent()
        {
            mainContent.Opacity = 0.2;

            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        private void EnableContent()
        {
            mainContent.Opacity = 1;

            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        //valida se os campos do formulario estao preenchidos
        private void formIsFilled(object sender, TextChangedEventArgs e)
        {
            decimal value;
            // Strips every character except digits and dots before parsing: "R$ 1,250.75" becomes
            // "1250.75" and enables the button, "abc" becomes "" and fails, and "0.00" parses to 0
            // and disables it.
            if (!decimal.TryParse(Regex.Replace(txtValue.Text ?? "", "[^\\d.]", ""), out value) || value <= 0)
            {
                btnTransfer.IsEnabled = false;
            }
            else
            {
                btnTransfer.IsEnabled = true;
            }
        }

        //metodo para fixar o proximo focus na digitacao das entradas
        private void setFocusNextField(object sender, EventArgs e)
        {
            // Moves focus from value to date to description; any other sender changes nothing.
            if (sender == txtValue)
            {
                dtDate.Focus();
            }
            else if (sender == dtDate)
            {
                txtDescription.Focus();
            }
        }

        private void txtValue_Unfocused(object sender, FocusEventArgs e)
        {
           // Called each time the value field loses focus.
           GetTransferRateValue();
        }
    }
}
