/*
 * Runs the pin client against the stub server through one whole cycle: register a PIN, verify it,
 * sign a token, and deregister. The PIN is sent as the SHA-256 hash of its UTF-8 text, and the
 * same hash is used in every call.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.PinServer;
using SELRANEX.Stubs.Servers;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.Servers
{
    [Collection(DeviceCollection.Name)]
    public class PinServerTests
    {
        [Fact]
        public async Task The_pin_client_registers_verifies_signs_and_deregisters_at_the_replacement_pin_server()
        {
            await using var server = await Server.StartAsync();
            using var device = new TestDevice();
            PinServerInstance pinServer;
            string publicKey;
            // SELRANEX_SERVER is set only while the public key is read and the instance is built,
            // so both point at the stub; clearing it in finally lets later phones start servers of
            // their own.
            Environment.SetEnvironmentVariable("SELRANEX_SERVER", server.Url);
            try
            {
                publicKey = global::BraroNix.Configuration.Configuration.PinServerPublicKey;
                pinServer = new PinServerInstance(TargetEnvironment.Prd, "selranex", publicKey);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SELRANEX_SERVER", null);
            }

            // Initialisation must finish before the first PIN call.
            await pinServer.InitializeAsync();
            var pinHash = SHA256.HashData(Encoding.UTF8.GetBytes("24680"));
            var registration = await pinServer.RegisterPincodeAsync(pinHash, "");
            Assert.Equal(PincodeResultStatus.PincodeSuccess, registration.PincodeResultStatus);

            var verified = await pinServer.VerifyPincodeAsync(pinHash);
            Assert.Equal(PincodeResultStatus.PincodeSuccess, verified.PincodeResultStatus);
            // Verifying the correct PIN returns the same database key that registration handed
            // out.
            Assert.Equal(registration.DatabaseEncryptionKey, verified.DatabaseEncryptionKey);

            // A wrong PIN fails and still uses up its session counter.
            Assert.Equal(PincodeResultStatus.PincodeFailed, (await pinServer.VerifyPincodeAsync(SHA256.HashData(Encoding.UTF8.GetBytes("13579")))).PincodeResultStatus);
            // One successful and one failed verification have run, and the single stored PIN's
            // counter now reads 2.
            Assert.Equal(2, Assert.Single(server.State.Pins).Value.SessionCounter);

            var token = Encoding.UTF8.GetBytes("token");
            var signed = await pinServer.SignTokenAsync(pinHash, token);
            Assert.Equal(PincodeResultStatus.PincodeSuccess, signed.PincodeResultStatus);
            using (var rsa = RSA.Create())
            {
                // The signature is checked with the configured public key, using RSA PKCS#1 with
                // SHA-256 over the raw token bytes.
                rsa.FromXmlString(publicKey);
                Assert.True(rsa.VerifyData(token, signed.SignTokenResponse.Signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }

            Assert.Equal(PincodeResultStatus.PincodeSuccess, (await pinServer.DeregisterAsync()).PincodeResultStatus);
            // Deregistering removes the stored PIN from the server's state.
            Assert.Empty(server.State.Pins);
        }
    }
}
