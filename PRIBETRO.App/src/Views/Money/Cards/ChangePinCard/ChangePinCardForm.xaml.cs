/*
 * Drives a page that changes the PIN of one card, with the current-PIN field shown or hidden by a
 * constructor flag. The constructor stores the flag, builds the XAML controls and then calls
 * Initialize, which fills in texts, icons and eye-icon tap handlers. Pressing the button masks the
 * page and validates the three entries. It then asks CardService whether a ChangePin action is
 * already processing for the card, and only otherwise sends the mapped request; success resets the
 * main page, while failure shows the service message. The flag CurrentPinVisible is read
 * throughout: by the title, validation, the request body and the result messages.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Models.Money.Json;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Card;
using PRIBETRO.App.Views.Index;
using PRIBETRO.App.Views.User;

namespace PRIBETRO.App.Views.Money.Cards.ChangePinCard
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ChangePinCardForm : ContentPage
  {
    /// <summary>
    /// Card whose IdentifierCard goes into both the status query and the change request; set by
    /// Initialize.
    /// </summary>
    private PRIBETRO.App.Models.Money.Card.CardModel CardModel;
    /// <summary>
    /// Exact PIN length that validation demands, also used as MaxLength for the new and confirm
    /// entries.
    /// </summary>
    private const int _RequiredPinLength = 4;
    /// <summary>
    /// Recomputed on each read by formatting AppMsg.ChangePinInstructions with the length, so a {0}
    /// in that resource becomes 4; it also serves as the label's resting text.
    /// </summary>
    private String RequiredPinLengthErrorMessage => String.Format(PRIBETRO.App.Resources.AppMsg.ChangePinInstructions, _RequiredPinLength);
    /// <summary>
    /// Chosen once by the constructor; when false, the current-PIN entry and frame are hidden,
    /// validation skips that field and the request sends String.Empty for it.
    /// </summary>
    private bool CurrentPinVisible = true;
    /// <summary>
    /// Tracks which eye icon is showing for the new-PIN entry, and the next field does the same for
    /// the confirm entry; each toggle flips its flag together with the icons.
    /// </summary>
    private bool NewPinVisible = true;
    private bool NewPinConfirmVisible = true;

    public ChangePinCardForm(PRIBETRO.App.Models.Money.Card.CardModel cardModel, bool currentPinVisible = true)
    {
      // Set before InitializeComponent and Initialize because Initialize reads it to pick the
      // title and to hide the current-PIN controls.
      this.CurrentPinVisible = currentPinVisible;
      // Creates the named XAML controls that Initialize then configures, so it must run first.
      this.InitializeComponent();
      this.Initialize(cardModel);
    }

    /// <summary>
    /// Each call adds a fresh set of tap recognizers to the icons, in addition to setting texts,
    /// images and visibility.
    /// </summary>
    public void Initialize(PRIBETRO.App.Models.Money.Card.CardModel cardModel)
    {
      // iOS Specific Implementation
      Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

      // The title resource depends on the flag; this same title is later passed to the processing
      // page.
      this.Title = CurrentPinVisible ? PRIBETRO.App.Resources.AppMsg.APP0779 : PRIBETRO.App.Resources.AppMsg.APP0812;
      this.CardModel = cardModel;

      this.lblLoading.Text = PRIBETRO.App.Resources.AppMsg.APP0026;
      this.btnChangePinCard.Text = PRIBETRO.App.Resources.AppMsg.ActionConfirmation;

      this.txtCurrentPin.Placeholder = PRIBETRO.App.Resources.AppMsg.ChangePinCardCurrentPin;
      this.lblErrorMessage.Text = this.RequiredPinLengthErrorMessage;

      this.btnChangePinCard.IsEnabled = true;
      this.txtCurrentPin.IsVisible = this.CurrentPinVisible;
      this.frmCurrentPin.IsVisible = this.CurrentPinVisible;

      this.currentPinShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
      this.currentPinHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

      this.newPinShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
      this.newPinHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

      this.confirmNewPinShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
      this.confirmNewPinHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

      // Handlers for the current-PIN icons are attached only when that entry is shown; both icons
      // run the same toggle.
      if (this.CurrentPinVisible)
      {
        this.currentPinShowPassword.GestureRecognizers.Add(
          new TapGestureRecognizer
          {
            Command = new Command(() => {
              this.checkVisibilityCurrentPinShowPassword();
            })
          }
        );

        this.currentPinHidePassword.GestureRecognizers.Add(
          new TapGestureRecognizer
          {
            Command = new Command(() => {
              this.checkVisibilityCurrentPinShowPassword();
            })
          }
        );
      }

      this.txtNewPin.Placeholder = PRIBETRO.App.Resources.AppMsg.ChangePinCardNewPin;
      // With MaxLength at 4, typing cannot exceed the required length, so the length check in
      // validation catches short entries.
      this.txtNewPin.MaxLength = _RequiredPinLength;

      this.newPinShowPassword.GestureRecognizers.Add(
        new TapGestureRecognizer
        {
          Command = new Command(() => {
            this.checkVisibilityNewPinShowPassword();
          })
        }
      );
      this.newPinHidePassword.GestureRecognizers.Add(
        new TapGestureRecognizer
        {
          Command = new Command(() => {
            this.checkVisibilityNewPinShowPassword();
          })
        }
      );

      this.txtConfirmNewPin.Placeholder = PRIBETRO.App.Resources.AppMsg.ChangePinCardConfirmNewPin;
      this.txtConfirmNewPin.MaxLength = _RequiredPinLength;

      this.confirmNewPinShowPassword.GestureRecognizers.Add(
        new TapGestureRecognizer
        {
          Command = new Command(() => {
            this.checkVisibilityNewPinConfirmShowPassword();
          })
        }
      );
      this.confirmNewPinHidePassword.GestureRecognizers.Add(
        new TapGestureRecognizer
        {
          Command = new Command(() => {
            this.checkVisibilityNewPinConfirmShowPassword();
          })
        }
      );
    }

    /// <summary>
    /// Flips masking and both icons' visibility directly, with no flag, so the two icons stay
    /// opposite only if the XAML starts them opposite.
    /// </summary>
    private void checkVisibilityCurrentPinShowPassword()
    {
      this.txtCurrentPin.IsPassword = !this.txtCurrentPin.IsPassword;
      this.currentPinShowPassword.IsVisible = !this.currentPinShowPassword.IsVisible;
      this.currentPinHidePassword.IsVisible = !this.currentPinHidePassword.IsVisible;
    }

    /// <summary>
    /// Uses NewPinVisible to set the icons explicitly: starting from true, the first tap hides the
    /// show icon, shows the hide icon and clears the flag, and the next tap restores them.
    /// IsPassword is flipped independently of the flag.
    /// </summary>
    private void checkVisibilityNewPinShowPassword()
    {
      this.txtNewPin.IsPassword = !this.txtNewPin.IsPassword;
      if (this.NewPinVisible)
      {
        this.newPinShowPassword.IsVisible = false;
        this.newPinHidePassword.IsVisible = true;
        this.NewPinVisible = false;
      }
      else
      {
        this.NewPinVisible = true;
        this.newPinShowPassword.IsVisible = true;
        this.newPinHidePassword.IsVisible = false;
      }
    }

    /// <summary>
    /// Same scheme as the new-PIN toggle, driven by NewPinConfirmVisible.
    /// </summary>
    private void checkVisibilityNewPinConfirmShowPassword()
    {
      this.txtConfirmNewPin.IsPassword = !this.txtConfirmNewPin.IsPassword;
      if (this.NewPinConfirmVisible)
      {
        this.confirmNewPinShowPassword.IsVisible = false;
        this.confirmNewPinHidePassword.IsVisible = true;
        this.NewPinConfirmVisible = false;
      }
      else
      {
        this.NewPinConfirmVisible = true;
        this.confirmNewPinShowPassword.IsVisible = true;
        this.confirmNewPinHidePassword.IsVisible = false;
      }
    }

    private async void BtnChangePinCard_Clicked(object sender, EventArgs e)
    {
      // Closes the master-detail flyout before any work starts.
      App.MasterDetailPage.IsPresented = false;

      try
      {
        // Masks and disables the page for the whole operation; every path re-enables it except the
        // processing redirect.
        this.DisableFront();
        
        if (await this.ValidateChangePinCardForm())
        {
          // The status query is awaited before any change request is built.
          var CardActionStatusResult = await this.GetCardActionStatus();

          // Only a successful status query reporting IsProcessing diverts to the processing page. If
          // the status query itself fails, the change request is still sent.
          if (CardActionStatusResult.Success
              && CardActionStatusResult.Status == CardActionStatus.IsProcessing)
          {
            // Returning here skips EnableFront, so this page stays masked beneath the pushed page.
            await this.Navigation.PushAsync(new PRIBETRO.App.Views.Card.IsProcessingCardAction(this.Title));
            return;
          }
          else
          {
            // Clears the resting instruction text before the request is sent.
            this.lblErrorMessage.Text = String.Empty;
            // The request body is built from the entry texts as they are at send time.
            var result = await CardService.ChangePinCard(this.MapJsonChangePinCard());

            if (result.Success)
            {
              var defaultMessage = this.CurrentPinVisible ? PRIBETRO.App.Resources.AppMsg.APP0786 : PRIBETRO.App.Resources.AppMsg.APP0813;
              await this.DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP0767, defaultMessage, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);

              // Removes this page before replacing the main page, routing to SignIn when
              // LoginProvider.SocialSecurity is null or empty and to Index otherwise.
              this.Navigation.RemovePage(this);

              if (String.IsNullOrEmpty(LoginProvider.SocialSecurity))
              {
                NavigationService.SetMainPage<SignIn>();
              }
              else
              {
                NavigationService.SetMainPage<Index.Index>();
              }
            }
            else
            {
              var defaultMessage = this.CurrentPinVisible ? PRIBETRO.App.Resources.AppMsg.APP0787 : PRIBETRO.App.Resources.AppMsg.APP0814;
              // Prefixes the service message with the flag-dependent resource, so resource text X
              // and message Y give "X Y"; the same string goes to both the label and the alert.
              this.lblErrorMessage.Text = String.Format("{0} {1}", defaultMessage, result.Message);
              await this.DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, String.Format("{0} {1}", defaultMessage, result.Message), PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
            }
          }
        }

        // Reached after success, service failure and invalid input alike.
        this.EnableFront();
      }
      catch (Exception ex)
      {
        // Any exception from validation, the service calls or navigation is shown by its Message,
        // and the page is then unmasked.
        await this.DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
        this.EnableFront();
      }
    }

    /// <summary>
    /// Checks in tiers and reports only the first problem found: empty fields, then wrong lengths,
    /// then a mismatch between the new and confirm PINs. Each failure sets lblErrorMessage, focuses
    /// the offending entry and re-enables the button; the method returns true only if nothing
    /// failed.
    /// </summary>
    private async Task<Boolean> ValidateChangePinCardForm()
    {
      Boolean validForm = true;
      Entry entryFocus = null;
      Boolean noFirstError = false;
      String message = String.Empty;

      // Entries are examined in screen order, current PIN first and only when shown; one of the
      // inner branches must match, so entryFocus is set before Focus is called.
      if ((this.CurrentPinVisible && String.IsNullOrEmpty(this.txtCurrentPin.Text)) || string.IsNullOrEmpty(this.txtNewPin.Text) || string.IsNullOrEmpty(this.txtConfirmNewPin.Text))
      {
        // Verificar si los campos requeridos estan llenos
        if (this.CurrentPinVisible && String.IsNullOrEmpty(this.txtCurrentPin.Text))
        {
          noFirstError = true;
          entryFocus = this.txtCurrentPin;
          message = String.Format(PRIBETRO.App.Resources.AppMsg.APP0783, PRIBETRO.App.Resources.AppMsg.ChangePinCardCurrentPin);
        }
        else if (!noFirstError && String.IsNullOrEmpty(this.txtNewPin.Text))
        {
          noFirstError = true;
          entryFocus = this.txtNewPin;
          message = String.Format(PRIBETRO.App.Resources.AppMsg.APP0783, PRIBETRO.App.Resources.AppMsg.ChangePinCardNewPin);
        }
        else if (!noFirstError && String.IsNullOrEmpty(this.txtConfirmNewPin.Text))
        {
          entryFocus = this.txtConfirmNewPin;
          message = String.Format(PRIBETRO.App.Resources.AppMsg.APP0783, PRIBETRO.App.Resources.AppMsg.ChangePinCardConfirmNewPin);
        }
        
        validForm = false;
        this.lblErrorMessage.Text = message;
        entryFocus.Focus();
        this.btnChangePinCard.IsEnabled = true;
      }
      else if ((this.CurrentPinVisible && this.txtCurrentPin.Text.Length != _RequiredPinLength) || this.txtNewPin.Text.Length != _RequiredPinLength || this.txtConfirmNewPin.Text.Length != _RequiredPinLength)
      {
        // Example: with the current PIN shown and texts "1234", "12" and "1234", no field is empty
        // and the current PIN has 4 characters. The new PIN's 2 characters then select APP0784
        // formatted with ChangePinCardNewPin, and txtNewPin gets focus.
        if (this.CurrentPinVisible && this.txtCurrentPin.Text.Length != _RequiredPinLength)
        {
          noFirstError = true;
          entryFocus = this.txtCurrentPin;
          message = String.Format(PRIBETRO.App.Resources.AppMsg.APP0784, PRIBETRO.App.Resources.AppMsg.ChangePinCardCurrentPin);
        }
        else if (this.txtNewPin.Text.Length != _RequiredPinLength)
        {
          entryFocus = this.txtNewPin;
          message = String.Format(PRIBETRO.App.Resources.AppMsg.APP0784, PRIBETRO.App.Resources.AppMsg.ChangePinCardNewPin);
        }
        else
        {
          entryFocus = this.txtConfirmNewPin;
          message = String.Format(PRIBETRO.App.Resources.AppMsg.APP0784, PRIBETRO.App.Resources.AppMsg.ChangePinCardConfirmNewPin);
        }

        validForm = false;
        this.lblErrorMessage.Text = message;
        entryFocus.Focus();
        this.btnChangePinCard.IsEnabled = true;
      }
      else
      {
        if (this.CurrentPinVisible && (this.txtNewPin.Text.Length != _RequiredPinLength || this.txtConfirmNewPin.Text.Length != _RequiredPinLength))
        {
          if (!noFirstError && this.txtNewPin.Text.Length != _RequiredPinLength)
          {
            noFirstError = true;
            entryFocus = this.txtNewPin;
            message = String.Format(PRIBETRO.App.Resources.AppMsg.APP0784, PRIBETRO.App.Resources.AppMsg.ChangePinCardNewPin);
          }
          else if (!noFirstError && this.txtConfirmNewPin.Text.Length != _RequiredPinLength)
          {
            entryFocus = this.txtConfirmNewPin;
            message = String.Format(PRIBETRO.App.Resources.AppMsg.APP0784, PRIBETRO.App.Resources.AppMsg.ChangePinCardConfirmNewPin);
          }

          validForm = false;
          this.lblErrorMessage.Text = message;
          entryFocus.Focus();
          this.btnChangePinCard.IsEnabled = true;
        }
        else if (this.txtNewPin.Text != this.txtConfirmNewPin.Text)
        {
          // Exact string comparison: "1234" against "1243" fails, and focus goes to the confirm
          // entry.
          validForm = false;
          this.lblErrorMessage.Text = PRIBETRO.App.Resources.AppMsg.APP0785;
          this.txtConfirmNewPin.Focus();
          this.btnChangePinCard.IsEnabled = true;
        }
      }

      return validForm;
    }

    /// <summary>
    /// Builds the change request from the login state and the card. Each PIN text passes through
    /// Utils.EncodingUTF8Base64, and CurrentPin is String.Empty when that entry is hidden.
    /// </summary>
    private JsonChangePinCard MapJsonChangePinCard()
    {
      return new JsonChangePinCard()
      {
        Login = LoginProvider.SocialSecurity,
        PersonGroupId = LoginProvider.CurrentPersonGroupId,
        IdentifierCard = this.CardModel.IdentifierCard,
        CurrentPin = this.CurrentPinVisible ? Utils.EncodingUTF8Base64(this.txtCurrentPin.Text) : String.Empty,
        Pin = Utils.EncodingUTF8Base64(this.txtNewPin.Text),
        PinCheck = Utils.EncodingUTF8Base64(this.txtConfirmNewPin.Text)
      };
    }

    private void txtCurrentPin_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (this.txtCurrentPin.Text.Length == 6)
      {
        this.txtNewPin.Focus();
      }
    }

    private void txtNewPin_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Moves focus to the confirmation entry once the new PIN reaches 4 characters.
      if (this.txtNewPin.Text.Length == 4)
      {
        this.txtConfirmNewPin.Focus();
      }
    }

    private void txtConfirmNewPin_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Runs on each keystroke, so a partly typed confirmation shows the mismatch message until it
      // equals the new PIN; the label then returns to the length instructions.
      if (this.txtNewPin.Text != this.txtConfirmNewPin.Text)
      {
        this.lblErrorMessage.Text = PRIBETRO.App.Resources.AppMsg.APP0785;
      }
      else
      {
        this.lblErrorMessage.Text = this.RequiredPinLengthErrorMessage;
      }
    }

    /// <summary>
    /// Shows the overlay and loading indicator, dims and disables the main content, and also
    /// disables the button and the current-PIN entry individually; EnableFront reverses each of
    /// these settings.
    /// </summary>
    public void DisableFront()
    {
      this.overlayMask.IsVisible = true;
      this.absLoading.IsVisible = true;
      this.mainContent.Opacity = 0.2;
      this.mainContent.IsEnabled = false;
      this.btnChangePinCard.IsEnabled = false;
      this.txtCurrentPin.IsEnabled = false;
    }

    public void EnableFront()
    {
      this.overlayMask.IsVisible = false;
      this.absLoading.IsVisible = false;
      this.mainContent.Opacity = 1;
      this.mainContent.IsEnabled = true;
      this.btnChangePinCard.IsEnabled = true;
      this.txtCurrentPin.IsEnabled = true;
    }

    /// <summary>
    /// Builds the status query for this card and returns the service result; the caller checks its
    /// Success and Status.
    /// </summary>
    private async Task<JsonCardActionResult> GetCardActionStatus()
    {
      var jsonGetCardActionStatuss = await this.MapJsonGetCardActionStatus();
      return await CardService.GetCardActionStatus(jsonGetCardActionStatuss);
    }

    /// <summary>
    /// Uses the same Login, PersonGroupId and IdentifierCard as the change request, so both refer
    /// to the same card, with Action fixed to ChangePin.
    /// </summary>
    public async Task<JsonGetCardActionStatus> MapJsonGetCardActionStatus()
    {
      return new JsonGetCardActionStatus()
      {
        Login = LoginProvider.SocialSecurity,
        PersonGroupId = LoginProvider.CurrentPersonGroupId,
        IdentifierCard = this.CardModel.IdentifierCard,
        Action = CardActionType.ChangePin
      };
    }
  }
}
