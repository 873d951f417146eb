using System.Threading.Tasks;

namespace SELRANEX.Net.Services.Notifications
{
    /// <summary>
    /// The platform's permission to show notifications and its push registration.
    /// </summary>
    public interface INotificationPermissionService
    {
        Task<bool> IsNotificationPermissionGrantedAsync();

        Task<bool> RequestNotificationPermissionAsync();

        void RegisterForRemoteNotifications();

        void OpenNotificationSettings();
    }
}
