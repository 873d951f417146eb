/*
 * Decides whether a server's certificate chain satisfies the configured pins. The host is mapped
 * to a pin entry, either exact or the longest parent domain that includes subdomains. A leaf
 * certificate is located by subject or alternative names, and every certificate's public key is
 * hashed. The chain passes when a leaf is found and at least one hash appears in the entry. Hosts
 * without an entry pass and expired entries fail, and PinsAreExpired reuses the same lookup so
 * NetworkHelper can report expired pins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using BraroNix.Logging;

namespace BraroNix.Network
{
    public static class PinHelper
    {
        /// <summary>
        /// Order of work: find the pin entry for the host, find the leaf certificate for the host,
        /// hash all certificates, then let ValidatePin decide; a null pin list accepts the chain.
        /// </summary>
        internal static bool ValidateCertificate(IList<PinEntry> pins, string domain, List<X509Certificate> certificates)
        {
            if (string.IsNullOrWhiteSpace(domain))
            {
                Logging.Logging.InternalLog(LogLevel.Warning, $"Could not validate SSL for {domain} because the domain could not be extracted");
                return true;
            }

            if (certificates == null || certificates.Count == 0)
            {
                Logging.Logging.InternalLog(LogLevel.Warning, $"Could not validate SSL for {domain} because no thumbprint was given");
                return true;
            }

            if (pins != null)
            {
                var pinEntryToCheck = GetPinEntryToCheck(pins, domain);

                var leafCertificate = GetLeafCertificate(domain, certificates);

                var thumbprints = GetThumbprintsFromCertificates(certificates);

                return ValidatePin(domain, pinEntryToCheck, thumbprints, leafCertificate);
            }
            return true;
        }

        /// <summary>
        /// True only when an entry applies to the URL's host and its expiration lies in the past;
        /// null pins, an empty URL, no entry or a URL that Uri cannot parse give false.
        /// </summary>
        internal static bool PinsAreExpired(IList<PinEntry> pins, string url)
        {
            if (pins != null && !string.IsNullOrWhiteSpace(url))
            {
                try
                {
                    var domain = new System.Uri(url).Host;
                    var pinEntryToCheck = GetPinEntryToCheck(pins, domain);

                    return pinEntryToCheck != null && CheckIfPinsAreExpired(domain, pinEntryToCheck);
                }
                catch (System.Exception ex)
                {
                    Logging.Logging.InternalLog(LogLevel.Warning, $"Cannot check if pins are expired for url '{url}' because of exception '{ex.Message}'.");
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Public entry point that validates against BraroNix.ActivePins.
        /// </summary>
        public static bool ValidateCertificate(string domain, List<X509Certificate> certificates)
        {
            return ValidateCertificate(BraroNix.ActivePins, domain, certificates);
        }

        /// <summary>
        /// Prefers a certificate whose subject DNS name equals the host ignoring case, or matches
        /// it as a wildcard; otherwise takes the first one listing the host exactly among its
        /// subject alternative names. Null if nothing matches.
        /// </summary>
        private static X509Certificate GetLeafCertificate(string domain, IEnumerable<X509Certificate> certificates)
        {
            var leafCertificate = certificates.FirstOrDefault(x => NetworkHelper.GetSubjectName(x).Equals(domain, System.StringComparison.InvariantCultureIgnoreCase) || WildcardMatch(NetworkHelper.GetSubjectName(x), domain));

            if (leafCertificate == null)
            {
                leafCertificate = certificates.FirstOrDefault(x => NetworkHelper.GetSubjectAlternativeNames(x).Any(y => y.Equals(domain, System.StringComparison.InvariantCultureIgnoreCase)));
            }
            return leafCertificate;
        }

        private static bool WildcardMatch(string domainWithWildcard, string domain)
        {
            // Dots are escaped and '*' becomes '.+', so '*.example.com' becomes
            // ^.+\.example\.com$, which matches 'a.example.com' and also 'a.b.example.com'.
            string wildcardDomainPattern = "^" + domainWithWildcard.Replace(".", "\\.").Replace("*", ".+") + "$";
            return Regex.IsMatch(domain, wildcardDomainPattern);
        }

        /// <summary>
        /// Checks run in order: no entry passes, an expired entry fails, an entry without
        /// thumbprints passes, a missing leaf fails, and otherwise at least one certificate hash
        /// must be among the pinned ones.
        /// </summary>
        internal static bool ValidatePin(string domain, PinEntry pinEntry, IList<string> thumbprints, X509Certificate leafCertificate)
        {
            if (pinEntry == null)
            {
                Logging.Logging.InternalLog(LogLevel.Info, $"No SSL pinning thumbprints found for '{domain}', requests will not be pinned'");
                return true;
            }

            if (CheckIfPinsAreExpired(domain, pinEntry))
            {
                Logging.Logging.InternalLog(LogLevel.Warning, $"SSL pinning for '{domain}' has expired, so it is considered invalid");
                return false;
            }

            if (pinEntry.Thumbprints == null || !pinEntry.Thumbprints.Any())
            {
                Logging.Logging.InternalLog(LogLevel.Warning, $"SSL pinning entry for '{domain}' was found, but did not contain any thumbprints");
                return true;
            }

            if (leafCertificate == null)
            {
                Logging.Logging.InternalLog(LogLevel.Warning, $"SSL pinning leaf certificate is NOT valid for '{domain}'");
                return false;
            }

            var matchingThumbprints = thumbprints.Where(x => pinEntry.Thumbprints.Contains(x)).ToList();

            if (!matchingThumbprints.Any())
            {
                Logging.Logging.InternalLog(LogLevel.Warning, $"SSL pinning thumbprint is NOT valid for '{domain}'");
                return false;
            }

            // The first hash belongs to the first certificate in the list passed in; a match only
            // on a later certificate still passes, with a warning.
            if (!matchingThumbprints.Contains(thumbprints.FirstOrDefault()))
            {
                // Pinning on a higher level than the deployed domain (i.e. use a pinning for 'something.com' for 'subdomain.something.com')
                Logging.Logging.InternalLog(LogLevel.Warning, $"SSL pinning thumbprint is valid for '{domain}', but is pinning on a higher level (fallback) certificate'");
                return true;
            }

            Logging.Logging.InternalLog(LogLevel.Info, $"SSL pinning thumbprint is valid for '{domain}'");
            return true;
        }

        /// <summary>
        /// Hashes the raw bytes from GetPublicKey with SHA-256 and Base64-encodes each, one per
        /// certificate in input order; these are the strings compared with PinEntry.Thumbprints.
        /// </summary>
        internal static IList<string> GetThumbprintsFromCertificates(IList<X509Certificate> certificates)
        {
            var thumbprints = new List<string>();
            using (var sha256 = new SHA256Managed())
            {
                foreach (var certificate in certificates)
                {
                    var hash = System.Convert.ToBase64String(sha256.ComputeHash(certificate.GetPublicKey()));
                    thumbprints.Add(hash);
                }
            }
            return thumbprints;
        }


        /// <summary>
        /// A null Expiration never expires. DateTime comparison ignores Kind, so an expiration
        /// given in local time is compared as if it were UTC.
        /// </summary>
        private static bool CheckIfPinsAreExpired(string domain, PinEntry pinEntry)
        {
            if (pinEntry.Expiration != null && pinEntry.Expiration < System.DateTime.UtcNow)
            {
                // Validation has failed because thumbprints have expired
                return true;
            }
            return false;
        }

        /// <summary>
        /// An exact entry wins even when its IncludeSubdomains is false. Otherwise only the longest
        /// matching parent is considered: for 'a.b.example.com' with 'example.com' and
        /// 'b.example.com' configured, 'b.example.com' is picked.
        /// </summary>
        private static PinEntry GetPinEntryToCheck(IList<PinEntry> pins, string domain)
        {
            // Check if there is a direct pin configuration for the domain
            // If a a direct pin is not available, check if there is a config for a higher level domain
            // I.e. for 'this.app.something.com' first check if there is a config for that domain and if not check for 'app.something.com' and then 'something.com'
            var pinEntryToCheck = pins.FirstOrDefault(x => x.Domain.Equals(domain, System.StringComparison.OrdinalIgnoreCase));

            var higherLevelPin = pins.Where(x => domain.EndsWith("." + x.Domain, System.StringComparison.OrdinalIgnoreCase)).OrderByDescending(x => x.Domain.Length).FirstOrDefault();

            if (pinEntryToCheck == null)
            {
                // If that longest parent excludes subdomains, no shorter parent is tried and null
                // is returned, so the host counts as unpinned.
                if (higherLevelPin?.IncludeSubdomains != true)
                {
                    return null;
                }
                pinEntryToCheck = higherLevelPin;
            }
            return pinEntryToCheck;
        }
    }
}
