using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// A tappable Label that gives visual feedback when pressed.
    /// </summary>
    public class STLabel : Label
    {
        /// <summary>
        /// Shrinks the label briefly and springs it back, ending at scale 1. Not awaitable, like the
        /// UIAnimate helpers.
        /// </summary>
        public async void PressionEffect()
        {
            await this.ScaleTo(0.94, 50, Easing.SpringIn);
            await this.ScaleTo(1, 300, Easing.SpringOut);
        }
    }
}
