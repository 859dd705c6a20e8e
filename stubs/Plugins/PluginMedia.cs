// Stand-in for the Plugin.Media package (Xam.Plugin.Media: taking photos with the phone's camera), which
// the package registry does not serve. There is no camera here: a photo is the image file that
// MediaSettings.PhotoPath names, which the headless host and the tests set.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public CameraDevice DefaultCamera { get; set; } = CameraDevice.Rear;
    }

    public sealed class MediaFile : IDisposable
    {
        Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        /// <summary>A new stream over the photo on each call; it stays usable after Dispose.</summary>
        public Stream GetStream()
        {
            if (streamGetter == null)
                throw new ObjectDisposedException(nameof(MediaFile));
            return streamGetter();
        }

        public void Dispose()
        {
            streamGetter = null;
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    /// <summary>The stand-in camera: the photo it takes next.</summary>
    public static class MediaSettings
    {
        /// <summary>Path of the image file the camera returns; null means the user cancels the camera
        /// (TakePhotoAsync returns null).</summary>
        public static string PhotoPath { get; set; }
    }

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        sealed class MediaImplementation : IMedia
        {
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public Task<bool> Initialize()
            {
                return Task.FromResult(true);
            }

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var path = MediaSettings.PhotoPath;
                if (path == null)
                    return Task.FromResult<MediaFile>(null);
                if (!File.Exists(path))
                    throw new FileNotFoundException("A foto da câmera não foi encontrada.", path);
                path = Path.GetFullPath(path);
                return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
            }
        }
    }
}
