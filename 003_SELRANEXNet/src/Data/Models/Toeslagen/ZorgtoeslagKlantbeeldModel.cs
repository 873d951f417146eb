/*
 * Adds no members; it reuses every field of BaseKlantbeeldModel unchanged.
 */
namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class ZorgtoeslagKlantbeeldModel : BaseKlantbeeldModel
    {
        
    }
}
