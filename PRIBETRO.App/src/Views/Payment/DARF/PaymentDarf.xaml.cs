/*
 * Builds a Xamarin.Forms payment entry page: it fills labels from AppMsg, sets all three dates to
 * today and shows or hides fields by the selected DARF type. It also applies input masks and
 * chains focus between fields. Tags and images are chosen on other pages and come back through
 * MessagingCenter. The Tags page is pushed with this page and the current tag list, and its result
 * arrives on "PaymentDarfTags", where it is drawn as TagLabel children. OnResume rebuilds the page
 * and resets the tags and the image model to empty.
 */
using Newtonsoft.Json;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment.DARF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentDarf : ContentPage
    {
        /// <summary>
        /// Holds the latest image model received on "PaymentDarfImage". inicialize creates it only
        /// when it is null, and OnResume replaces it with a new one.
        /// </summary>
        InputPaymentImageModel inputPaymentImageModel;

        /// <summary>
        /// Cleared in OnAppearing and whenever a tag list message arrives.
        /// </summary>
        bool isInCallTags;

        /// <summary>
        /// Sent to the Tags page, and replaced as a whole by the list received on
        /// "PaymentDarfTags".
        /// </summary>
        List<string> tags = new List<string>();

        public PaymentDarf()
        {
            InitializeComponent();

            inicialize();

            // boxTags and imgAdd open the same Tags page with this page and the current tag list.
            boxTags.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                }),
            });

            imgAdd.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                }),
            });

            // Runs after InitializeComponent, so the handlers can use stkTagsSelect.
            Subscribe();
        }

        public void OnResume()
        {
            // Repeats the constructor's setup but does not call Subscribe again, then resets the
            // tags and the image model.
            InitializeComponent();

            inicialize();            

            boxTags.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                }),
            });

            imgAdd.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                }),
            });

            tags = new List<string>();
            // Runs after inicialize, so the image model inicialize kept (it only creates one when
            // null) is replaced by a fresh one.
            inputPaymentImageModel = new InputPaymentImageModel();

            Parent = null;
        }

        public void inicialize()
        {
            // Index 0 selects the normal layout, which shows the reference number and due date
            // fields.
            dtCalculationPeriod.Date = System.DateTime.Now;
            dtDueDate.Date = System.DateTime.Now;
            dtPaymentDate.Date = System.DateTime.Now;
            pickerDarfType.SelectedIndex = 0;

            HideOrShowSimpleDarfFields(false);
            HideOrShowNormalDarfFields(true);

            Title = AppMsg.APP0108;
            lblpageSubtitle.Text = AppMsg.APP0347;

            lblDarfType.Text = AppMsg.APP0013;
            pickerDarfType.Title = AppMsg.APP0014;
            lblContributor.Text = AppMsg.APP0015;
            lblCalculationPeriod.Text = AppMsg.APP0016;
            lblRevenueCode.Text = AppMsg.APP0017;
            lblPrincipalValue.Text = AppMsg.APP0018;
            lblFineValue.Text = AppMsg.APP0019;
            lblInterestValue.Text = AppMsg.APP0020;
            lblReferenceNumber.Text = AppMsg.APP0021;
            lblDueDate.Text = AppMsg.APP0022;
            lblPaymentDate.Text = AppMsg.APP0183;
            btnToPay.Text = AppMsg.APP0032;
            lblLoading.Text = AppMsg.APP0026;
            btnImages.Text = AppMsg.APP0113;
            lblTag.Text = AppMsg.APP0109;
            imgAdd.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");
            lblInfosPaymentExtra.Text = AppMsg.APP0025;
            lblDescription.Text = AppMsg.APP0059;
            lblInfos.Text = AppMsg.APP0034;

            // The item is added to whatever the picker already holds, and the index is set back to
            // 0 so the first entry stays selected.
            pickerDarfType.Items.Add(AppMsg.APP0124);
            pickerDarfType.SelectedIndex = 0;

            if (inputPaymentImageModel == null)
            {
                inputPaymentImageModel = new InputPaymentImageModel();
            }
        }

        protected override void OnAppearing()
        {
            isInCallTags = false;
        }

        private async void animationPageSubtitle()
        {

            // Each pass waits 500 ms, grows the subtitle to 1.03 over 500 ms and shrinks it back
            // over 500 ms, a 1.5 second cycle. The loop stops once pageSubtitle is null or hidden.
            while (pageSubtitle != null && pageSubtitle.IsVisible)
            {
                await Task.Delay(500);
                await lblpageSubtitle.ScaleTo(1.03, 500);
                await lblpageSubtitle.ScaleTo(1, 500);
            }
        }
            
        private void HideOrShowNormalDarfFields(bool condition)
        {
            txtReferenceNumber.IsVisible = condition;
            lblReferenceNumber.IsVisible = condition;
            dtDueDate.IsVisible = condition;
            lblDueDate.IsVisible = condition;
        }

        private void HideOrShowSimpleDarfFields(bool condition)
        {

        }

        void Subscribe()
        {
            // Accepts the message from any ContentPage. A null item is ignored, so the previous
            // image model is kept.
            MessagingCenter.Subscribe<ContentPage, InputPaymentImageModel>(this, "PaymentDarfImage", (sender, item) =>
            {
                if (item != null)
                {
                    inputPaymentImageModel = item;
                }
            });

            // A null list leaves the shown tags as they are. A non-null list clears the stack and
            // adds one TagLabel per tag in list order.
            MessagingCenter.Subscribe<PaymentDarf, List<string>>(this, "PaymentDarfTags", (sender, item) =>
                 {
                     isInCallTags = false;

                     if (item != null)
                     {
                         stkTagsSelect.Children.Clear();
                         tags = item;
                         foreach (var tag in tags)
                         {
                             var TagLabel = new TagLabel();
                             TagLabel.Tag = tag;

                             stkTagsSelect.Children.Add(TagLabel);
                         }
                     }


                 });

        }

        void pickerDarfType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 shows the normal fields, index 1 hides them, and any other index shows both.
            // After that, focus moves to the contributor field.
            if (pickerDarfType.SelectedIndex == 0)
            {
                HideOrShowSimpleDarfFields(false);
                HideOrShowNormalDarfFields(true);
            }
            else if (pickerDarfType.SelectedIndex == 1)
            {
                HideOrShowNormalDarfFields(false);
                HideOrShowSimpleDarfFields(true);
            }
            else
            {
                HideOrShowSimpleDarfFields(true);
                HideOrShowNormalDarfFields(true);
            }

            txtContributorIdentification.Focus();
        }

        void txtContributorIdentification_TextChanged(object sender, TextChangedEventArgs e)
        {
            taxNumberMask(sender, e);
        }

        void txtRevenueCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Text fires TextChanged again. That call sees 4 characters and makes no
            // change, so the cap settles.
            if (e.NewTextValue.Length > 4)
            {
                txtRevenueCode.Text = txtRevenueCode.Text.Substring(0, 4);
            }
        }

        void txtReferenceNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Removes every non-digit. The reassignment fires this handler again, but the cleaned
            // text has nothing left to remove.
            if (!string.IsNullOrEmpty(txtReferenceNumber.Text))
                txtReferenceNumber.Text = Regex.Replace(txtReferenceNumber.Text, @"[^0-9]+", "");
        }

        /// <summary>
        /// Keeps only digits, at most 14. More than 11 digits gives the long mask and 11 or fewer
        /// the short one. For example, 12345678901 becomes 123.456.789-01, and 12345678000195
        /// becomes 12.345.678/0001-95.
        /// </summary>
        void taxNumberMask(object sender, EventArgs e)
        {
            var eventArgs = e as TextChangedEventArgs;
            if (eventArgs.NewTextValue != eventArgs.OldTextValue)
            {
                var entry = (Entry)sender;
                string cpfCnpj = Regex.Replace(eventArgs.NewTextValue, @"[^\d]", "");

                if (cpfCnpj.Length > 14)
                    cpfCnpj = cpfCnpj.Remove(14);

                string value = string.Empty;

                var TestLenght = cpfCnpj.Length > 11;

                int i = 1;
                foreach (char c in cpfCnpj)
                {
                    // i is the 1-based position of the next digit, and each separator is inserted
                    // before that digit.
                    if (TestLenght && (i == 3 || i == 6) || !TestLenght && (i == 4 || i == 7)) // Pontos
                        value += ".";
                    else if (TestLenght && i == 9) // Barra
                        value += "/";
                    else if (TestLenght && i == 13 || !TestLenght && (i == 10)) // hífen
                        value += "-";

                    value += c.ToString();
                    i++;
                }
                // Setting Text fires TextChanged again. The same digits produce the same masked
                // string, so the formatting does not loop.
                entry.Text = value;
            }
        }

        void value_Completed(object sender, EventArgs e)
        {
            // Moves focus from the calculation period to the revenue code, principal, fine,
            // interest and then reference number. Any other sender does nothing.
            if (sender == dtCalculationPeriod)
                txtRevenueCode.Focus();
            else if (sender == txtRevenueCode)
                txtPrincipalValue.Focus();
            else if (sender == txtPrincipalValue)
                txtFineValue.Focus();
            else if (sender == txtFineValue)
                txtInterestValue.Focus();
            else if (sender == txtInterestValue)
                txtReferenceNumber.Focus();
        }
    }
}
