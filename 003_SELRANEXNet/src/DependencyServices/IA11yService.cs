using System;
using Xamarin.Forms;

namespace SELRANEX.Net.DependencyServices
{
    /// <summary>
    /// The interface used to access the native voiceover implementation.
    /// </summary>
    public interface IA11yService
    {
        /// <summary>
        /// Gives the voiceover tool an trigger to read the supplied text.
        /// </summary>
        /// <param name="text">String value that gets spoken from voiceover.</param>
        void Speak(string text);

        /// <summary>
        /// Checks if the device currently is in voiceover mode.
        /// </summary>
        /// <returns>True if the device is in voiceover mode, false otherwise.</returns>
        bool IsInVoiceOverMode();

        /// <summary>
        /// Call this if a new page is loaded.
        /// </summary>
        void NotifyForNewPage();

        /// <summary>
        /// Changes the a11y focus (voiceover element) to the supplied view.
        /// Voiceover reads the text of this view in the future.
        /// </summary>
        /// <param name="xfView">The view that gets focus.</param>
        void ChangeA11YFocus(Xamarin.Forms.View xfView);

        /// <summary>
        /// Set the focus to an element. Voiceover reads the text of this view in the future.
        /// </summary>
        /// <param name="obj">The object that gets focus.</param>
        void SetFocus(object obj);

        /// <summary>
        /// Determines whether the specified view is focussed.
        /// </summary>
        /// <param name="xfView">The view.</param>
        /// <returns>
        ///   <c>true</c> if the specified view is focussed; otherwise, <c>false</c>.
        /// </returns>
        bool IsFocussed(Xamarin.Forms.View xfView);
    }
}
