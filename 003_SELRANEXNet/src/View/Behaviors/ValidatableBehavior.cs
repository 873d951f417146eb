/*
 * Marks an Entry's text red whenever it cannot be parsed as a double, and uses the default color
 * otherwise. It checks on every text change while the behavior is attached.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Behaviors
{
    public class ValidatableBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: "Command",
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(Entry),
            defaultValue: null);

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        protected void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Parsing uses the current culture, so whether a comma or a dot counts as the decimal
            // separator depends on the device settings. Empty or null text counts as invalid.
            bool isValid = double.TryParse(args.NewTextValue, out double result);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}
