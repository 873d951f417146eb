/*
 * Checks a named device key pair. There is no public key before the pair is generated, the
 * exported key verifies a signature, and after removal there is neither a key nor signing.
 */
using System;
using System.Security.Cryptography;
using BraroNix.Security;
using Xunit;

namespace SELRANEX.Tests.BraroNix
{
    [Collection(DeviceCollection.Name)]
    public class SigningTests
    {
        [Fact]
        public void The_device_key_signs_what_its_exported_point_verifies_until_it_is_removed()
        {
            using var device = new TestDevice();
            Assert.Null(Signing.ExportPublicKey("secret"));

            Assert.True(Signing.GenerateKeyPair("secret"));
            var point = Signing.ExportPublicKey("secret");
            var signature = Signing.Sign("secret", "access code");

            Assert.Equal(65, point.Length);
            Assert.Equal(0x04, point[0]);
            // The export is an uncompressed P-256 point: the byte 0x04, then 32 bytes of X and 32
            // of Y. The signature is DER-encoded over the SHA-256 of the UTF-8 text.
            using var key = ECDsa.Create(new ECParameters { Curve = ECCurve.NamedCurves.nistP256, Q = new ECPoint { X = point[1..33], Y = point[33..] } });
            Assert.True(key.VerifyData(System.Text.Encoding.UTF8.GetBytes("access code"), signature, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence));

            Signing.RemoveKeyPair("secret");
            Assert.Null(Signing.ExportPublicKey("secret"));
            Assert.ThrowsAny<Exception>(() => Signing.Sign("secret", "access code"));
        }
    }
}
