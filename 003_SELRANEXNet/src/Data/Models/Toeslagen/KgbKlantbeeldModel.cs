/*
 * Extends the base klantbeeld with a list of children, initialised empty.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class KgbKlantbeeldModel : BaseKlantbeeldModel
    {
        public List<KindModel> KinderenOpPeildatum { get; set; } = new List<KindModel>();
    }
}
