/*
 * XAML markup extension that looks up Text as a key in the app's resource file. The lookup uses
 * the culture the ILocale service reported when the extension was created, and falls back to the
 * key itself when no entry exists.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using SELRANEX.Net.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.i18n
{
    /// <summary>
    /// Lets the key be given without naming the Text property.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public const string ResourceId = "SELRANEX.Net.Resources.Resources";
        private readonly CultureInfo _ci;

        public TranslateExtension() : this(ServiceContainer.Resolve<ILocale>())
        {}

        public TranslateExtension(ILocale locale)
        {
            _ci = locale.GetCurrentCultureInfo();
        }

        public string Text { get; set; }
        
        /// <summary>
        /// One ResourceManager is shared by every instance and is built on first use. Its base name
        /// matches ResourceId.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new(() => new ResourceManager("SELRANEX.Net.Resources.Resources", typeof(TranslateExtension).GetTypeInfo().Assembly));

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key gives an empty string and skips the lookup.
            if (Text == null) return string.Empty;

            var translation = ResMgr.Value.GetString(Text, _ci);

            if (translation == null)
                translation = Text;
            return translation;
        }
    }
}
