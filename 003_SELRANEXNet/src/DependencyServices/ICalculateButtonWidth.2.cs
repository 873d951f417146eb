/*
 * Platform measurement of a button's width for given text and font size, plus the device's x-dpi.
 */
namespace SELRANEX.Net.DependencyServices
{
    public  interface ICalculateButtonWidth
    {
        double CalculateWidth(string text, double fontSize, bool hasImage = false);
        double GetXdpiForDevice();
    }
}
