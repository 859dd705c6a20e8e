/*
 * Page that, when constructed, builds its XAML layout and fills its title and message label from
 * AppMsg resource strings.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Money.Card { 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardBindingSuccess : BaseContentPage
    {
        public CardBindingSuccess()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates lblMessage.
            Initialize();
        }

        public void Initialize()
        {

            Title = AppMsg.APP0767;
            lblMessage.Text = AppMsg.APP0768;
            
        }

        /// <summary>
        /// Ignores the navigation parameters, so resuming leaves the page unchanged.
        /// </summary>
        public override void OnResume(NavigationParam[] parameters)
        {

        }
    }
}
