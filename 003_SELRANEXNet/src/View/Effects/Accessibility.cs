using System.Linq;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Effects
{
    /// <summary>
    /// Attached property that gives an element the accessibility role of a header, button, link
    /// or live region. Setting it attaches the platform's AccessibilityTraitEffect.
    /// </summary>
    public static class Accessibility
    {
        public enum AccessibilityTrait
        {
            None,
            Button,
            Header,
            Link,
            LiveUpdate
        }

        public static readonly BindableProperty AccessibilityTraitsProperty =
            BindableProperty.CreateAttached("AccessibilityTraits", typeof(AccessibilityTrait), typeof(Accessibility), AccessibilityTrait.None, propertyChanged: OnAccessibilityTraitsChanged);

        public static AccessibilityTrait GetAccessibilityTraits(BindableObject element)
        {
            return (AccessibilityTrait)element.GetValue(AccessibilityTraitsProperty);
        }

        public static void SetAccessibilityTraits(BindableObject element, AccessibilityTrait value)
        {
            element.SetValue(AccessibilityTraitsProperty, value);
        }

        private static void OnAccessibilityTraitsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Element element))
                return;

            // One effect per element: it reads the current trait when it is attached.
            var effect = element.Effects.OfType<AccessibilityTraitEffect>().FirstOrDefault();
            if (effect != null)
            {
                element.Effects.Remove(effect);
            }

            if ((AccessibilityTrait)newValue != AccessibilityTrait.None)
            {
                element.Effects.Add(new AccessibilityTraitEffect());
            }
        }

        private class AccessibilityTraitEffect : RoutingEffect
        {
            public AccessibilityTraitEffect() : base("SELRANEX.AccessibilityTraitEffect") { }
        }
    }
}
