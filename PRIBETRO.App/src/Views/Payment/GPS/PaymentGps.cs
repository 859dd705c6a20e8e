/*
 * Implements a form page for entering a payment: it fills its labels with localized text, masks
 * the tax-number and jurisdiction-date entries as the user types, and moves focus from field to
 * field on completion. Tag selection runs through a separate Tags page that gets this page and the
 * current list. Results come back by MessagingCenter: one message replaces the stored image model
 * and another replaces the tag list and rebuilds the tag labels. The image model and the tag list
 * are the state those messages and OnResume share.
 */
using System;
using System.Collections.Generic;
using Plugin.Media;
using Plugin.Media.Abstractions;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text.RegularExpressions;
using PRIBETRO.App.Models.Payment;
using Plugin.ContactService;
using Plugin.ContactService.Shared;

namespace PRIBETRO.App.Views.Payment.GPS
{
    public partial class PaymentGps : ContentPage
    {
        /// <summary>
        /// Replaced whole by the "PaymentGpsImage" message; OnResume and inicialize make sure it is
        /// never null.
        /// </summary>
        InputPaymentImageModel inputPaymentImageModel;
        /// <summary>
        /// Handed by reference to the Tags page and replaced by the "PaymentGpsTags" message rather
        /// than edited in place.
        /// </summary>
        private List<string> tags = new List<string>();

        public PaymentGps()
        {
            InitializeComponent();

            inicialize();
            
            // The tag box and the add image both open the same Tags page.
            boxTags.GestureRecognizers.Add(new TapGestureRecognizer{
                Command = new Command(() => { 
                    Navigation.PushAsync(new Tags.Tags(this, this.tags));
                })
            });

            imgAdd.GestureRecognizers.Add(new TapGestureRecognizer{
                Command = new Command(() => { 
                    Navigation.PushAsync(new Tags.Tags(this, this.tags));
                })
            });

            Subscribe();
        }

        /// <summary>
        /// Sets only UI text and the add image, so it can be called again after
        /// InitializeComponent; it keeps an existing image model.
        /// </summary>
        public void inicialize()
        {
            Title = AppMsg.APP0337;

            lblLoading.Text = AppMsg.APP0026;
            btnToPay.Text = AppMsg.APP0032;
            btnImages.Text = AppMsg.APP0113;
            lblContributorTaxNumber.Text = AppMsg.APP0015;
            lblPaymentDate.Text = AppMsg.APP0183;
            lblPaymentCode.Text = AppMsg.APP0303;
            lblJurisdictionDate.Text = AppMsg.APP0341;
            lblPrincipalValue.Text = AppMsg.APP0324;
            lblDueDate.Text = AppMsg.APP0022;
            lblOtherValues.Text = AppMsg.APP0325;
            lblFineInterestValue.Text = AppMsg.APP0326;
            lblInfosPaymentExtra.Text = AppMsg.APP0025;
            lblInfos.Text = AppMsg.APP0034;
            lblDescription.Text = AppMsg.APP0059;
            lblTags.Text = AppMsg.APP0109;
            lblpageSubtitle.Text = AppMsg.APP0347;
            imgAdd.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");

            if (inputPaymentImageModel == null){
                inputPaymentImageModel = new InputPaymentImageModel();
            }
        }

        /// <summary>
        /// Rebuilds the controls and tap handlers, then drops any selected tags and image so the
        /// form starts empty.
        /// </summary>
        public void OnResume ()
        {
            InitializeComponent();

            inicialize();

            boxTags.GestureRecognizers.Add(new TapGestureRecognizer{
                Command = new Command(() => { 
                    Navigation.PushAsync(new Tags.Tags(this, this.tags));
                })
            });

            imgAdd.GestureRecognizers.Add(new TapGestureRecognizer{
                Command = new Command(() => { 
                    Navigation.PushAsync(new Tags.Tags(this, this.tags));
                })
            });

            tags = new List<string>(); 
            inputPaymentImageModel = new InputPaymentImageModel();

            this.Parent = null;
        }

