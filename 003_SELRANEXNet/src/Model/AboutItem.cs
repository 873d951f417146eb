/*
 * Plain data holder for one entry with category, title, text, image and link URLs, two tooltips
 * and a package, all settable strings with no logic.
 */
namespace SELRANEX.Net.Model
{
    public class AboutItem
    {
        /// <summary>
        /// Sets nothing, so every property starts as null until a caller assigns it.
        /// </summary>
        public AboutItem()
        {
        }

        public string Category { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string NavigationUrl { get; set; }
        public string ToolTip1 { get; set; }
        public string ToolTip2 { get; set; }
        public string Package { get; set; }

    }
}
