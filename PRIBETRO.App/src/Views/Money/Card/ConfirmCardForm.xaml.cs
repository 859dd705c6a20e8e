/*
 * Shows the holder's unnamed-card binding data read-only and, on confirmation, asks the card
 * service for a card token, then opens the token validator with the same model. The confirm
 * handler dims the page, builds the request from the label text, strips non-digits from the
 * model's tax number and phone, calls the service, and re-enables the page after success, failure
 * or an exception.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Models.Money;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Models.Card;

namespace PRIBETRO.App.Views.Money.Card
{
	public partial class ConfirmCardForm : ContentPage
	{
		InputBindUnnamedCardModel model;

		/// <summary>
		/// Shows the data typed in the card form for the holder to confirm.
		/// </summary>
		public ConfirmCardForm(InputBindUnnamedCardModel model)
		{
			this.model = model;
			InitializeComponent();

			lblIdentifierCard.Text = model.IdentifierCard;
			lblFullName.Text = model.FullName;
			lblMotherName.Text = model.MotherName;
			lblHolderTaxNumber.Text = model.HolderTaxNumberFormatted;
			lblIdentityDocument.Text = model.IdentityDocument;
			lblNationality.Text = model.Nationality;
			// Gender and marital status are stored as codes and shown through the lookups returned
			// by GenderTypeClass and MaritalStatusTypeClass.
			lblGender.Text = GenderTypeClass.GetGenderType()[model.Gender].ToString();
			lblMaritalStatus.Text = MaritalStatusTypeClass.GetMaritalStatus()[model.MaritalStatus].ToString();
			lblBirthDate.Text = model.BirthDate.ToString("dd/MM/yyyy");
			lblMail.Text = model.Mail;
			lblPhone.Text = model.Phone;
		}

		public async void BtnConfirmRequestForm_Clicked(object sender, EventArgs e)
		{
			App.MasterDetailPage.IsPresented = false;
			await DisabledContent();

			// The request is built before RemoveMasks, so it carries the phone exactly as shown in
			// the label, while only the model is reduced to digits.
			var cardPayment = MapJsonGenerateCardToken();

			// This changes the shared model that CardTokenValidator receives; a second run leaves
			// the values unchanged.
			RemoveMasks();

			try
			{
				JsonBase response = await CardService.GenerateCardToken(cardPayment);

				if (response.Success)
					await Navigation.PushAsync(new PRIBETRO.App.Views.Card.CardTokenValidator(model, CardSubType.Unnamed));
				else
					await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.BindCardErrorMessage + " " + response.Message, AppMsg.APP_AlertActionTextOkay);
			}
			catch (Exception ex)
			{
				await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.BindCardErrorMessage, AppMsg.APP_AlertActionTextOkay);
			}

			// Reached after every branch, including the catch and after the validator page is
			// pushed.
			await EnableContent();
		}

		JsonGenerateCardToken MapJsonGenerateCardToken()
		{
			return new JsonGenerateCardToken
			{
				IdentifierCard = lblIdentifierCard.Text,
				SendToken = true,
				CellPhone = lblPhone.Text,
				Mail = lblMail.Text,
				DefaultUserId = 1
			};
		}

		/// <summary>
		/// Leaves only the digits of the tax number and phone in the model passed on.
		/// </summary>
		void RemoveMasks()
		{
			// For example, "123.456.789-00" becomes "12345678900".
			model.HolderTaxNumber = Regex.Replace(model.HolderTaxNumber, "[^0-9]", string.Empty);
			model.Phone = Regex.Replace(model.Phone, "[^0-9]", string.Empty);
		}

		/// <summary>
		/// Nothing here is awaited, so this and EnableContent complete synchronously and the
		/// returned task is already finished.
		/// </summary>
		public async Task DisabledContent()
		{
			MainContent.IsEnabled = false;
			MainContent.Opacity   = 0.2;
			absLoading.IsVisible  = true;
		}

		public async Task EnableContent()
		{
			MainContent.IsEnabled = true;
			MainContent.Opacity   = 1;
			absLoading.IsVisible  = false;
		}
	}
}
