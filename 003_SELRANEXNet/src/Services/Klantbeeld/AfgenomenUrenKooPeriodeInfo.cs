/*
 * Holds a ChildBsn, KooId and Year that are fixed when the object is built, plus a Month that
 * callers can still change afterwards.
 */
using System.Runtime.CompilerServices;

namespace SELRANEX.Net.Services.Klantbeeld
{
    public class AfgenomenUrenKooPeriodeInfo
    {
        public AfgenomenUrenKooPeriodeInfo(string childBsn, string kooId, int year)
        {
            ChildBsn = childBsn;
            KooId = kooId;
            Year = year;
        }

        public string ChildBsn { get; }

        public string KooId { get; }

        public int Year { get; }

        public int Month { get; set; }
    }
}
