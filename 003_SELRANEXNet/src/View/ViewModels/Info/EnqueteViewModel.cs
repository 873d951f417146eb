/*
 * Shows a survey web page and offers a command that pops the page off the navigation stack. The
 * page address is the configured survey URL with the app instance id appended as a query
 * parameter. The parameterless constructor resolves both dependencies from the service container
 * and delegates to the other constructor.
 */
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace SELRANEX.Net.View.ViewModels.Info
{
    public class EnqueteViewModel : AbstractViewModel
    {
        private string EnqueteUrlValue { get; }

        private UrlWebViewSource _enqueteUrl;
        private ICommand _closePageCommand;

        public EnqueteViewModel() : this(ServiceContainer.Resolve<IAuthenticationService>(), ServiceContainer.Resolve<AppSettings>())
        {
        }

        public EnqueteViewModel(IAuthenticationService authenticationService, AppSettings appSettings)
        {
            EnqueteUrlValue = appSettings.PilotEnqueteUrl;
            ClosePageCommand = new Command(Close);

            // The URL is built once here by plain concatenation: the setting, then a literal
            // "?AppInstance=", then the instance id.
            EnqueteUrl = new UrlWebViewSource()
            {
                Url = EnqueteUrlValue + "?AppInstance=" + authenticationService.GetAppInstanceId()
            };
        }

        public UrlWebViewSource EnqueteUrl
        {
            get => _enqueteUrl;
            private set
            {
                if (Equals(_enqueteUrl, value))
                    return;
                _enqueteUrl = value;
                OnPropertyChanged(nameof(EnqueteUrl));
            }
        }

        public ICommand ClosePageCommand
        {
            get => _closePageCommand;
            set
            {
                if (Equals(_closePageCommand, value))
                    return;
                _closePageCommand = value;
                OnPropertyChanged(nameof(ClosePageCommand));
            }
        }

        /// <summary>
        /// Declared async void so that it fits the Action that Command wraps.
        /// </summary>
        private async void Close()
        {
            await Navigation.PopAsync();
        }
    }
}
