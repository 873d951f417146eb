using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Helpers;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Framework
{
    /// <summary>
    /// Base of the page view models. The page hands in its INavigation through a OneWayToSource
    /// binding and runs AppearingCommand from its Appearing trigger.
    /// </summary>
    public abstract class AbstractViewModel : INotifyPropertyChanged
    {
        private readonly string _kruimelpad;
        private INavigation _navigation;

        /// <summary>
        /// The kruimelpad is the page name tracked when the page appears; null tracks nothing.
        /// </summary>
        protected AbstractViewModel(string kruimelpad = null)
        {
            _kruimelpad = kruimelpad;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public INavigation Navigation
        {
            get => _navigation;
            set
            {
                if (Equals(_navigation, value))
                    return;

                _navigation = value;
                OnPropertyChanged(nameof(Navigation));
            }
        }

        public ICommand AppearingCommand => new Command(OnAppearing);

        /// <summary>
        /// Height of the status bar drawn over the page: the top safe-area inset of the platform.
        /// </summary>
        public double StatusBarMargin => SafeAreaTop();

        public Thickness BottomButtonBarPadding => new Thickness(0, 15);

        public virtual void OnAppearing()
        {
            if (!string.IsNullOrEmpty(_kruimelpad))
            {
                Analytics.TrackPage(_kruimelpad);
            }
        }

        public Page GetCurrentPage()
        {
            return NavigationHelper.GetCurrentPage();
        }

        /// <summary>
        /// Stores the value in the field and raises the change of the given property name.
        /// </summary>
        protected void RefreshView<T>(ref T field, T value, string propertyName)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// A command that tracks its use under the category (default "Button") and then runs the
        /// task.
        /// </summary>
        protected ICommand AnalyticsCommandFromTask(string name, Func<object, Task> execute, Func<object, bool> canExecute = null, string category = "Button")
        {
            return new Command(async obj =>
            {
                Analytics.TrackEvent(category, name);
                await execute(obj);
            }, canExecute ?? (obj => true));
        }

        protected ICommand AnalyticsCommandFromTask(string name, Func<Task> execute, Func<object, bool> canExecute = null, string category = "Button")
        {
            return AnalyticsCommandFromTask(name, obj => execute(), canExecute, category);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static double SafeAreaTop()
        {
            return ServiceContainer.ServiceProvider?.GetService(typeof(ISafeAreaService)) is ISafeAreaService safeAreaService
                ? safeAreaService.GetSafeArea().Top
                : 0;
        }
    }
}
