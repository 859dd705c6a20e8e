/*
 * Ends the app by killing its own process, without activity shutdown callbacks.
 */
using Android.OS;
using PRIBETRO.App.Natives;

namespace PRIBETRO.App.Droid.v1
{
    public class CloseApp : ICloseApp
    {
       
        public void CloseApplication()
        {
            Process.KillProcess(Process.MyPid());
        }


    }

}
