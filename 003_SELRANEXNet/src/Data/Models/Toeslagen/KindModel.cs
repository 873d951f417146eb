/*
 * A PersoonModel with an added birth date (DateTime, never null).
 */
using System;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class KindModel : PersoonModel
    {
        public DateTime Geboortedatum { get; set; }
    }
}
