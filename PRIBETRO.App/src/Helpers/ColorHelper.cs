/*
 * Turns a Color into an #AARRGGBB hex string, with alpha first.
 */
using Xamarin.Forms;

namespace PRIBETRO.App.Helpers
{
    public class ColorHelper
    {
        public static string ConvertColorToHexadecimal(Color color)
        {
            // Each channel, from 0 to 1, is scaled to 0-255 and rounded, so opaque red gives
            // #FFFF0000.
            int colorRed = System.Convert.ToInt32(color.R * 255);
            int colorGreen = System.Convert.ToInt32(color.G * 255);
            int colorBlue = System.Convert.ToInt32(color.B * 255);
            int colorAlpha = System.Convert.ToInt32(color.A * 255);
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", colorAlpha, colorRed, colorGreen, colorBlue);
        }

    }
}
