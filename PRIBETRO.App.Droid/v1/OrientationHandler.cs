/*
 * Locks the current activity to landscape or portrait by setting its requested orientation, which
 * holds until another value is set.
 */
using Android.Content.PM;
using PRIBETRO.App.Natives;

namespace PRIBETRO.App.Droid.v1
{
    public class OrientationHandler : BaseDependencyImplementation, PRIBETRO.App.Natives.IOrientationHandler
    {
        public void ForceLandscape()
        {
            GetActivity().RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            GetActivity().RequestedOrientation = ScreenOrientation.Portrait;
        }
    }
}
