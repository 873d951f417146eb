/*
 * Shows a yearly amount as euro text beside an icon, with a tap gesture that runs a supplied
 * command. Each of the three bindable properties stores its value through SetValue and then raises
 * a change notification for its own name. The OnPropertyChanged override routes that name to the
 * matching child element from the XAML and copies the new value into it. The constructor seeds the
 * children once with the starting values.
 */
using System.Windows.Input;
using SELRANEX.Net.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Controls.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverzichtJaarbedragView : ContentView
    {
        public OverzichtJaarbedragView()
        {
            // InitializeComponent must run first because it creates ToeslagIcon, JaarbedragText
            // and MaandoverzichtGestureCommand; the three assignments below would otherwise
            // dereference null fields.
            InitializeComponent();

            ToeslagIcon.Source = ToeslagImageSource;
            JaarbedragText.Text = StringHelper.ToEuroString(Jaarbedrag);
            MaandoverzichtGestureCommand.Command = MaandOverzichtCommand;
        }

        #region properties

        /// <summary>
        /// With the default of 0, a new view shows the euro text for zero until another amount is
        /// set.
        /// </summary>
        public static readonly BindableProperty JaarbedragProperty = BindableProperty.Create(nameof(Jaarbedrag), typeof(int), typeof(OverzichtJaarbedragView), 0, BindingMode.OneWay);
        public int Jaarbedrag
        {
            get { return (int) GetValue(JaarbedragProperty); }
            set
            {
                // An equal value returns here, so no notification is raised and the text is not
                // reformatted.
                if (Jaarbedrag == value) return;
                SetValue(JaarbedragProperty, value);
                OnPropertyChanged(nameof(Jaarbedrag));
            }
        }

        public static readonly BindableProperty MaandOverzichtCommandProperty = BindableProperty.Create(nameof(MaandOverzichtCommand), typeof(ICommand), typeof(OverzichtJaarbedragView), default(ICommand), BindingMode.OneWay);
        public ICommand MaandOverzichtCommand
        {
            get { return (ICommand) GetValue(MaandOverzichtCommandProperty); }
            set
            {
                if (Equals(MaandOverzichtCommand, value)) return;
                SetValue(MaandOverzichtCommandProperty, value);
                OnPropertyChanged(nameof(MaandOverzichtCommand));
            }
        }

        public static readonly BindableProperty ToeslagImageSourceProperty = BindableProperty.Create(nameof(ToeslagImageSource), typeof(string), typeof(OverzichtJaarbedragView), default(string), BindingMode.OneWay);
        public string ToeslagImageSource
        {
            get { return (string) GetValue(ToeslagImageSourceProperty); }
            set
            {
                if (string.Equals(ToeslagImageSource, value)) return;
                SetValue(ToeslagImageSourceProperty, value);
                OnPropertyChanged(nameof(ToeslagImageSource));
            }
        }

        #endregion
        #region event handlers

        /// <summary>
        /// Runs for every property notification of the view; the base call comes first so that
        /// PropertyChanged subscribers are still notified.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Any other property name matches no case and leaves the child elements unchanged.
            switch (propertyName)
            {
                case nameof(Jaarbedrag):
                    JaarbedragText.Text = StringHelper.ToEuroString(Jaarbedrag);
                    break;
                case nameof(ToeslagImageSource):
                    ToeslagIcon.Source = ToeslagImageSource;
                    break;
                case nameof(MaandOverzichtCommand):
                    MaandoverzichtGestureCommand.Command = MaandOverzichtCommand;
                    break;
            }
        }

        #endregion
    }
}
