/*
 * Defines an attached string property, StyleSoort, that adds a StyleFontEffect to an element whose
 * value starts with "UICTFontTextStyle". Setting it from XAML or through SetStyleSoort runs
 * OnStyleSoortChanged.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Effects
{
    public static class StyleEffect
    {
        public static readonly BindableProperty StyleSoortProperty =
            BindableProperty.CreateAttached("StyleSoort", typeof(string), typeof(StyleEffect), string.Empty, propertyChanged: OnStyleSoortChanged);

        public static string GetStyleSoort(BindableObject element)
        {
            return (string)element.GetValue(StyleSoortProperty);
        }

        public static void SetStyleSoort(BindableObject element, string value)
        {
            element.SetValue(StyleSoortProperty, value);
        }

        private static void OnStyleSoortChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only an Element has an Effects collection, so other bindables are ignored.
            if (!(bindable is Element view))
                return;
            
            // The prefix check is ordinal and case-sensitive. Each qualifying change adds another
            // StyleFontEffect, and nothing here removes one.
            if (newValue != null && (newValue.ToString().StartsWith("UICTFontTextStyle", System.StringComparison.Ordinal)))
            {
                view.Effects.Add(new StyleFontEffect());
            }
        }
    }        
}
