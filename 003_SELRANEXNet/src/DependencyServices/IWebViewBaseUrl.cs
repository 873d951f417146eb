/*
 * Returns a base URL string for web view content.
 */
namespace SELRANEX.Net.DependencyServices
{
    public interface IWebViewBaseUrl
    {
        string Get();
    }
}
