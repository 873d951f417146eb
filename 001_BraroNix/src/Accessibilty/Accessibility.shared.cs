using BraroNix.Logging;
using BraroNix.SystemInfo;

namespace BraroNix.Accessibilty
{
    public static partial class Accessibility
    {
        /// <summary>
        /// Allows a message to be spoken via text to speech service.  If Voice Over is not enabled on the device
        /// then this method will do nothing.
        /// </summary>
        /// <param name="text">Text to be voiced over.  Text is expected to be in the local language of the device</param>
        public static void TriggerVoiceOver(string text)
        {
            // An announcement needs an active screen reader. Without one, the text is dropped with
            // a warning and not queued.
            if (!SystemInfo.SystemInfo.IsVoiceOver)
            {
                Logging.Logging.InternalLog(LogLevel.Warning,  "VoiceOver is not enabled on the device.");
                return;
            }

            TriggerNativeVoiceOver(text);
        }
    }
}
