/*
 * Base for the app's pages: subclasses must handle OnResume with navigation parameters and may
 * override OnLoad. CheckPageError shows a server error message in an alert. It then sends the user
 * to sign-in for response codes PT013 or PT014, and to Index when the response sets
 * CheckPermission. A shared flag keeps a second alert from opening while one is showing.
 */
using System;
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Index;
using PRIBETRO.App.Views.User;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    public abstract class BaseContentPage : ContentPage
    {

        public abstract void OnResume(NavigationParam[] parameters);
        public virtual void OnLoad(NavigationParam[] parameters)
        {

        }
        public static async void CheckPageError(JsonBase jsonBase)
        {
            // Errors that arrive while an alert is open are dropped, not queued.
            if (!BaseContentPageDisplayStatus.displayAlert)
            {
                BaseContentPageDisplayStatus.displayAlert = true;
                await App.MasterDetailPage.Detail.DisplayAlert(AppMsg.APP_AlertTitleError, jsonBase.Message, AppMsg.APP_AlertActionTextOkay);
                //CHECK SE É UMA MENSAGEM RELACIONADA A LOGIN, SE SIM, DESLOGA O USUÁRIO
                try
                {
                    // If Code is not a JToken the cast throws; the catch below swallows it so the
                    // flag is still reset.
                    var responseCode = (Newtonsoft.Json.Linq.JToken)jsonBase.Code;
                    if (responseCode != null)
                    {
                        if (responseCode.ToString() == "PT013" || responseCode.ToString() == "PT014")
                        {
                            App.MasterDetailPage.IsEnabled = true;
                            App.MasterDetailPage.IsGestureEnabled = false;
                            App.MasterDetailPage.IsPresented = false;
                            // Replaces the detail page with a fresh navigation stack on the
                            // sign-in page, discarding earlier history.
                            App.MasterDetailPage.Detail = new NavigationPage(new SignIn())
                            {
                                BarBackgroundColor = (Color)Application.Current.Resources["primary-color"],
                                BarTextColor = Color.White
                            };
                        }
                    }
                }
                catch (Exception error)
                {
                    var e = error.Message;
                }
                if (jsonBase.CheckPermission)
                {
                    NavigationService.SetMainPage<Index>();
                }

                // Cleared only after the awaited alert is dismissed, so the next error can show
                // its alert.
                BaseContentPageDisplayStatus.displayAlert = false;
            }
        }
    }
}
