/*
 * JSON shapes for a Beschikking: a jaarbedrag, its Aanvrager, and Deeljaren periods, each with a
 * maandbedrag, a Toeslagpartner and per-child Lasten.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class Deeljaren
    {
        /// <summary>
        /// The dates stay raw strings here, and parsing them is left to callers.
        /// </summary>
        public string datumIngang { get; set; }
        public string datumEinde { get; set; }
        public int maandbedrag { get; set; }
        public Toeslagpartner toeslagpartner { get; set; }
        public List<Lasten> lasten { get; set; }
    }

    public class Beschikking
    {
        public List<Deeljaren> deeljaren { get; set; }
        public int jaarbedrag { get; set; }
        public Aanvrager aanvrager { get; set; }
    }
}
