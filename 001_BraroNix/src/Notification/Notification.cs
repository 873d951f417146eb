/*
 * Exposes notification setup, registration, deregistration and sending as static members that each
 * forward to the shared NotificationInstance.Instance object. Every property reads from that same
 * instance, and every method awaits it, so state such as the token, registration flag, user key
 * and topics is shared by all callers. The static layer adds no logic of its own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.Notification.SendV2;
using BraroNix.Notification.Shared.Enum;

namespace BraroNix.Notification
{
    public static class Notification
    {
        public static bool IsInitialized => NotificationInstance.Instance.IsInitialized;

        public static string NotificationToken
        {
            get => NotificationInstance.Instance.NotificationToken;
            // Assigning the token writes through to the shared instance rather than keeping a copy
            // in this class.
            set => NotificationInstance.Instance.NotificationToken = value;
        }

        public static bool IsRegistered => NotificationInstance.Instance.IsRegistered;

        public static string UserKey => NotificationInstance.Instance.UserKey;

        public static IReadOnlyList<string> Topics => NotificationInstance.Instance.Topics;

        /// <summary>
        /// The send user and password default to empty strings and are passed on unchanged.
        /// </summary>
        public static async Task InitializeAsync(TargetEnvironment targetEnvironment, string appId,
            string mnsSendUser = "", string mnsSendPassword = "")
        {
            await NotificationInstance.Instance.InitializeAsync(targetEnvironment, appId, mnsSendUser, mnsSendPassword);
        }

        public static async Task<bool> RegisterAsync(string userKey = null,
            List<string> topics = null)
        {
            return await NotificationInstance.Instance.RegisterAsync(userKey, topics);
        }

        public static async Task<bool> DeregisterAsync(DeregisterType deregisterType = DeregisterType.DeviceToken)
        {
            return await NotificationInstance.Instance.DeregisterAsync(deregisterType);
        }

        public static async Task<NotificationResponse> SendNotificationAsync(string app, NotificationRequest notificationRequest)
        {
            return await NotificationInstance.Instance.SendNotificationAsync(app, notificationRequest);
        }
    }
}
