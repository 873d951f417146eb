/*
 * A name and a text value, nested in a Parameter's subtypering list.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.PVA
{
    public class Subtypering
    {
        public string naam { get; set; }
        public string waarde { get; set; }
    }
}
