/*
 * Shows a notice that a card request of the given kind is already being processed, and offers a
 * way back. The label texts are built from the action name at construction. Both the back-arrow
 * tap and the hardware back button replace the main page: sign-in when
 * LoginProvider.SocialSecurity is null or empty, otherwise the index page.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.User;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Card
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IsProcessingCardAction : ContentPage
    {
        string actionName;

        public IsProcessingCardAction(string actionName)
        {
            // Stored before Initialize runs because Initialize reads it; a null name would throw
            // at ToLower.
            this.actionName = actionName;
            // Must precede Initialize, which sets properties on the controls created here.
            InitializeComponent();
            Initialize();
        }

        public void Initialize()
        {
            backButton.Source = ImageSource.FromFile("arrowLeftPrimary.png");
            backButton.Aspect = Aspect.AspectFit;

            newAccountText.Text = "Atenção!";
            descriptionPhrase.Text = actionName + " em processamento";
            lblMessage.Text = "Já existe uma solicitação do tipo " + actionName.ToLower() + " sendo processada. Aguarde alguns minutos e verifique novamente se ação foi concluída.";
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(LoginProvider.SocialSecurity))
            {
                NavigationService.SetMainPage<SignIn>();
            }
            else
            {
                NavigationService.SetMainPage<Index.Index>();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Same routing as the tap handler, so a change to one should be made in both.
            if (string.IsNullOrEmpty(LoginProvider.SocialSecurity))
            {
                NavigationService.SetMainPage<SignIn>();
            }
            else
            {
                NavigationService.SetMainPage<Index.Index>();
            }

            // The main page is already replaced above, so returning true keeps the platform from
            // handling the press too.
            return true;
        }
    }
}
