/*
 * View model for the personal message inbox. It mirrors the message list held by the
 * BerichtenService singleton rather than owning one. Messages published by that service trigger a
 * reload or fresh counts, and the read, unread and tap commands pass their work to the service.
 * Reading MessageCount has side effects: it updates the badge and sends an analytics event. On
 * tablets a tap only changes the selection, while on other idioms it also pushes a detail page.
 */
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend.ApiModel.ARB;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Notifications;
using SELRANEX.Net.View.Pages.Berichten;
using SELRANEX.Net.View.ViewModels.Framework;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static BraroNix.Analytics.Analytics;

namespace SELRANEX.Net.View.ViewModels.Berichten
{
    public class InboxViewModel : AbstractViewModel
    {
        private readonly IA11yService _a11yService;
        private INotificationService _notificationService;
        private List<PersonalMessage> _berichten;
        private bool _isRefreshing;
        private ICommand _markAsReadCommand;
        private ICommand _markAsUnreadCommand;
        private ICommand _messageTappedCommand;
        public InboxViewModel(IA11yService a11YService, INotificationService notificationService)
                    : base(null)
        {
            // Both subscriptions use this instance as the subscriber and accept only messages sent
            // by a BerichtenService.
            MessagingCenter.Subscribe<BerichtenService>(this, "NewPersonalMessage", async sender => await GetOrRefresh(false));
            // Raises notifications only, so bindings read MessageCount and HasMessages again; the
            // list itself is not replaced.
            MessagingCenter.Subscribe<BerichtenService>(this, "PersonalMessages", (sender) =>
            {
                OnPropertyChanged(nameof(MessageCount));
                OnPropertyChanged(nameof(HasMessages));
            });
            _a11yService = a11YService;
            _notificationService = notificationService;
            MarkAsReadCommand = new Command<PersonalMessage>(async bericht => await MarkAsRead(bericht));
            MarkAsUnreadCommand = new Command<PersonalMessage>(async bericht => await MarkAsUnread(bericht));
            MessageTappedCommand = new Command<object>(async bericht => await MessageTapped(bericht));
        }
        public List<PersonalMessage> Berichten
        {
            get => _berichten;
            private set
            {
                // Equals compares the list references, so getting back the same list instance from
                // the service raises no notification even if its contents changed.
                if (Equals(_berichten, value)) return;
                _berichten = value;
                OnPropertyChanged(nameof(HasMessages));
                OnPropertyChanged(nameof(Berichten));
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// False both before any list is loaded (null) and for an empty list.
        /// </summary>
        public bool HasMessages => this.Berichten != null && this.Berichten.Any();
        public bool TabletDividerVisible => Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet;
        public string MessageCount
        {
            get
            {
                string result = string.Empty;
                if (BerichtenService.Instance.PersonalMessages != null)
                {
                    // Counts messages without a ReadTimestamp; for example, 3 unread gives "3" and
                    // 0 unread gives an empty string.
                    int aantalOngelezen = BerichtenService.Instance.PersonalMessages.Count(x => !x.ReadTimestamp.HasValue);
                    result = aantalOngelezen == 0 ? string.Empty : (aantalOngelezen).ToString();
                    // This runs on every read, so each MessageCount notification sets the badge
                    // and sends an analytics event; with no service list neither happens and an
                    // empty string is returned.
                    _notificationService.SetBadgeCount(aantalOngelezen);
                    TrackEvent("Diversen", "OngelezenBerichten", aantalOngelezen.ToString());
                }
                return result;
            }
        }

        /// <summary>
        /// Each read of this property creates a new Command.
        /// </summary>
        public ICommand Refresh => new Command(async () => await GetOrRefresh(true));

        public ICommand MarkAsReadCommand
        {
            get => _markAsReadCommand;
            private set
            {
                if (Equals(_markAsReadCommand, value)) return;
                _markAsReadCommand = value;
                OnPropertyChanged(nameof(MarkAsReadCommand));
            }
        }

        public ICommand MarkAsUnreadCommand
        {
            get => _markAsUnreadCommand;
            private set
            {
                if (Equals(_markAsUnreadCommand, value)) return;
                _markAsUnreadCommand = value;
                OnPropertyChanged(nameof(MarkAsUnreadCommand));
            }
        }

        public ICommand MessageTappedCommand
        {
            get => _messageTappedCommand;
            private set
            {
                if (Equals(_messageTappedCommand, value)) return;
                _messageTappedCommand = value;
                OnPropertyChanged(nameof(MessageTappedCommand));
            }
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // On first appearance the view model only takes the service's cached list.
            // IsRefreshing stays true while the service has no list yet, and in this class
            // GetOrRefresh clears it.
            if (this.Berichten == null)
            {
                this.Berichten = BerichtenService.Instance.PersonalMessages;
                IsRefreshing = BerichtenService.Instance.PersonalMessages == null;
            }
            else
            {
                // Later appearances always fetch from the service again.
                await GetOrRefresh(false);
            }
        }

        private async Task MarkAsRead(PersonalMessage bericht)
        {
            // Null is ignored, and a request is sent only when the read state would actually
            // change; the same applies to MarkAsUnread.
            if (bericht != null && bericht.IsNew)
            {
                await BerichtenService.Instance.MarkAsRead(bericht.Id);
            }
        }

        private async Task MarkAsUnread(PersonalMessage bericht)
        {
            if (bericht != null && !bericht.IsNew)
            {
                await BerichtenService.Instance.MarkAsUnread(bericht.Id);
            }
        }

        private async Task GetOrRefresh(bool showRefresh)
        {
            await BerichtenService.Instance.GetOrRefreshMessages();
            this.Berichten = BerichtenService.Instance.PersonalMessages;
            await Task.Delay(50);
            IsRefreshing = false;
            // These notifications are raised explicitly because the Berichten setter stays silent
            // when the service returns the same list instance.
            OnPropertyChanged(nameof(MessageCount));
            OnPropertyChanged(nameof(HasMessages));
            // Announces IN003 through the accessibility service, if one was injected, when there
            // are no messages.
            if (this.Berichten == null || this.Berichten.Count == 0) _a11yService?.Speak(SELRANEX.Net.Resources.Resources.IN003);
        }
        private async Task MessageTapped(object obj)
        {
            // Expects the command parameter to be a Syncfusion ItemTappedEventArgs whose ItemData
            // is a PersonalMessage.
            PersonalMessage bericht = (obj as Syncfusion.ListView.XForms.ItemTappedEventArgs).ItemData as PersonalMessage;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets, tapping the message that is already selected does nothing.
                if (BerichtenService.Instance.SelectedMessage.Id == bericht.Id)
                    return;
            }

            await BerichtenService.Instance.SelectMessage(bericht.Id);
            if (Device.Idiom != TargetIdiom.Tablet)
                await Navigation.PushAsync(new DetailPage());
        }
    }
}
