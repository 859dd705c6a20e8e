/*
 * Shows a page with a localized title, subtitle, a bound list of five step cards and a button that
 * opens the sign-in page. The tax number given to the constructor is kept and passed to that
 * sign-in page.
 */
using PRIBETRO.App.Resources;
using PRIBETRO.App.Models.Card;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.User
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class UserHasLogin : ContentPage
  {
    private string TaxNumber;
    public System.Collections.Generic.IList<CardActivateUserStep> Steps { get; private set; }


    public UserHasLogin(string taxNumber)
    {
      TaxNumber = taxNumber;
      InitializeComponent();

      Initialize();
    }

    void Initialize()
    {
      Title = AppMsg.UserHasLoginPageTitle;

      btnGoToLogin.Text = AppMsg.GoToLogin;
      btnGoToLogin.Clicked += GoToLoginPage;

      lblpageSubtitle.Text = AppMsg.UserHasLoginText;

      // Step labels are fixed strings. Only the step texts come from the localized resources.
      Steps = new System.Collections.Generic.List<CardActivateUserStep>()
      {
        new CardActivateUserStep("Passo 1", AppMsg.UserHasLoginStep1),
        new CardActivateUserStep("Passo 2", AppMsg.UserHasLoginStep2),
        new CardActivateUserStep("Passo 3", AppMsg.UserHasLoginStep3),
        new CardActivateUserStep("Passo 4", AppMsg.UserHasLoginStep4),
        new CardActivateUserStep("Passo 5", AppMsg.UserHasLoginStep5)
      };

      // Done after Steps is filled, since Steps raises no change notice and bindings set earlier
      // would read null.
      this.BindingContext = this;
    }

    private async void GoToLoginPage(object sender, System.EventArgs args)
    {
      // Pushes onto the navigation stack, so this page stays beneath SignIn.
      await Navigation.PushAsync(new SignIn(false, TaxNumber, false));
    }
  }
}
