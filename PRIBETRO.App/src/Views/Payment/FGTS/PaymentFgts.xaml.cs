/*
 * Code-behind for a page where an FGTS payment is entered. It sets the localized captions and
 * makes taps on the tag box or plus image open the Tags page. It listens on MessagingCenter for an
 * image model and a tag list sent back from other pages. Text-changed handlers keep the revenue
 * code to four digits and punctuate the contributor tax number as it is typed. Completed events
 * move focus through the fields in a fixed order. The tag list and image model are fields shared
 * by the constructor, OnResume and the subscriptions.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Views.Tags;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZXing.Net.Mobile.Forms;
using Plugin.Permissions.Abstractions;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Resources;
using Newtonsoft.Json;
using System.Linq;

namespace PRIBETRO.App.Views.Payment.FGTS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentFgts : ContentPage
    {
        readonly BarcodeBuilder barcodeBuilder = new BarcodeBuilder();

        private InputPaymentImageModel inputPaymentImageModel;
        private string barcode;
        private string digitableLineCompleted = string.Empty;
        private List<string> tags = new List<string>();
        private bool scanIsRemoved;

        public PaymentFgts(BarcodeInfos barcodeInfo = null)
        {
            InitializeComponent();
            inicialize(barcodeInfo);
            // Subscriptions are registered only here. OnResume rebuilds the page but does not
            // register them again.
            Subscribe();
        }

        /// <summary>
        /// Reloads the XAML and captions, then drops any selected tags and image. The model is
        /// replaced here even though inicialize only creates one when it is null.
        /// </summary>
        public void OnResume(BarcodeInfos barcodeInfo = null)
        {
            InitializeComponent();
            inicialize(barcodeInfo);
            tags = new List<string>();
            inputPaymentImageModel = new InputPaymentImageModel();
            this.Parent = null;
        }

        public void inicialize(BarcodeInfos barcodeInfo)
        {
            scanIsRemoved = false;
            Title = AppMsg.APP0314;

            lblpageSubtitle.Text = AppMsg.APP0347;
            lblInfosPayment.Text = AppMsg.APP0034;
            lblFgtsIdentifier.Text = AppMsg.APP0311;
            lblContributorTaxNumber.Text = AppMsg.APP0340;
            lblCodeRevenue.Text = AppMsg.APP0017;
            lblDigitableLine.Text = AppMsg.APP0137;
            lblPaymentDate.Text = AppMsg.APP0183;
            lblSocialConnectivityCode.Text = AppMsg.APP0316;
            lblSocialConnectivityDigit.Text = AppMsg.APP0317;
            lblPrincipalValue.Text = AppMsg.APP0318;
            lblInfos.Text = AppMsg.APP0025;
            lblDescription.Text = AppMsg.APP0059;
            lblTag.Text = AppMsg.APP0109;
            btnImages.Text = AppMsg.APP0113;
            btnToPay.Text = AppMsg.APP0032;

            imgAdd.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");
            barcode = string.Empty;
            dtPaymentDate.Date = DateTime.Now;

            // Keeps an image model that already arrived through the "PaymentFgtsImage" message
            // instead of overwriting it.
            if (inputPaymentImageModel == null)
            {
                inputPaymentImageModel = new InputPaymentImageModel();
            }

            // The tag box and the plus image open the same Tags page. It gets this page and the
            // current list, so the selection can come back under "PaymentFgtsTags".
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

        /// <summary>
        /// If the user answers yes to MSG0129, the tax number is cleared and focused for re-entry.
        /// If not, the page is enabled again.
        /// </summary>
        private async void showMessageErrorInNumberStructure()
        {
            var action = await App.Current.MainPage.DisplayAlert("", AppMsg.MSG0129, AppMsg.YES, AppMsg.NO);
            if (action)
            {
                txtContributorTaxNumber.Text = string.Empty;
                txtContributorTaxNumber.Focus();
            }
            else
            {
                this.IsEnabled = true;
            }
        }

        private void Subscribe()
        {
            // Accepts image messages from any ContentPage sender. A null item is ignored, so a
            // previously received image is kept.
            MessagingCenter.Subscribe(this, "PaymentFgtsImage", (ContentPage sender, InputPaymentImageModel item) =>
            {
                if (item != null)
                {
                    inputPaymentImageModel = item;
                }
            });

            // Only messages whose sender is a PaymentFgts are handled. The list replaces the
            // field, and the labels are cleared first so that every tag shows once.
            MessagingCenter.Subscribe<PaymentFgts, List<string>>(this, "PaymentFgtsTags", (sender, item) =>
            {
                if (item != null)
                {
                    stkTagsSelect.Children.Clear();
                    tags = item;
                    foreach (var tag in tags)
                    {
                        var tagLabel = new TagLabel
                        {
                            Tag = tag
                        };
                        stkTagsSelect.Children.Add(tagLabel);
                    }
                }
            });
        }

        private void txtContributorTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            ContributorTaxNumberMask(sender, e);
        }

        /// <summary>
        /// Assigning Text raises this event again. The second pass yields the same digits, so the
        /// text settles. Example: "12a345" becomes "12345" and is then cut to "1234".
        /// </summary>
        private void txtCodeRevenue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue != e.OldTextValue)
            {
                var txt = (Entry)sender;
                var str = Regex.Replace(e.NewTextValue, "[^\\d]", "");

                if (str.Length > 4)
                    str = str.Remove(4);

                txt.Text = str;
            }
        }

        /// <summary>
        /// Moves focus in this order: FGTS identifier, revenue code, payment date, social
        /// connectivity code, its digit, principal value, description. Other senders do nothing.
        /// </summary>
        private void value_Completed(object sender, EventArgs e)
        {
            if (sender == txtFgtsIdentifier)
            {
                txtCodeRevenue.Focus();
            }
            else if (sender == txtCodeRevenue)
            {
                dtPaymentDate.Focus();
            }
            else if (sender == dtPaymentDate)
            {
                txtSocialConnectivityCode.Focus();
            }
            else if (sender == txtSocialConnectivityCode)
            {
                txtSocialConnectivityDigit.Focus();
            }
            else if (sender == txtSocialConnectivityDigit)
            {
                txtPrincipalValue.Focus();
            }
            else if (sender == txtPrincipalValue)
            {
                txtDescription.Focus();
            }
        }

        /// <summary>
        /// Strips non-digits and keeps at most 14. A separator is inserted before the digit at
        /// 1-based positions 3 and 6 ('.'). With 12 or fewer digits, '/' goes before position 11.
        /// With 13 or 14 digits, '/' goes before position 9 and '-' before position 13. Example:
        /// "12345678000199" becomes "12.345.678/0001-99".
        /// </summary>
        void ContributorTaxNumberMask(object sender, EventArgs e)
        {
            // Assumes the caller passes TextChangedEventArgs, as
            // txtContributorTaxNumber_TextChanged does.
            var changed = e as TextChangedEventArgs;
            if (changed.NewTextValue != changed.OldTextValue)
            {
                var txt = (Entry)sender;
                var str = Regex.Replace(changed.NewTextValue, "[^\\d]", "");

                if (str.Length > 14)
                    str = str.Remove(14);

                var newStr = string.Empty;
                // The layout is chosen from the digit count after truncation, so it can switch
                // while the user is still typing.
                var isCNPJ = str.Length > 12;

                var posCaracter = 1;
                foreach (var caracter in str)
                {
                    if (posCaracter == 3 || posCaracter == 6)
                    {
                        newStr += ".";
                    }
                    else if ((!isCNPJ && posCaracter == 11) || (isCNPJ && posCaracter == 9))
                    {
                        newStr += "/";
                    }
                    else if (isCNPJ && posCaracter == 13)
                    {
                        newStr += "-";
                    }

                    newStr += caracter.ToString();
                    posCaracter++;
                }

                // Setting Text re-enters this handler. Reformatting already-masked text yields the
                // same string, so it stops there.
                txt.Text = newStr;
            }
        }

        private void txtSocialConnectivityDigit_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Digit-only filtering for both social connectivity fields is handled by
            // Utils.EntryOnlyNumbers.
            Utils.EntryOnlyNumbers(ref sender, e);
        }

        private void txtSocialConnectivityCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            Utils.EntryOnlyNumbers(ref sender, e);
        }
    }
}
