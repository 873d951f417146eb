/*
 * Tests certificate pinning by host: a test root and a leaf for api.pinned.test are built once and
 * shared by all tests, and a pin is the Base64 SHA-256 of a certificate's public key.
 * PinHelper.ValidateCertificate is checked against configurations holding one domain entry each,
 * covering matching, subdomains, expiry and hosts that no entry covers. The last test goes through
 * the Android hostname verifier, which uses the pin configuration given to the test device and
 * takes the chain from a fake SSL session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using BraroNix.Network;
using BraroNix.Network.Shared.Android;
using Javax.Net.Ssl;
using Xunit;

namespace SELRANEX.Tests.BraroNix
{
    [Collection(DeviceCollection.Name)]
    public class PinningTests
    {
        static readonly X509Certificate2 Root = CreateRoot();
        static readonly X509Certificate2 Leaf = CreateLeaf("api.pinned.test");

        static X509Certificate2 CreateRoot()
        {
            var request = new CertificateRequest("CN=Test Root", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Marked as a CA by a critical basic constraints extension, so it can issue the leaf.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        }

        static X509Certificate2 CreateLeaf(string host)
        {
            var request = new CertificateRequest($"CN={host}", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddDnsName(host);
            request.CertificateExtensions.Add(san.Build());
            // The leaf ends a day before the root so its validity stays inside the issuer's, which
            // CertificateRequest.Create requires; the four bytes are its serial number.
            return request.Create(Root, Root.NotBefore, Root.NotAfter.AddDays(-1), new byte[] { 1, 2, 3, 4 });
        }

        /// <summary>
        /// Hashes only the public key bytes, not the whole certificate, so any certificate with the
        /// same key gives the same pin.
        /// </summary>
        static string Pin(X509Certificate certificate) => Convert.ToBase64String(SHA256.HashData(certificate.GetPublicKey()));

        static IList<PinEntry> Pins(string domain, string thumbprint, DateTime? expiration = null, bool includeSubdomains = true)
        {
            var configuration = new PinConfiguration();
            configuration.AddPinningDomain(domain, thumbprint, expiration, includeSubdomains);
            return configuration.Pins;
        }

        [Fact]
        public void A_pinned_host_passes_only_on_a_valid_pin_in_its_chain()
        {
            var chain = new List<X509Certificate> { Leaf, Root };

            // Cases: the leaf pin on its exact host passes; the root pin on the parent domain
            // covers the subdomain by default; another root's pin fails; an entry that expired
            // yesterday fails; other.pinned.test fails though the root pin matches, as the leaf is
            // issued for api.pinned.test.
            Assert.True(PinHelper.ValidateCertificate(Pins("api.pinned.test", Pin(Leaf)), "api.pinned.test", chain));
            Assert.True(PinHelper.ValidateCertificate(Pins("pinned.test", Pin(Root)), "api.pinned.test", chain));
            Assert.False(PinHelper.ValidateCertificate(Pins("pinned.test", Pin(CreateRoot())), "api.pinned.test", chain));
            Assert.False(PinHelper.ValidateCertificate(Pins("api.pinned.test", Pin(Leaf), DateTime.UtcNow.AddDays(-1)), "api.pinned.test", chain));
            Assert.False(PinHelper.ValidateCertificate(Pins("other.pinned.test", Pin(Root)), "other.pinned.test", chain));
        }

        [Fact]
        public void A_host_without_an_entry_that_covers_it_is_not_pinned()
        {
            var chain = new List<X509Certificate> { Leaf, Root };

            // A host with no covering entry passes even when the only pin is wrong; with
            // includeSubdomains false, pinned.test no longer covers api.pinned.test.
            Assert.True(PinHelper.ValidateCertificate(Pins("elsewhere.test", Pin(CreateRoot())), "api.pinned.test", chain));
            Assert.True(PinHelper.ValidateCertificate(Pins("pinned.test", Pin(CreateRoot()), includeSubdomains: false), "api.pinned.test", chain));
        }

        class Session : ISSLSession
        {
            /// <summary>
            /// Converts the shared leaf and root to the Javax certificate type from their DER
            /// bytes.
            /// </summary>
            public Javax.Security.Cert.X509Certificate[] GetPeerCertificateChain() =>
                new[] { Leaf, Root }.Select(c => Javax.Security.Cert.X509Certificate.GetInstance(c.RawData)).ToArray();
        }

        [Fact]
        public void The_handlers_host_verifier_applies_the_configured_pins_unless_pinning_is_disabled()
        {
            var pins = new PinConfiguration();
            pins.AddPinningDomain("pinned.test", Pin(CreateRoot()));
            // The verifier takes its pins from the test device; the test keeps this same object,
            // and the flag set on it below still reaches the verifier.
            using var device = new TestDevice(pins);
            var verifier = new CertificatePinningHostnameVerifier();

            // The only pin for the parent domain is another root's, so the pinned host fails while
            // a host outside the entry passes.
            Assert.False(verifier.Verify("api.pinned.test", new Session()));
            Assert.True(verifier.Verify("unpinned.test", new Session()));
            pins.DisableSSLPinning = true;
            Assert.True(verifier.Verify("api.pinned.test", new Session()));
        }
    }
}
