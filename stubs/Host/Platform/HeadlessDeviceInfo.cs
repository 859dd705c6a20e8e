// Stands in for Xamarin.Forms.Platform.Android's device info (Device.Info): a 1080x1920 phone screen at 420 dpi,
// held upright.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PRIBETRO.Stubs.Host.Platform
{
    public sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }
}
