using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace SELRANEX.Net.Services
{
    /// <summary>
    /// Access to the pictures on the device: the permission to read them and picking one.
    /// </summary>
    public class MediaService
    {
        public async Task<PermissionStatus> CheckPhotoPermission()
        {
            return ToPermissionStatus(await Permissions.CheckStatusAsync<Permissions.StorageRead>());
        }

        public async Task<PermissionStatus> RequestPhotoPermission()
        {
            return ToPermissionStatus(await Permissions.RequestAsync<Permissions.StorageRead>());
        }

        /// <summary>
        /// Lets the user pick a picture; null when none was picked.
        /// </summary>
        public async Task<byte[]> PickPhotoAsync()
        {
            var photo = await MediaPicker.PickPhotoAsync();
            if (photo == null)
            {
                return null;
            }

            using (var stream = await photo.OpenReadAsync())
            using (var memoryStream = new MemoryStream())
            {
                await stream.CopyToAsync(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Given and not yet asked keep their meaning; anything else (refused, restricted, switched off)
        /// counts as refused.
        /// </summary>
        private static PermissionStatus ToPermissionStatus(Xamarin.Essentials.PermissionStatus status)
        {
            switch (status)
            {
                case Xamarin.Essentials.PermissionStatus.Granted:
                    return PermissionStatus.Granted;
                case Xamarin.Essentials.PermissionStatus.Unknown:
                    return PermissionStatus.Unknown;
                default:
                    return PermissionStatus.Denied;
            }
        }
    }
}
