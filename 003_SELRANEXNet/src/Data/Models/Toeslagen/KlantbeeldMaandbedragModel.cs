/*
 * One monthly amount as an int, valid between its start and end dates.
 */
using System;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class KlantbeeldMaandbedragModel
    {
        public int Bedrag { get; set; }
        public DateTime StartDatum { get; set; }
        public DateTime EindDatum { get; set; }
    }
}
