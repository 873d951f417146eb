// Stand-in for the Lottie.Forms package (not served here): AnimationView with the properties the app's XAML sets.
// The animation files are not drawn (there is no art here); the view keeps which animation it plays and how.
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>
    /// What an animation does when it reaches its end.
    /// </summary>
    public enum RepeatMode
    {
        Restart,
        Reverse
    }

    /// <summary>
    /// Plays a Lottie animation, named by its asset file.
    /// </summary>
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView));

        public static readonly BindableProperty RepeatModeProperty =
            BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false);

        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }

        /// <summary>
        /// Whether the animation starts by itself once it is loaded.
        /// </summary>
        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }
    }
}
