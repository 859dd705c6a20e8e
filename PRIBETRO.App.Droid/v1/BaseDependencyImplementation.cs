/*
 * Gives platform service classes the current activity by casting Forms.Context, which holds the
 * context passed to Forms.Init in MainActivity.
 */
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Widget;
using PRIBETRO.App.Natives;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PRIBETRO.App.Droid.v1
{
    public class BaseDependencyImplementation
    {
        public Activity GetActivity()
        {
            return (Activity)Xamarin.Forms.Forms.Context;
        }
    }
}
