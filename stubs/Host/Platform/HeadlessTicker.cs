// Stands in for Xamarin.Forms.Platform.Android's AndroidTicker with the system's animator duration set to 0
// (the developer option "animations off"): Forms then finishes every animation (TranslateTo, FadeTo, ...) at once.
using System.Threading;
using Xamarin.Forms.Internals;

namespace PRIBETRO.Stubs.Host.Platform
{
    public sealed class HeadlessTicker : Ticker
    {
        private Timer timer;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => MainThread.Instance.Post(() => SendSignals()), null, 0, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
