using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.ARB;
using SELRANEX.Net.View.Pages.Framework;
using Polly;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.Services.Data
{
    /// <summary>
    /// Singleton holding the personal messages and the current selection. Views follow it through
    /// PropertyChanged and MessagingCenter.
    /// </summary>
    public class BerichtenService : DataServiceBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Only the name of this field is used here, as a MessagingCenter message key.
        /// </summary>
        public static object NewPersonalMessage = null;
        private static BerichtenService _instance;
        
        /// <summary>
        /// The client is built once, from the base URL at construction time. Reset discards the
        /// instance, so the next Instance builds a new client.
        /// </summary>
        private IPersonalMessages _dataService = AuthenticatedRestService.Instance.For<IPersonalMessages>(GlobalAppSettings.Settings.BerichtenBaseUrl);

        private PersonalMessage _selectedMessage;

        private int _index;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private BerichtenService() { }

        public static BerichtenService Instance =>
            _instance ?? (_instance = new BerichtenService());

        public PersonalMessage SelectedMessage => _selectedMessage;

        private List<PersonalMessage> _personalMessages;
        public List<PersonalMessage> PersonalMessages
        {
            get => _personalMessages;
            private set
            {
                // Lists compare by reference, so assigning any new list raises PropertyChanged,
                // even when its contents are identical.
                if (Equals(_personalMessages, value))
                {
                    return;
                }

                _personalMessages = value;

                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The id must occur exactly once in PersonalMessages, or Single throws. The selection is
        /// raised before details load so the UI reacts at once. GetMessageDetails then replaces
        /// SelectedMessage with the server copy.
        /// </summary>
        public async Task SelectMessage(int id)
        {
            PersonalMessages.ForEach(x => x.IsSelected = false);
            _selectedMessage = PersonalMessages.Single(x => x.Id == id);
            _selectedMessage.IsSelected = true;
            _index = PersonalMessages.FindIndex(x => x.Id == id);

            NotifyPropertyChanged(nameof(SelectedMessage));

            await GetMessageDetails();
        }

        public async Task MarkAsRead(int id)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    await RetryPolicy.ExecuteAsync(async () =>
                        await _dataService.MarkAsReadAsync(id, "{}"));

                    // Local state changes only after the server has accepted the mark. A failed
                    // call leaves the message as it was.
                    var message = PersonalMessages.Single(x => x.Id == id);
                    message.ReadTimestamp = DateTime.Now;
                    
                    MessagingCenter.Send(this, nameof(PersonalMessages));
                    
                    // Both timestamps are local here: CreationTimestamp is converted on load and
                    // ReadTimestamp comes from DateTime.Now. The result is rounded up, so 90
                    // seconds gives 1.5 minutes and is reported as 2.
                    double seconds = (double)(message.ReadTimestamp - message.CreationTimestamp)?.TotalSeconds;
                    double minutes = seconds / 60;
                    int reactionTimeInMinutes = (int)Math.Ceiling(minutes);
                    
                    Analytics.TrackEvent( "BerichtenMarkeren", "MarkeerAlsGelezen", "reactietijd-in-minuten", reactionTimeInMinutes);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        public async Task MarkAsUnread(int id)
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    await RetryPolicy.ExecuteAsync(async () =>
                        await _dataService.MarkAsUnreadAsync(id, "{}"));
                    var message = PersonalMessages.Single(x => x.Id == id);
                    message.ReadTimestamp = null;

                    MessagingCenter.Send(this, nameof(PersonalMessages));
                    
                    Analytics.TrackEvent( "BerichtenMarkeren", "MarkeerAlsOngelezen");
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        public async Task GetOrRefreshMessages()
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    // The whole body is retried, including sorting and selection, so each attempt
                    // rebuilds the list from scratch.
                    await RetryPolicy.ExecuteAsync(async () =>
                    {
                        var result = await _dataService.GetPersonalMessagesAsync();

                        // Newest first, so index 0 below is the most recent message.
                        PersonalMessages = result.OrderByDescending(x => x.CreationTimestamp)
                            .ToList();

                        PersonalMessages.ForEach(x => x.CreationTimestamp = x.CreationTimestamp.ToLocalTime());

                        // On tablets a message is shown beside the list. If none is selected, the
                        // newest one is picked. Otherwise the flag is restored, because freshly
                        // loaded items start unselected.
                        if (PersonalMessages.Count > 0 && Device.Idiom == TargetIdiom.Tablet)
                        {
                            if (SelectedMessage == null)
                            {
                                await SelectMessage(PersonalMessages[0].Id);
                            }
                            else
                            {
                                PersonalMessages.Find(x => x.Id == SelectedMessage.Id).IsSelected = true;
                            }
                        }
                    });
                    
                    // Sent only after a successful load; failures go to the catch.
                    MessagingCenter.Send(this, nameof(PersonalMessages));
                }
                catch (Exception e)
                {
                    HandleException(e);
                }
            }
        }

        public async Task MessageReceived()
        {
            // Refresh first, so listeners of NewPersonalMessage read the new list.
            await GetOrRefreshMessages();
            
            MessagingCenter.Send(this, nameof(NewPersonalMessage));
        }

        /// <summary>
        /// Discards the singleton. The next Instance starts with no selection and a fresh client.
        /// </summary>
        public override void Reset()
        {
            _instance = null;
            _selectedMessage = null;
            _dataService = null;
            PersonalMessages = new List<PersonalMessage>();
        }

        private async Task GetMessageDetails()
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    _selectedMessage = await RetryPolicy.ExecuteAsync(async () =>
                        await _dataService.GetPersonalMessageAsync(_selectedMessage.Id));
                    
                    _selectedMessage.CreationTimestamp = _selectedMessage.CreationTimestamp.ToLocalTime();

                    NotifyPropertyChanged(nameof(SelectedMessage));
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }
        
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
