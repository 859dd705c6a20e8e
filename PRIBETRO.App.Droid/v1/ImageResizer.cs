/*
 * Scales an encoded image to fit within a maximum width and height while keeping its aspect ratio,
 * and returns it re-encoded as JPEG.
 */
using Android.Graphics;
using PRIBETRO.App.Code;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PRIBETRO.App.Droid.v1
{
    public class ImageResizer : IImageResizer
    {
        public async Task<byte[]> ResizeImage(byte[] imageData, float maxWidth, float maxHeight)
        {

            // Runs synchronously; the returned task is already complete.
            return ResizeImageAndroid(imageData, maxWidth, maxHeight);
        }
        public byte[] ResizeImageAndroid(byte[] imageData, float maxWidth, float maxHeight)
        {
            // Load the bitmap
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);

            float widthRatio = maxWidth / originalImage.Width;
            float heightRatio = maxHeight / originalImage.Height;
            // Taking the smaller ratio keeps both sides within bounds: 4000×3000 into 1024×1024
            // gives 0.256 and 0.341, so 0.256 is used and the result is 1024×768.
            float scaleFactor = Math.Min(widthRatio, heightRatio);

            // Casting to int truncates any fractional pixel.
            int newWidth = (int)(originalImage.Width * scaleFactor);
            int newHeight = (int)(originalImage.Height * scaleFactor);

            Bitmap resizedImage = Bitmap.CreateScaledBitmap(originalImage, newWidth, newHeight, false);

            // Convert to byte[]
            using (MemoryStream ms = new MemoryStream())
            {
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                return ms.ToArray();
            }
        }
    }
}
