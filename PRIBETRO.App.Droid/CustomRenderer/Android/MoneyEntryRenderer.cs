/*
 * Registers MoneyEntryRenderer as the Android renderer for MoneyEntry through the assembly-level
 * ExportRenderer attribute. The renderer adds no behaviour of its own and hands element changes
 * straight to EntryRenderer.
 */
using Android.Content;
using Android.Widget;
using CustomRenderer;
using CustomRenderer.Android;
using PRIBETRO.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof(MoneyEntry), typeof(MoneyEntryRenderer))]

namespace CustomRenderer.Android
{
    public class MoneyEntryRenderer : EntryRenderer
    {
        public MoneyEntryRenderer ()
        {
        }
        protected override void OnElementChanged (ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged (e);
        }
    }
}
