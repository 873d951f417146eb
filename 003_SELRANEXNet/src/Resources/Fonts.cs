/*
 * Supplies font names for the UI. On Android a font is named by its file name (the family name
 * plus FontEnd), then "#", then the family name. Other platforms get the bare family name. The
 * UICTFont constants name text styles rather than font files.
 */
namespace SELRANEX.Net.Resources
{
    using System.Runtime.CompilerServices;

    public static class Fonts
    {
        public const string FontRegularName = "RijksoverheidSansTextTT-Regular";
        public const string FontBoldName = "RijksoverheidSansTextTT-Bold";
        public const string FontItalicName = "RijksoverheidSansTextTT-Italic";
        public const string FontEnd = "_2_0.ttf";

        public const string FontBody = "UICTFontTextStyleBody";
        public const string FontSubhead = "UICTFontTextStyleSubhead";
        public const string FontCaption = "UICTFontTextStyleCaption1";
        public const string FontSubtitle = "UICTFontTextStyleTitle3";
        public const string FontTitle = "UICTFontTextStyleTitle2";

        /// <summary>
        /// Asks the DeviceInfo plugin for the platform. The three font fields below call this once
        /// each when the type initializes, so the plugin must answer by the first use of Fonts.
        /// </summary>
        public static bool IsAndroid() => Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android;

        /// <summary>
        /// Example: on Android FontRegular becomes FontRegularName + "_2_0.ttf#" + FontRegularName.
        /// These fields are not readonly, so their values can be replaced at runtime.
        /// </summary>
        public static string FontRegular = IsAndroid() ? FontRegularName + FontEnd + "#" + FontRegularName : FontRegularName;
        public static string FontBold = IsAndroid() ? FontBoldName + FontEnd + "#" + FontBoldName : FontBoldName;
        public static string FontItalic = IsAndroid() ? FontItalicName + FontEnd + "#" + FontItalicName : FontItalicName;
    }
}
