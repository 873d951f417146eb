using System;
using Xamarin.Forms;

namespace SELRANEX.Net.Helpers
{
    /// <summary>
    /// Layout aid: with IsDebug on, every view on the page gets a background colour of its own,
    /// so the bounds of the views can be seen.
    /// </summary>
    public static class DebugRainbow
    {
        public static readonly BindableProperty IsDebugProperty =
            BindableProperty.CreateAttached("IsDebug", typeof(bool), typeof(DebugRainbow), false, propertyChanged: OnIsDebugChanged);

        public static bool GetIsDebug(BindableObject element)
        {
            return (bool)element.GetValue(IsDebugProperty);
        }

        public static void SetIsDebug(BindableObject element, bool value)
        {
            element.SetValue(IsDebugProperty, value);
        }

        private static void OnIsDebugChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue && bindable is Page page)
            {
                page.Appearing += (sender, args) => Colour(page, new Random(0));
            }
        }

        private static void Colour(Element element, Random random)
        {
            if (element is VisualElement visualElement && !(element is Page))
            {
                visualElement.BackgroundColor = Color.FromHsla(random.NextDouble(), 0.8, 0.7);
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Colour(child, random);
            }
        }
    }
}
