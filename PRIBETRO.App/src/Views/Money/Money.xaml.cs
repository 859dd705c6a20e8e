/*
 * A page whose card button pushes the card list and shows any navigation error as an alert, while
 * the hardware back button returns to the index page instead of popping.
 */
namespace PRIBETRO.App.Views.Money
{
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using PRIBETRO.App.Services;
using PRIBETRO.App.Code;
using PRIBETRO.App.Views.Index;
using PRIBETRO.App.Resources;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Money : BaseContentPage
{
    public Money()
    {
		InitializeComponent();
        // Must follow InitializeComponent, because Initialize uses btnCard, which the XAML
        // creates.
        Initialize();
	}
    
    public void Initialize()
    {
        On<iOS>().SetUseSafeArea(true);
        btnCard.IsEnabled = true;
        btnCard.Text=AppMsg.APP0750;
    }
    #region BUTTONS
    async void Handler_Card(object sender, EventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new CardList());
        }
        catch (Exception ex)
        {
            await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
        }
    }


    #endregion
    public override void OnResume(NavigationParam[] parameters)
    {

    }
    protected override bool OnBackButtonPressed()
    {
        // Closes the master-detail menu before the main page is replaced.
        App.MasterDetailPage.IsPresented = false;
        NavigationService.SetMainPage<Index>();
        // Returning true marks the back press as handled, so the default back navigation does not
        // also run.
        return true;
    }
}
}
