/*
 * Lets the user pick a phone number for a contact and opens SendMoneyMain with
 * TransferType.DoesntHaveAccountYet. Both constructors build a FavoredMerged kept in the Favored
 * field, and Initialize fills the labels from it. When the stored number is one of two placeholder
 * messages, a phone entry is shown instead. The button handler normalizes the chosen number into
 * Favored and goes on only for an 11-digit mobile number, while the entry's text handler masks
 * input as it is typed.
 */
using PRIBETRO.App;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Transfer;

namespace PRIBETRO.App.Views.Favored
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InviteContact : ContentPage
    {
        FavoredMerged Favored;
        public InviteContact(FavoredMerged favored)
        {
            InitializeComponent();
            Initialize(favored);
            Favored = favored;
        }

        public InviteContact(FavoredModel favored)
        {
            InitializeComponent();
            // The number is formatted here and again by Initialize, so PhoneFormat is expected to
            // accept already formatted text.
            Favored = new FavoredMerged
            {
                Name = favored.Name,
                Type = ContactType.JustContact,
                Number = TextFormatter.PhoneFormat(favored.PhoneNumber, true, true, true),
                TaxNumber = string.Empty
            };
            Initialize(Favored);
        }

        void Initialize(FavoredMerged favored) 
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            lblName.Text = favored.Name;
            InviteContactDescription.Text = AppMsg.InviteContactDescription;

            // These placeholder texts mean there is no usable number, so it is cleared and the
            // user must type one.
            if (favored.Number == "Número cadastrado incorretamente" || favored.Number == "Número não cadastrado")
            {
                favored.Number = string.Empty;
                lblNumber.Text = string.Empty;
                lblPhoneDesc.IsVisible = true;
                phoneEntry.IsVisible = true;
            }
            else
            {
                lblNumber.Text = TextFormatter.PhoneFormat(favored.Number, true, true, true);
            }
        }

        async void BtnPrimary_Clicked(object sender, System.EventArgs e)
        {
            // The label is empty only after the placeholder branch, so an empty entry there leaves
            // no number at all.
            if (string.IsNullOrEmpty(lblNumber.Text) && string.IsNullOrEmpty(phoneEntry.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0692, AppMsg.APP_AlertActionTextOkay);
                return;
            }
            
            // A typed number wins over the displayed one.
            if (!string.IsNullOrEmpty(phoneEntry.Text))
            {
                Favored.Number = phoneEntry.Text;
            }
            else
            {
                Favored.Number = lblNumber.Text;
            }

            Favored.Number = TextFormatter.RemovePhoneMask(Favored.Number);

            Favored.Number = TextFormatter.RemoveContryCode(Favored.Number);

            // A 12-digit number starting with 0 carries a trunk prefix, so "011987654321" becomes
            // "11987654321".
            if (Favored.Number.Length == 12)
            {
                if (Favored.Number[0].ToString() == "0")
                {
                    Favored.Number = Favored.Number.Remove(0, 1);
                }
            }

            // xx 9 yyyy-yyyy
            if (Favored.Number.Length == 11 && Favored.Number[2].ToString() == "9")
            {
                await Navigation.PushAsync(new SendMoneyMain(TransferType.DoesntHaveAccountYet, Favored));
            }
            else
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0692, AppMsg.APP_AlertActionTextOkay);
            }
        }

        void phoneEntry_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            PhoneNumberMask(sender, e);
        }

        void PhoneNumberMask(System.Object sender, Xamarin.Forms.TextChangedEventArgs e) {
            Entry entry = (Entry)sender;
            
            if (e.NewTextValue.Length > 16) {
                entry.Text = e.OldTextValue;
            }

            string primText = Regex.Replace(e.NewTextValue, "[^0-9]", "");

            // Padding to 16 characters keeps every later Insert index in range for short input.
            primText = primText.PadRight(16);

            if (primText.Length > 16) {
                primText = primText.Remove(16);
            }
            primText = primText.Insert(0, "(");
            primText = primText.Insert(3, ")");
            primText = primText.Insert(4, " ");
            primText = primText.Insert(6, " ");
            // Tracing "11987654321" gives "(11) 9 8765-4321" plus padding, which TrimEnd removes
            // along with any trailing separators.
            primText = primText.Insert(11, "-");
            primText = primText.TrimEnd(' ', '.', ',', '-', '(', ')');

            // Setting Text raises TextChanged again, so assigning only on change stops the handler
            // from looping.
            if (entry.Text != primText)
            {
                entry.Text = primText;
            }
        }
    }
}
