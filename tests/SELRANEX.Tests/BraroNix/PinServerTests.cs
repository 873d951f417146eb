/*
 * Runs the PIN server client through registration, a restart, verification, secret decryption and
 * deregistration against an in-process double of the server. Every request goes through FakeServer
 * into PinServerDouble.AnswerAsync, which records the call, opens the request envelope with its
 * RSA private key and answers per endpoint. The double keeps the registration and the last
 * accepted session counter across calls, so the test steps build on each other and must run in
 * order. It recomputes the expected PIN hash from the counter and the registered hash, so a wrong
 * PIN or a reused counter gets an empty reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.Network;
using BraroNix.PinServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELRANEX.Tests.BraroNix
{
    [Collection(DeviceCollection.Name)]
    public class PinServerTests
    {
        /// <summary>
        /// A pin server as the protocol describes it: it opens the envelope with its private key, keeps the
        /// random parts of a registration and hands them back for the right PIN hash and a fresh counter.
        /// </summary>
        class PinServerDouble
        {
            /// <summary>
            /// Its public half is handed to the client as XML, so only the double can unwrap the
            /// random bytes in each envelope.
            /// </summary>
            readonly RSA _rsa = RSA.Create(3072);
            /// <summary>
            /// Handed out by Enroll; later replies return the random parts the registration
            /// carried, not these fields.
            /// </summary>
            readonly byte[] _randomKey = RandomNumberGenerator.GetBytes(48);
            readonly byte[] _randomValue = RandomNumberGenerator.GetBytes(64);
            RegistrationRequest _registration;
            /// <summary>
            /// Highest counter accepted so far; a check at or below it fails, so each counter can
            /// pass only once.
            /// </summary>
            int _lastCounter;

            public string PublicKeyXml => _rsa.ToXmlString(false);
            public List<string> Calls { get; } = new List<string>();
            public List<int> Counters { get; } = new List<int>();
            public bool FailNextCheck { get; set; }
            public byte[] DeletedUserId { get; private set; }

            public async Task<HttpResponseMessage> AnswerAsync(HttpRequestMessage request)
            {
                // The part of the path after /api/, such as Verify/CheckPincode, selects the case
                // below.
                var call = request.RequestUri.AbsolutePath.Split("/api/")[1];
                // Only the scheme of AppAuthorization is kept, so the final assertion can check
                // AppId and Basic on every call without knowing the credential.
                Calls.Add($"{call} AppId={request.Headers.GetValues("AppId").Single()} {request.Headers.GetValues("AppAuthorization").Single().Split(' ')[0]}");
                var container = JObject.Parse(await request.Content.ReadAsStringAsync());
                switch (call)
                {
                    case "Registration/Enroll":
                        // Enroll sends an envelope with a null d, so it is answered without being
                        // opened.
                        Assert.Equal(JTokenType.Null, container["d"].Type);
                        return Json(new { Base64RandomKey = Convert.ToBase64String(_randomKey), Base64RandomValue = Convert.ToBase64String(_randomValue) });
                    case "Registration/AddRegistration":
                        // Keeps the client's registration: the PIN hash, the user id and the
                        // random parts that are checked and returned later.
                        _registration = (RegistrationRequest)Deserialize(Open(container, out _));
                        return Json("");
                    case "Verify/CheckPincode":
                        var check = (ValidatePinRequest)Deserialize(Open(container, out var key));
                        // Recorded before the forced failure, so a failed call still shows in
                        // Counters.
                        Counters.Add(check.SessionCounter);
                        if (FailNextCheck)
                        {
                            FailNextCheck = false;
                            // Fails without moving _lastCounter, so the client may send the same
                            // counter again.
                            return new HttpResponseMessage(HttpStatusCode.InternalServerError);
                        }
                        // Expected hash = SHA-256(counter bytes ‖ registered PIN hash), with
                        // BitConverter giving the counter's four bytes in machine byte order.
                        var expectedHash = SHA256.HashData(BitConverter.GetBytes(check.SessionCounter).Concat(_registration.PinHash).ToArray());
                        if (check.SessionCounter <= _lastCounter || !check.OneTimeCredentialKey.SequenceEqual(_registration.UserId) || !check.HashedPin.SequenceEqual(expectedHash))
                        {
                            // An empty 200 body is what the client turns into PincodeFailed.
                            return Json("");
                        }
                        _lastCounter = check.SessionCounter;
                        var login = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
                        {
                            RandomValueData = Convert.ToBase64String(_registration.RandomValueBytes),
                            RandomKeyData = Convert.ToBase64String(_registration.RandomKeyBytes),
                        }));
                        // Each byte is XORed with the client's mask at the same index, so the mask
                        // must be at least as long as this JSON.
                        var masked = login.Select((b, i) => (byte)(b ^ check.RandomBytesMask[i])).ToArray();
                        using (var aes = Aes.Create())
                        {
                            aes.Key = key;
                            // A fresh IV from Aes.Create goes ahead of the ciphertext, the same IV
                            // ‖ ciphertext layout Open reads; the key is the one derived from this
                            // request's envelope.
                            return Json(new { Id = Guid.NewGuid(), Data = aes.IV.Concat(aes.EncryptCbc(masked, aes.IV, PaddingMode.PKCS7)).ToArray() });
                        }
                    case "Registration/DeleteRegistration":
                        // The opened deletion payload is kept as raw bytes, compared with the
                        // stored user id at the end of the test.
                        DeletedUserId = Open(container, out _);
                        return Json(new { Id = Guid.NewGuid() });
                    default:
                        return new HttpResponseMessage(HttpStatusCode.NotFound);
                }
            }

            /// <summary>
            /// r = RSA-OAEP(SHA-1) of the random bytes R, key = SHA-256(R), d = IV ‖ AES-CBC(key) of the payload.
            /// </summary>
            byte[] Open(JObject container, out byte[] key)
            {
                key = SHA256.HashData(_rsa.Decrypt(Convert.FromBase64String((string)container["r"]), RSAEncryptionPadding.OaepSHA1));
                var data = Convert.FromBase64String((string)container["d"]);
                using var aes = Aes.Create();
                aes.Key = key;
                // The first 16 bytes are the IV; ISO 10126 unpadding reads only the final length
                // byte, so it strips the padding whatever its filler bytes are.
                return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16), PaddingMode.ISO10126);
            }

#pragma warning disable SYSLIB0011
            /// <summary>
            /// The opened payloads are BinaryFormatter streams of the client's request types, so
            /// each case casts to the type it expects.
            /// </summary>
            static object Deserialize(byte[] payload) => new BinaryFormatter().Deserialize(new MemoryStream(payload));
#pragma warning restore SYSLIB0011

            /// <summary>
            /// A string body is sent as is, so "" gives an empty body; anything else is serialized
            /// to JSON.
            /// </summary>
            static HttpResponseMessage Json(object body) =>
                new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body)) };
        }

        [Fact]
        public async Task Registration_verification_and_deregistration_round_trip_through_the_envelope()
        {
            using var device = new TestDevice();
            var server = new PinServerDouble();
            // The client goes through Network's default HttpClient, so the double is installed
            // there.
            Network.DefaultHttpClient = new HttpClient(new FakeServer(server.AnswerAsync));
            var pinHash = SHA256.HashData(Encoding.UTF8.GetBytes("12345"));
            var wrongPinHash = SHA256.HashData(Encoding.UTF8.GetBytes("54321"));

            var pinServer = new PinServerInstance(TargetEnvironment.Tst, "selranex", server.PublicKeyXml);
            await pinServer.InitializeAsync();
            Assert.False(pinServer.IsRegistered);
            var registration = await pinServer.RegisterPincodeAsync(pinHash, "the secret");
            Assert.Equal(PincodeResultStatus.PincodeSuccess, registration.PincodeResultStatus);
            Assert.Equal(32, registration.DatabaseEncryptionKey.Length);

            // After a restart the stored registration is found again.
            device.Start();
            // Installed again so the instance created after the restart still talks to the double.
            Network.DefaultHttpClient = new HttpClient(new FakeServer(server.AnswerAsync));
            pinServer = new PinServerInstance(TargetEnvironment.Tst, "selranex", server.PublicKeyXml);
            await pinServer.InitializeAsync();
            Assert.True(pinServer.IsRegistered);

            var verified = await pinServer.VerifyPincodeAsync(pinHash);
            Assert.Equal(PincodeResultStatus.PincodeSuccess, verified.PincodeResultStatus);
            // The double returns the random parts stored at registration, and the client must
            // rebuild the same database key from them.
            Assert.Equal(registration.DatabaseEncryptionKey, verified.DatabaseEncryptionKey);
            var secret = await pinServer.DecryptSecretAsync(verified.LoginResponse, registration.DatabaseSecureData);
            Assert.Equal("the secret", secret.Secret);

            // A wrong PIN spends its counter; a server error gives the counter back.
            Assert.Equal(PincodeResultStatus.PincodeFailed, (await pinServer.VerifyPincodeAsync(wrongPinHash)).PincodeResultStatus);
            server.FailNextCheck = true;
            Assert.Equal(PincodeResultStatus.ServerError, (await pinServer.VerifyPincodeAsync(pinHash)).PincodeResultStatus);
            Assert.Equal(PincodeResultStatus.PincodeSuccess, (await pinServer.VerifyPincodeAsync(pinHash)).PincodeResultStatus);
            // Trace: the right PIN uses 1, the wrong PIN 2, the forced error 3 without accepting
            // it, and the retry sends 3 again, which passes because 3 is above 2.
            Assert.Equal(new[] { 1, 2, 3, 3 }, server.Counters);

            // Reads the user id the client stored under this secure storage key, to compare with
            // what the double receives on delete.
            var userId = (await global::BraroNix.Security.SecureValueStorage<RegistrationData>.Initialize("secureStorageDictionaryKey").GetValueAsync()).UserId;
            Assert.Equal(PincodeResultStatus.PincodeSuccess, (await pinServer.DeregisterAsync()).PincodeResultStatus);
            Assert.Equal(userId, server.DeletedUserId);
            Assert.False(pinServer.IsRegistered);
            // Every recorded call carried AppId selranex and a Basic AppAuthorization.
            Assert.All(server.Calls, call => Assert.EndsWith("AppId=selranex Basic", call));
        }
    }
}
