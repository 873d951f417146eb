using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Framework
{
    /// <summary>
    /// View model of the help pages, which are pushed modally inside their own NavigationPage.
    /// </summary>
    public class HelpViewModel : AbstractViewModel
    {
        public HelpViewModel(string titel, string helpText = null) : base(null)
        {
            Titel = titel;
            HelpText = helpText;
        }

        public string Titel { get; }

        public string HelpText { get; }

        public ICommand ClosePageCommand => new Command(async () => await Navigation.PopModalAsync());

        /// <summary>
        /// Opens the tapped link (the command parameter) in the browser.
        /// </summary>
        public ICommand UrlTapCommand => new Command<string>(async url => await Launcher.OpenAsync(new Uri(url)));

        /// <summary>
        /// Resets the app, so it has to be set up again (the way out of a forgotten pin code).
        /// </summary>
        public ICommand ResetAppCommand => new Command(async () => await ((App)Application.Current).ResetAndRestartAppAsync());
    }
}