        private void Subscribe() 
        {
            // Accepts the image model from any ContentPage sender; a null payload keeps the
            // current model.
            MessagingCenter.Subscribe<ContentPage, InputPaymentImageModel>(this, "PaymentGpsImage", (sender, item) => {
                if (item != null)
                {
                    inputPaymentImageModel = item;
                }
            });

            // Only messages sent with a PaymentGps sender reach this handler; the visible tag
            // labels are cleared and rebuilt from the new list.
            MessagingCenter.Subscribe<PaymentGps, List<string>>(this, "PaymentGpsTags", (sender, item) => {
                if (item != null)
                {
                    stkTagsSelect.Children.Clear();
                    tags = item;

                    foreach (var tag in tags)
                    {
                        var label = new TagLabel();
                        label.Tag = tag;
                        stkTagsSelect.Children.Add(label);
                    }
                }
            });
        }

        void txtContributorTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            taxNumberAndSocialSecurityMask(sender, e);
        }

        /// <summary>
        /// Keeps only digits, at most 14, and inserts separators by 1-based digit position.
        /// "12345678901" has 11 digits and becomes "123.456.789-01"; "12345678000195" has 14 and
        /// becomes "12.345.678/0001-95". Applying the mask to its own output gives the same string,
        /// so writing Text back settles.
        /// </summary>
        void taxNumberAndSocialSecurityMask(object sender, EventArgs e)
        {
            var args = e as TextChangedEventArgs;
            if (args.NewTextValue != args.OldTextValue)
            {
                var entryValue = (Entry)sender;
                var val = Regex.Replace(args.NewTextValue, "[^\\d]", "");
                if (val.Length > 14)
                    val = val.Remove(14);
                var newVal = string.Empty;
                // More than 11 digits switches to the longer pattern, so 12 digits "123456789012"
                // become "12.345.678/9012".
                var isPJ = (val.Length > 11);
                var countPos = 1;
                foreach (var c in val)
                {
                    if (isPJ && (countPos == 3 || countPos == 6))
                        newVal += ".";
                    else if (!isPJ && (countPos == 4 || countPos == 7)) //CPF
                        newVal += ".";
                    else if (isPJ && countPos == 9) //CNPJ
                        newVal += "/";
                    else if (isPJ && countPos == 13) //CNPJ
                        newVal += "-";
                    else if (!isPJ && countPos == 10) //CPF
                        newVal += "-";

                    newVal += c.ToString();
                    countPos++;
                }
                entryValue.Text = newVal;
            }
        }

        /// <summary>
        /// Moves focus along the form in field order; txtFineInterestValue is the last field and
        /// has no next step.
        /// </summary>
        void value_Completed(object sender, EventArgs e)
        {
            if (sender == txtContributorTaxNumber)
            {
                dtPaymentDate.Focus();
            }
            else if (sender == dtPaymentDate)
            {
                txtPaymentCode.Focus();
            }
            else if (sender == txtPaymentCode)
            {
                txtJurisdictionDate.Focus();
            }
            else if (sender == txtJurisdictionDate)
            {
                txtPrincipalValue.Focus();
            }
            else if (sender == txtPrincipalValue)
            {
                txtOtherValues.Focus();
            }
            else if (sender == txtOtherValues)
            {
                txtFineInterestValue.Focus();
            }
        }

        /// <summary>
        /// Keeps at most six digits and puts "/" before the third, so "032024" becomes "03/2024"
        /// and "0" stays "0".
        /// </summary>
        void txtJurisdictionDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            var args = e;
            if (args.NewTextValue != args.OldTextValue)
            {
                var entryValue = (Entry)sender;
                var val = Regex.Replace(args.NewTextValue, "[^\\d]", "");
                if (val.Length > 6)
                    val = val.Remove(6);
                var newVal = string.Empty;
                var countPos = 1;
                foreach (var c in val)
                {
                    if (countPos == 3) //Rule for month
                    {
                        newVal += "/"; 
                    }

                    newVal += c.ToString();
                    countPos++;
                }
                entryValue.Text = newVal;
            }
        }
    }
}
