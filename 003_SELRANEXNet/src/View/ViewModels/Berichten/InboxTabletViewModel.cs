/*
 * Gives the tablet inbox its unread-message count text. The count is raised again whenever
 * BerichtenService sends the "PersonalMessages" message.
 */
using System.Linq;
using BraroNix.Analytics;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Notifications;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Berichten
    {
    public class InboxTabletViewModel : AbstractViewModel
        {
        INotificationService _notificationService;

        public InboxTabletViewModel(INotificationService notificationService) : base(null) 
            {
            MessagingCenter.Subscribe<BerichtenService>(this, "PersonalMessages", (sender) =>
            {
                OnPropertyChanged(nameof(MessageCount));
                });
            _notificationService = notificationService;
            }

        /// <summary>
        /// Counts messages with no read timestamp. Each read also sets the app badge and logs an
        /// analytics event. If the list is null it returns empty and leaves the badge alone; a
        /// count of zero also shows as empty.
        /// </summary>
        public string MessageCount
            {
            get
                {
                var count = string.Empty;
                if (BerichtenService.Instance.PersonalMessages != null)
                    {
                    var unreadNumber = BerichtenService.Instance.PersonalMessages.Count(x => !x.ReadTimestamp.HasValue);

                    count = unreadNumber == 0 ? string.Empty : unreadNumber.ToString();

                    _notificationService.SetBadgeCount(unreadNumber);

                    Analytics.TrackEvent(
                        "Diversen",
                        "OngelezenBerichten",
                        unreadNumber.ToString());
                    }
                return count;
                }
            }
        }
    }
