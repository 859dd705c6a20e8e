/*
 * Async contract that takes image bytes plus width and height limits and returns new bytes.
 */
using System.Threading.Tasks;

namespace PRIBETRO.App.Code
{
    public interface IImageResizer
    {
        Task<byte[]> ResizeImage(byte[] imageData, float maxWidth, float maxHeight);
    }
}
