// Stands in for the Android head's v1.CloseApp (which kills the app's process): ends the session.
using PRIBETRO.App.Natives;

namespace PRIBETRO.Stubs.Host.Natives
{
    public class CloseApp : ICloseApp
    {
        public void CloseApplication()
        {
            AppSession.Current?.Quit();
        }
    }
}
