// Stand-in for the Xam.Plugin.Media package (not served here): the camera and the gallery give the
// picture the stand-in device set in MediaImplementation.NextPhoto (a file path), once; with none
// set the user is taken to have cancelled (null). The picture is given as it is (no resizing).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    public enum CameraDevice { Rear, Front }

    public enum PhotoSize { Small, Medium }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; }
    }

    /// <summary>
    /// A picture on disk; each GetStream opens it anew, and it holds nothing open itself.
    /// </summary>
    public class MediaFile : IDisposable
    {
        readonly Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => _streamGetter();

        public void Dispose()
        {
        }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation : IMedia
    {
        /// <summary>
        /// Path of the picture the next TakePhotoAsync or PickPhotoAsync gives; cleared when given.
        /// </summary>
        public static string NextPhoto { get; set; }

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(TakeNext());

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(TakeNext());

        static MediaFile TakeNext()
        {
            var path = NextPhoto;
            NextPhoto = null;
            return path == null ? null : new MediaFile(path, () => File.OpenRead(path));
        }
    }
}
