/*
 * Tappable image control that exposes an image source, an extra Value slot, and a command with its
 * parameter as bindable properties. On a tap, Handle_Tapped briefly tints the background light
 * gray, runs the command through DoCommand, and after a short delay restores the color it captured
 * before the tap.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Controls.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageButton : ContentView
    {
        /// <summary>
        /// All four are registered as attached properties with null defaults; the wrappers below
        /// skip SetValue and the change notification when the new value equals the current one.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.CreateAttached("Source", typeof(ImageSource), typeof(ImageButton), default(ImageSource));
        public static readonly BindableProperty ValueProperty = BindableProperty.CreateAttached("Value", typeof(object), typeof(ImageButton), default(object));
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(ImageButton), default(ICommand));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(ImageButton), default(object));

        public ImageButton()
        {
            InitializeComponent();
        }
        public ImageSource Source
        {
            get { return (ImageSource) GetValue(SourceProperty); }
            set
            {
                if (Equals(Source, value))
                {
                    return;
                }
                SetValue(SourceProperty, value);
                OnPropertyChanged();
            }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set
            {
                if (Equals(Value, value))
                {
                    return;
                }
                SetValue(ValueProperty, value);
                OnPropertyChanged();
            }
        }

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set
            {
                if (Equals(Command, value))
                {
                    return;
                }
                SetValue(CommandProperty, value);
                OnPropertyChanged();
            }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set
            {
                if (Equals(CommandParameter, value))
                {
                    return;
                }
                SetValue(CommandParameterProperty, value);
                OnPropertyChanged();
            }
        }

        public void Handle_Tapped(object sender, EventArgs e)
        {
            // The color is captured before the tint is queued, so the restore puts back the
            // pre-tap color rather than the gray.
            var originalBackgroundColor = BackgroundColor;
            Device.BeginInvokeOnMainThread(() =>
            {
                BackgroundColor = Color.FromRgb(230, 230, 230);
            });
            // The command runs at once on the calling thread; the gray appears only when the main
            // thread processes the queued change.
            DoCommand();
            // The restore waits about 30 ms on a pool thread, then queues itself back onto the
            // main thread to change BackgroundColor.
            Task.Run(async() =>
            {
                await Task.Delay(30);
                Device.BeginInvokeOnMainThread(() =>
                {
                    BackgroundColor = originalBackgroundColor;
                });
            });
        }

        public void DoCommand()
        {
            // With no command bound, a tap only flashes the color; CommandParameter is passed as
            // is, null included.
            if (Command != null)
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
