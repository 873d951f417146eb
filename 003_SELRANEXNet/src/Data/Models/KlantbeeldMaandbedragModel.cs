/*
 * Holds one monthly amount together with the start and end dates of its validity.
 */
using System;

namespace SELRANEX.Net.Data.Models
{
    public class KlantbeeldMaandbedragModel
    {
        public int Bedrag { get; set; }
        public DateTime StartDatum { get; set; }
        public DateTime EindDatum { get; set; }

        public KlantbeeldMaandbedragModel()
        {
        }
    }
}
