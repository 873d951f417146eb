/*
 * Describes one period of a childcare arrangement, bounded by IngangsDatum and EindDatum. It keeps
 * hours and hourly rate next to their Afgetopt counterparts, with Aftoppingstekst as the
 * accompanying text.
 */
using System;
using SELRANEX.Net.Data.Enums;

namespace SELRANEX.Net.Data.Models
{
    public class KlantbeeldInstellingDeeljaarModel
    {
        public string Id { get; set; }
        public DateTime IngangsDatum { get; set; }
        public DateTime EindDatum { get; set; }
        public int AantalUren { get; set; }
        public int AantalUrenAfgetopt { get; set; }
        public double Uurtarief { get; set; }
        public double UurtariefAfgetopt { get; set; }
        public string Aftoppingstekst { get; set; }
        public KlantbeeldKinderopvangType OpvangType { get; set; }

        public KlantbeeldInstellingDeeljaarModel()
        {
        }
    }
}
