// Stand-in for Xamarin.Essentials.Permissions on Android: a platform permission is the Android permissions it
// needs; its status is whether the phone has granted them all; a request asks the user (the phone's dialog)
// through the current activity and completes when the activity passes the answers on to Platform.
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
    }

    public static partial class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();
        }

        /// <summary>
        /// Reading the phone's shared storage (pictures).
        /// </summary>
        public class StorageRead : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { (StandIn.Device.ReadExternalStorage, true) };
        }

        public abstract class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => new (string, bool)[0];

            public override Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(RequiredPermissions.All(p => Platform.AppContext.CheckSelfPermission(p.androidPermission) == Permission.Granted)
                    ? PermissionStatus.Granted : PermissionStatus.Denied);

            public override async Task<PermissionStatus> RequestAsync()
            {
                if (await CheckStatusAsync() == PermissionStatus.Granted)
                {
                    return PermissionStatus.Granted;
                }
                var runtime = RequiredPermissions.Where(p => p.isRuntime).Select(p => p.androidPermission).ToArray();
                var results = await Platform.RequestPermissionsAsync(runtime);
                return results.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
        }
    }
}
