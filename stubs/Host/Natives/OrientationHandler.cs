// Stands in for the Android head's v1.OrientationHandler (which locks the activity's orientation): turns the
// headless device's screen (Device.Info.CurrentOrientation).
using PRIBETRO.App.Natives;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PRIBETRO.Stubs.Host.Natives
{
    public class OrientationHandler : IOrientationHandler
    {
        public void ForceLandscape()
        {
            Device.Info.CurrentOrientation = DeviceOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            Device.Info.CurrentOrientation = DeviceOrientation.Portrait;
        }
    }
}
