// Stands in for the pin server ("MPS") that 001's PinServerInstance talks to: Enroll, AddRegistration, CheckPincode
// with the session counter, Sign and DeleteRegistration. A request body is {"d", "r"}: r = RSA-OAEP-SHA1 of 32 random
// bytes R under the key pair of data/pinserver-key.xml, d = IV ‖ AES-256-CBC (ISO10126) with key SHA-256(R) of a
// BinaryFormatter (MS-NRBF) record, read here with System.Formats.Nrbf. A wrong PIN is answered 200 with an empty body.
using System;
using System.IO;
using System.Linq;
using System.Formats.Nrbf;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace SELRANEX.Stubs.Servers
{
    public class PinRegistration
    {
        public byte[] PinHash;
        public byte[] RandomKeyBytes;
        public byte[] RandomValueBytes;
        /// <summary>The highest session counter seen; a check must bring a higher one.</summary>
        public int SessionCounter;
    }

    static class PinServer
    {
        // The random key must cover the client's 48 bytes of IV and key; the value bounds the secret it stores.
        internal static Reply Enroll(Call c) => Reply.Json(new
        {
            Base64RandomKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(64)),
            Base64RandomValue = Convert.ToBase64String(RandomNumberGenerator.GetBytes(256)),
        });

        internal static Reply AddRegistration(Call c)
        {
            var request = Record(Open(c).Payload);
            c.State.Pins[Convert.ToBase64String(Bytes(request, "UserId"))] = new PinRegistration
            {
                PinHash = Bytes(request, "PinHash"),
                RandomKeyBytes = Bytes(request, "RandomKeyBytes"),
                RandomValueBytes = Bytes(request, "RandomValueBytes"),
            };
            return Reply.Code(200);
        }

        internal static Reply CheckPincode(Call c) => Check(c, false);

        internal static Reply Sign(Call c) => Check(c, true);

        // ValidatePinRequest (SignTokenRequest adds Token): HashedPin must be SHA-256(LE int32 counter ‖ PinHash).
        static Reply Check(Call c, bool sign)
        {
            var (payload, key) = Open(c);
            var request = Record(payload);
            if (!c.State.Pins.TryGetValue(Convert.ToBase64String(Bytes(request, "OneTimeCredentialKey")), out var registration))
            {
                return Reply.Code(404);
            }

            var counter = request.GetInt32(Member(request, "SessionCounter"));
            if (counter <= registration.SessionCounter)
            {
                return Reply.Code(200);
            }

            registration.SessionCounter = counter;
            var expected = SHA256.HashData(BitConverter.GetBytes(counter).Concat(registration.PinHash).ToArray());
            if (!expected.SequenceEqual(Bytes(request, "HashedPin")))
            {
                return Reply.Code(200);
            }

            if (sign)
            {
                var signature = c.State.PinServerKey.SignData(Bytes(request, "Token"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return Reply.Json(new { Signature = Convert.ToBase64String(signature) });
            }

            // LoginDataReponse, masked with the client's RandomBytesMask and encrypted with the request's key.
            var login = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                RandomValueData = Convert.ToBase64String(registration.RandomValueBytes),
                RandomKeyData = Convert.ToBase64String(registration.RandomKeyBytes),
            }));
            var mask = Bytes(request, "RandomBytesMask");
            if (mask.Length < login.Length)
            {
                return Reply.Code(400);
            }

            for (var i = 0; i < login.Length; i++)
            {
                login[i] ^= mask[i];
            }

            using var aes = Aes.Create();
            aes.Key = key;
            var iv = RandomNumberGenerator.GetBytes(16);
            var data = iv.Concat(aes.EncryptCbc(login, iv, PaddingMode.ISO10126)).ToArray();
            return Reply.Json(new { Id = Guid.NewGuid(), Data = Convert.ToBase64String(data) });
        }

        // The payload is the raw UserId.
        internal static Reply DeleteRegistration(Call c) =>
            Reply.Code(c.State.Pins.Remove(Convert.ToBase64String(Open(c).Payload)) ? 200 : 404);

        static (byte[] Payload, byte[] Key) Open(Call c)
        {
            var container = c.Json();
            var random = c.State.PinServerKey.Decrypt(Convert.FromBase64String((string)container["r"]), RSAEncryptionPadding.OaepSHA1);
            var data = Convert.FromBase64String((string)container["d"]);
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(random);
            return (aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16), PaddingMode.ISO10126), aes.Key);
        }

        static ClassRecord Record(byte[] payload)
        {
            using var stream = new MemoryStream(payload);
            return NrbfDecoder.DecodeClassRecord(stream);
        }

        /// <summary>An auto-property's field; a base class's fields carry its type name as prefix.</summary>
        static string Member(ClassRecord record, string property) =>
            record.MemberNames.FirstOrDefault(m => m.EndsWith("<" + property + ">k__BackingField")) ?? throw new Refuse(400);

        static byte[] Bytes(ClassRecord record, string property) =>
            (record.GetArrayRecord(Member(record, property)) as SZArrayRecord<byte>)?.GetArray() ?? throw new Refuse(400);
    }
}
