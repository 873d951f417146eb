using System;

namespace SELRANEX.Net.Services.Notifications
{
    /// <summary>
    /// Local notifications and the app badge on the platform.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// A notification scheduled again under the same id replaces the earlier one.
        /// </summary>
        void ScheduleNotification(string title, string message, DateTime notifyTime, int id);

        void CancelAllLocalNotifications();

        void RemovePendingNotifications();

        void SetBadgeCount(int count);
    }
}
