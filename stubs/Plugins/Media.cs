// Stand-in for the Xam.Plugin.Media package (not served by any registry here).
// There is no camera or photo library: the host hands in each picture through PhotoSource
// (which may wait for the user), and with none set the camera is unavailable and a pick or
// capture is cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// The size a photo is scaled to.
    /// </summary>
    public enum PhotoSize
    {
        Small,
        Full
    }

    /// <summary>
    /// Options of a pick from the photo library.
    /// </summary>
    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    /// <summary>
    /// Options of a capture with the camera.
    /// </summary>
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    /// <summary>
    /// A picked or captured photo.
    /// </summary>
    public class MediaFile
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(Func<Stream> streamGetter)
        {
            this.streamGetter = streamGetter;
        }

        public Stream GetStream()
        {
            return streamGetter();
        }
    }

    /// <summary>
    /// The camera and photo library.
    /// </summary>
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    /// <summary>
    /// Entry point of the media plug-in.
    /// </summary>
    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new MediaImplementation();
    }

    /// <summary>
    /// Hands out the picture that PhotoSource, set by the host, delivers (a null picture is a
    /// cancelled pick); without a source there is no camera.
    /// </summary>
    public class MediaImplementation : IMedia
    {
        public Func<Task<byte[]>> PhotoSource { get; set; }

        public bool IsCameraAvailable => PhotoSource != null;

        public bool IsTakePhotoSupported => PhotoSource != null;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return NextPhoto();
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return NextPhoto();
        }

        async Task<MediaFile> NextPhoto()
        {
            var bytes = PhotoSource == null ? null : await PhotoSource();
            return bytes == null ? null : new MediaFile(() => new MemoryStream(bytes));
        }
    }
}
