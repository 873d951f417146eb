/*
 * Collects one pinning entry per domain string, hands out copies of them, and holds a
 * DisableSSLPinning flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroNix.Network
{
    public class PinConfiguration
    {
        private IList<PinEntry> _pinEntries;

        /// <summary>
        /// Reading Pins returns deep copies (new entries and new thumbprint lists), so editing them
        /// leaves the stored configuration unchanged; with no entries it returns an empty list. The
        /// internal setter replaces the list without the duplicate check.
        /// </summary>
        public IList<PinEntry> Pins { get => GetPins(); internal set => _pinEntries = value; }
        public bool DisableSSLPinning { get; set; }

        public void AddPinningDomain(string domain, string thumbprint, DateTime? expiration = null, bool includeSubdomains = true)
        {
            AddPinningDomain(domain, new[] { thumbprint }, expiration, includeSubdomains);
        }

        public void AddPinningDomain(string domain, string[] thumbprints, DateTime? expiration = null, bool includeSubdomains = true)
        {
            _pinEntries = _pinEntries ?? new List<PinEntry>();
            // Duplicates are found by exact, case-sensitive string equality on Domain; a repeat
            // throws ArgumentException and nothing is added.
            if (_pinEntries.Any(x => x.Domain == domain))
            {
                throw new ArgumentException("Domain has already been configured for pinning");
            }
            _pinEntries.Add(new PinEntry { Domain = domain, IncludeSubdomains = includeSubdomains, Thumbprints = thumbprints, Expiration = expiration });
        }

        private IList<PinEntry> GetPins()
        {
            var pins = new List<PinEntry>();
            if (_pinEntries?.Any() == true)
            {
                foreach (var pinEntry in _pinEntries)
                {
                    pins.Add(new PinEntry
                    {
                        Domain = pinEntry.Domain,
                        Thumbprints = new List<string>(pinEntry.Thumbprints?.ToArray() ?? new string[0]),
                        Expiration = pinEntry.Expiration,
                        IncludeSubdomains = pinEntry.IncludeSubdomains
                    });
                }
            }
            return pins;
        }
    }
}
