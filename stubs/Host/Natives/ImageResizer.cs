// Stands in for the Android head's v1.ImageResizer (Android's bitmap scaling): with no image library here the
// picture goes on as it came.
using System.Threading.Tasks;
using PRIBETRO.App.Code;

namespace PRIBETRO.Stubs.Host.Natives
{
    public class ImageResizer : IImageResizer
    {
        public Task<byte[]> ResizeImage(byte[] imageData, float maxWidth, float maxHeight)
        {
            return Task.FromResult(imageData);
        }
    }
}
