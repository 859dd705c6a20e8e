/*
 * Gives BorderedEntry controls on Android a filled, rounded-rectangle background when
 * IsCurvedCornersEnabled is set, registered through the assembly attribute below. OnElementChanged
 * builds the drawable and padding, and DptoPixels converts the dp corner radius and side padding
 * to pixels.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using PRIBETRO.App.Droid.v1;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(PRIBETRO.App.BorderedEntry), typeof(CustomEntryRenderer))]

namespace PRIBETRO.App.Droid.v1
{
    class CustomEntryRenderer : EntryRenderer
    {

        public CustomEntryRenderer(Android.Content.Context context) : base(context)
        {
            
        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            // NewElement is null when the renderer is detached, so styling runs only on attach.
            if (e.NewElement != null)
            {
                // The cast assumes this renderer is only attached to BorderedEntry; any other
                // Entry throws here.
                var borderedEntry = (BorderedEntry)Element;
                // With curved corners off, the control keeps its stock background.
                if (borderedEntry.IsCurvedCornersEnabled)
                {

                    var gradientDrawable = new GradientDrawable();
                    gradientDrawable.SetShape(ShapeType.Rectangle);
                    // The drawable replaces the control's whole background, so it must carry the
                    // element's BackgroundColor itself.
                    gradientDrawable.SetColor(borderedEntry.BackgroundColor.ToAndroid());
                    // CornerRadius is in dp, e.g. 8 dp on a 2.0-density screen becomes 16 px.
                    gradientDrawable.SetCornerRadius(DptoPixels(Context, Convert.ToSingle(borderedEntry.CornerRadius)));
                    // The padding that follows converts only the sides, 12 dp each; the bottom 20
                    // is raw pixels.
                    Control.SetBackground(gradientDrawable);

                    //Padding borda
                    Control.SetPadding((int)DptoPixels(Context, Convert.ToSingle(12)), Control.PaddingTop, (int)DptoPixels(Context, Convert.ToSingle(12)), 20);
                }
            }
        }

        /// <summary>
        /// On a 3.0-density screen, 12 dp becomes 36 px.
        /// </summary>
        public static float DptoPixels(Context context, float valueInDp)
        { 
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
