// Stand-in for Xamarin.Essentials.MediaPicker on Android: picking a photo opens the phone's gallery, which here is
// the folder Pictures in the device's data folder; the user picks the newest picture there, and an empty gallery
// is a pick cancelled (null).
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        public static string Gallery => Path.Combine(StandIn.Device.DataFolder, "Pictures");

        public static Task<FileResult> PickPhotoAsync()
        {
            var newest = Directory.Exists(Gallery)
                ? new DirectoryInfo(Gallery).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault()
                : null;
            return Task.FromResult(newest == null ? null : new FileResult(newest.FullName));
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }
}
