/*
 * Model tree for received childcare data: a root with the last received month number and a list of
 * children, each child holding institutions keyed by IdKoi, each with a list of month data.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class AfgenomenOpvangGegevensModel
    {
        public AfgenomenOpvangGegevensModel() { }

        public int LaatstOntvangenMaandnummer { get; set; }

        public List<Kind> Kinderen { get; set; }
    }

    public class Kind
    {
        public string Bsn { get; set; }

        public List<KOInstelling> Instellingen { get; set; }
    }

    public class KOInstelling
    {
        public string IdKoi { get; set; }

        public List<MaandGegevens> Jaaroverzicht { get; set; }
    }
}
