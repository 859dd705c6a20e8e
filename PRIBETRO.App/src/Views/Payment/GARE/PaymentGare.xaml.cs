/*
 * A Xamarin.Forms page for entering a GARE payment. It fills its labels and buttons with localized
 * text, reformats the numeric entries as the user types, and moves focus from field to field when
 * each one is completed. Tag and image selections arrive through MessagingCenter. Tapping the tag
 * box or the add image pushes a Tags page that gets this page and the current tag list. A
 * "PaymentGareTags" message then replaces that list and rebuilds the tag labels.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Views.Tags;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment.GARE {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentGare : ContentPage {

        /// <summary>
        /// Replaced by each non-null "PaymentGareImage" message; inicialize creates an empty one
        /// only when it is still null.
        /// </summary>
        InputPaymentImageModel inputPaymentImageModel = null;

        /// <summary>
        /// Handed to the Tags page as is, and replaced as a whole, not merged, when a
        /// "PaymentGareTags" message arrives.
        /// </summary>
        List<string> tags = new List<string>();

        public PaymentGare ()
		{
			// Must run before inicialize, because inicialize writes to the controls named in the
			// XAML.
			InitializeComponent ();
            inicialize();
            // Subscriptions are made only here; OnResume re-inflates the page but does not
            // subscribe again.
            Subscribe();
        }

        public void OnResume()
        {
            InitializeComponent();
            inicialize();

            // Tags and the image model are reset after inicialize, so a resumed page starts with
            // an empty selection, even though inicialize saw the previous model.
            tags = new List<string>();
            inputPaymentImageModel = new InputPaymentImageModel();
            Parent = null;
        }

        public void inicialize()
        {
            Title = AppMsg.APP0288;

            lblpageSubtitle.Text = AppMsg.APP0347;
            lblInfos.Text = AppMsg.APP0025;
            lblDescription.Text = AppMsg.APP0059;
            lblInfosPayment.Text = AppMsg.APP0034;
            lblContributorTaxNumber.Text = AppMsg.APP0015;
            lblDueDate.Text = AppMsg.APP0022;
            lblCodeRevenue.Text = AppMsg.APP0017;
            lblStateRegistration.Text = AppMsg.APP0292;
            lblActiveDebit.Text = AppMsg.APP0293;
            lblReferenceNumber.Text = AppMsg.APP0294;
            lblQuoteNumberNotification.Text = AppMsg.APP0295;
            lblPrincipalValue.Text = AppMsg.APP0296;
            lblFineValue.Text = AppMsg.APP0297;
            lblInterestValue.Text = AppMsg.APP0298;

            lblPaymentDate.Text = AppMsg.APP0183;

            btnImages.Text = AppMsg.APP0113;
            btnToPay.Text = AppMsg.APP0032;
            lblTag.Text = AppMsg.APP0109;
            imgAdd.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");

            // Filling in only on null keeps a model that a message delivered before this call.
            if (inputPaymentImageModel == null)
            {
                inputPaymentImageModel = new InputPaymentImageModel();
            }

            // Both the tag box and the add image open the same Tags page with the live tag list.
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
        }

        private void txtCodeRevenue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting entry.Text below raises this handler again; the masked text reduces to the
            // same digits and yields the same text, so the second pass changes nothing.
            if (e.NewTextValue != e.OldTextValue)
            {
                Entry entry = (Entry)sender;

                // Keeps digits only, capped at four; "12a345" becomes "1234".
                var str = Regex.Replace(e.NewTextValue, "[^\\d]", "");
                if (str.Length > 4)
                    str = str.Remove(4);

                entry.Text = str;
            }
        }

        private void txtReferenceNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue != e.OldTextValue)
            {
                Entry entry = (Entry)sender;

                var str = Regex.Replace(e.NewTextValue, "[^\\d]", "");
                if (str.Length > 6)
                    str = str.Remove(6);

                // A slash goes in before the third digit, so "123456" becomes "12/3456" and "12"
                // stays "12".
                string mask = string.Empty;
                int index = 1;
                foreach (var item in str)
                {
                    if (index == 3)
                    {
                        mask += "/";
                    }
                    mask += item.ToString();
                    index++;
                }
                entry.Text = mask;
            }
        }

        private void txtContributorTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            taxNumberMask(sender, e);
        }

        private void taxNumberMask(object sender, EventArgs e)
        {
            // Reached only from the text-changed handler, so the event arguments carry the old and
            // new text.
            var args = e as TextChangedEventArgs;
            if (args.NewTextValue != args.OldTextValue)
            {
                Entry entry = (Entry)sender;

                var str = Regex.Replace(args.NewTextValue, "[^\\d]", "");
                if (str.Length > 14)
                    str = str.Remove(14);

                string mask = string.Empty;
                // More than 11 digits switches to the 14-digit layout. "12345678901" traces to
                // "123.456.789-01", with separators before digits 4, 7 and 10. "12345678000195"
                // traces to "12.345.678/0001-95", with separators before digits 3, 6, 9 and 13.
                bool isCompany = str.Length > 11;
                int index = 1;
                foreach (var item in str)
                {
                    if ((isCompany && (index == 3 || index == 6)) || (!isCompany && (index == 4 || index == 7)))
                    {
                        mask += ".";
                    }
                    else if (isCompany && index == 9)
                    {
                        mask += "/";
                    }
                    else if ((isCompany && index == 13) || (!isCompany && index == 10))
                    {
                        mask += "-";
                    }
                    mask += item.ToString();
                    index++;
                }
                entry.Text = mask;
            }
        }

        /// <summary>
        /// Focus moves down the form in a fixed order; completing txtInterestValue, or any field
        /// not listed, leaves focus where it is.
        /// </summary>
        private void value_Completed(object sender, EventArgs e)
        {
            if (sender == txtDescription)
            {
                txtContributorTaxNumber.Focus();
            }
            else if (sender == txtContributorTaxNumber)
            {
                dtDueDate.Focus();
            }
            else if (sender == dtDueDate)
            {
                txtCodeRevenue.Focus();
            }
            else if (sender == txtCodeRevenue)
            {
                txtStateRegistration.Focus();
            }
            else if (sender == txtStateRegistration)
            {
                txtActiveDebit.Focus();
            }
            else if (sender == txtActiveDebit)
            {
                txtReferenceNumber.Focus();
            }
            else if (sender == txtReferenceNumber)
            {
                txtQuoteNumberNotification.Focus();
            }
            else if (sender == txtQuoteNumberNotification)
            {
                txtPrincipalValue.Focus();
            }
            else if (sender == txtPrincipalValue)
            {
                txtFineValue.Focus();
            }
            else if (sender == txtFineValue)
            {
                txtInterestValue.Focus();
            }
        }
                
        private void Subscribe()
        {
            // Accepts the image model from any ContentPage sender; a null payload leaves the
            // current model unchanged.
            MessagingCenter.Subscribe<ContentPage, InputPaymentImageModel>(this, "PaymentGareImage", (sender, item) =>
            {
                if (item != null)
                {
                    inputPaymentImageModel = item;
                }
            });

            // Only senders typed as PaymentGare are delivered here. The incoming list is kept by
            // reference, and the stack is cleared first so the labels match the new list exactly.
            MessagingCenter.Subscribe<PaymentGare, List<string>>(this, "PaymentGareTags", (PaymentGare sender, List<string> item) =>
            {
                if (item != null)
                {
                    stkTagsSelect.Children.Clear();
                    tags = item;
                    foreach (string tg in tags)
                    {
                        TagLabel tagLabel = new TagLabel();
                        tagLabel.Tag = tg;
                        stkTagsSelect.Children.Add(tagLabel);
                    }
                }
            });
        }

    }
}
