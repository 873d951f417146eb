/*
 * Holds the visitor id that ConvertEvent sends as cid.
 */
namespace BraroNix.Analytics
{
    internal class PiwikVisitor
    {
        public string Id { get; set; }
    }
}
