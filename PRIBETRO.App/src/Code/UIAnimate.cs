/*
 * Short, fire-and-forget animations for Xamarin.Forms views, each a fixed sequence of awaited
 * ScaleTo, RotateTo, FadeTo or TranslateTo steps on one element. Every method is async void, so
 * callers cannot await completion, and two calls on the same element run at the same time.
 * Per-type overloads repeat the same step sequence, and some SlideDown overloads are extension
 * methods.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace PRIBETRO.App.Code
{
    static class UIAnimate
    {
        public static async void ZoomIn(Image el, double scale, double rotation, uint time)
        {
            // Collapses the image to zero scale instantly, so the zoom always grows from nothing
            // whatever scale it had before.
            await el.ScaleTo(0,0,null);
            // WhenAny resumes once the shorter rotation ends while the scale keeps running; with
            // time 900 the rotation takes 600 ms. Convert.ToUInt16 rounds time / 1.5 and throws
            // OverflowException once the result passes 65535, that is time above about 98300.
            await Task.WhenAny(el.ScaleTo(scale, time, Easing.SpringOut),
                el.RotateTo(rotation, Convert.ToUInt16(time / 1.5), null));
        }

        public static async void ShakeItBaby(Image el, uint time)
        {
            // Four passes of +20 then -20 degrees relative rotation take 8 × time ms and end at
            // the starting angle.
            for (int i = 1; i <= 4; i++)
            {
                await el.RelRotateTo(20, time, Easing.CubicInOut);
                await el.RelRotateTo(-20, time, Easing.CubicInOut);
            }
        }

        public static async void FadeIn(Button el, double opacity, uint time)
        {
            // Each FadeIn first fades to zero over a fixed 250 ms, so the visible fade-in starts
            // only after that; the total is 250 + time ms.
            await el.FadeTo(0, 250,null);
            await el.FadeTo(opacity, time, null);
        }

        public static async void FadeIn(Image el, double opacity, uint time, Easing easing = null)
        {
            await el.FadeTo(0, 250, null);
            await el.FadeTo(opacity, time, easing);
        }

        public static async void FadeIn(Switch el, double opacity, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.FadeTo(opacity, time, null);
        }

        public static async void FadeIn(Label el, double opacity, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.FadeTo(opacity, time, null);
        }

        public static async void SlideDown(this Frame el, int positionY, uint time)
        {
            // While hidden the frame moves to positionY, reappears over 100 ms, then springs back
            // to its layout position; the total is 250 + 2 × time + 100 ms.
            await el.FadeTo(0, 250, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringIn);
            await el.FadeTo(1, 100, null);
            await el.TranslateTo(0, 0, time, Easing.SpringOut);
        }

        /// <summary>
        /// A plain three-argument call on an Image binds to the extension overload below, because
        /// that overload needs no default value, so this one runs only when an easing is passed
        /// explicitly.
        /// </summary>
        public static async void SlideDown(Image el, int positionY, uint time, Easing easing = null)
        {
            // A 1 ms jump to -300 sets the start point, and unlike the other SlideDown overloads
            // the image ends at positionY, not back at 0.
            await el.TranslateTo(0, -300, 1, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringOut);
        }

        public static async void SlideDown(Switch el, int positionY, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringIn);
            await el.FadeTo(1, 100, null);
            await el.TranslateTo(0, 0, time, Easing.SpringOut);
        }

        /// <summary>
        /// The `this` modifier allows image.SlideDown(y, t) syntax; the sequence matches the Frame
        /// version.
        /// </summary>
        public static async void SlideDown(this Image el, int positionY, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringIn);
            await el.FadeTo(1, 100, null);
            await el.TranslateTo(0, 0, time, Easing.SpringOut);
        }

        public static async void SlideDown(Entry el, int positionY, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringIn);
            await el.FadeTo(1, 100, null);
            await el.TranslateTo(0, 0, time, Easing.SpringOut);
        }

        public static async void SlideDown(this Label el, int positionY, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringIn);
            await el.FadeTo(1, 100, null);
            await el.TranslateTo(0, 0, time, Easing.SpringOut);
        }

        public static async void SlideDown(StackLayout el, int positionY, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringIn);
            await el.FadeTo(1, 100, null);
            await el.TranslateTo(0, 0, time, Easing.SpringOut);
        }

        public static async void SlideDown(BoxView el, int positionY, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringIn);
            await el.FadeTo(1, 100, null);
            await el.TranslateTo(0, 0, time, Easing.SpringOut);
        }

        public static async void SlideDown(this Button el, int positionY, uint time)
        {
            await el.FadeTo(0, 250, null);
            await el.TranslateTo(0, positionY, time, Easing.SpringIn);
            await el.FadeTo(1, 100, null);
            await el.TranslateTo(0, 0, time, Easing.SpringOut);
        }

        public static async void DefaultTap(StackLayout el)
        {
            // A 6% pop over 50 ms, then a 300 ms spring back to normal size; ScaleUp uses 10% and
            // LargerTap 40% with the same timings.
            await el.ScaleTo(1.06, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }

        public static async void DefaultTap(Frame el)
        {
            await el.ScaleTo(1.06, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }

        public static async void DefaultTap(Label el)
        {
            await el.ScaleTo(1.06, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }

        public static async void ScaleUp(Label el)
        {
            await el.ScaleTo(1.1, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }

        public static async void ScaleUp(Image el)
        {
            await el.ScaleTo(1.1, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }

        public static async void ScaleUp(StackLayout el)
        {
            await el.ScaleTo(1.1, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }

        public static async void LargerTap(StackLayout el)
        {
            await el.ScaleTo(1.4, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }

        public static async void LargerTap(Frame el)
        {
            await el.ScaleTo(1.4, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }

        public static async void LargerTap(Label el)
        {
            await el.ScaleTo(1.4, 50, Easing.SpringIn);
            await el.ScaleTo(1, 300, Easing.SpringOut);
        }
    }
}
