/*
 * Holds one pinned domain, its accepted public-key hashes, an optional expiry and whether
 * subdomains inherit it.
 */
using System;
using System.Collections.Generic;

namespace BraroNix.Network
{
    public class PinEntry
    {
        public string Domain { get; set; }
        public bool IncludeSubdomains { get; set; }
        public IList<string> Thumbprints { get; set; }
        public DateTime? Expiration { get; set; }
    }
}
