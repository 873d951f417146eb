/*
 * Chooses an Android image handler by the runtime type of an ImageSource, so URI, file and stream
 * sources each get their own handler.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SELRANEX.Droid.Helpers
{
    public static class ImageSourceHandler
    {
        public static IImageSourceHandler GetHandler(this ImageSource source)
        {
            IImageSourceHandler returnValue = null;
            if (source is UriImageSource)
            {
                returnValue = new ImageLoaderSourceHandler();
            }
            else if (source is FileImageSource)
            {
                returnValue = new FileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                returnValue = new StreamImagesourceHandler();
            }
            // Any other source type, or a null source, yields null.
            return returnValue;
        }

    }
}
