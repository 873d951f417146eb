/*
 * Resizes image bytes with aspect fill or aspect fit, and reads bundled resources as bytes.
 */
namespace SELRANEX.Net.DependencyServices
{
    public enum ImageScalingMode
    {
        ScaleAspectFill,
        ScaleAspectFit
    }
    public interface IImageUtility
    {
        byte[] ResizeImage(byte[] imageData, float newWidth, float newHeight, ImageScalingMode scalingMode);
        byte[] ReadBundleResourceBytes(string resourceName);
    }
}
