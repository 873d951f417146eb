using System.Linq;

namespace BraroNix.Network.Shared
{
    /// <summary>
    /// Class that helps with constructing URLs.
    /// </summary>
    public static class UrlBuilder
    {
        public static string Combine(params string[] args)
        {
            // Remove forward slashes on both sides of the elements
            // and removes empty elements, so all that is left is the actual data.
            var dataArray = args.Select(item => item?.Trim('/')).Where(item => !string.IsNullOrWhiteSpace(item));

            // Convert the remaining data into one string with a forward slash between all the items.
            return string.Join("/", dataArray);
        }
    }
}
