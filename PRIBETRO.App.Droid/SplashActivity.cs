/*
 * Launcher activity drawn with the splash theme. It starts MainActivity at once, and because
 * NoHistory is set it leaves the back stack, so pressing back in MainActivity does not return
 * here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace PRIBETRO.App.Droid
{
    [Activity(Theme = "@style/Theme.Splash", Icon = "@drawable/icon", RoundIcon = "@drawable/icon_round", MainLauncher = true, NoHistory = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            StartActivity(typeof(MainActivity));
        }
    }
}
