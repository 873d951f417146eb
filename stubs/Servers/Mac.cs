// Stands in for MAC (device enrolment, access codes, the JWT for the backends, delete-all), ANA (the DigiD round trip:
// it logs in the person Server.Digid names and redirects to the app link with a one-time activation code) and BAR
// (the person's registration with the app). Device keys are EC P-256: the public key is the 65-byte uncompressed point,
// signatures are DER ECDSA-SHA256 over the UTF-8 text. The JWT is HS256 with a key that lives for the server's run.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SELRANEX.Stubs.Servers
{
    public class Device
    {
        public byte[] PublicKey;
        public string Bsn;
        public string AccessCode;
    }

    public class Activation
    {
        public string Scenario;
        public string AppInstance;
    }

    static class Mac
    {
        const string AppLink = "https://links.selranex.example/";
        const int Ok = 10, InvalidParameters = 30, ForcedReset = 50, InvalidSignature = 80, UnknownUser = 90;

        // ANA: GET AnaUrl?AI=<AppInstance>&SAI=..&AppId=..&AppName=..; DigiD logs in Server.Digid.
        internal static Reply Ana(Call c)
        {
            var appInstance = c.Query("AI");
            var scenario = c.State.Scenario(c.Server.Digid ?? "");
            if (string.IsNullOrEmpty(appInstance) || scenario == null)
            {
                return Redirect(AppLink + "error?errorcode=" + (scenario == null ? 404 : 400));
            }

            var code = Code();
            c.State.Activations[code] = new Activation { Scenario = c.Server.Digid, AppInstance = appInstance };
            return Redirect(AppLink + "registered?code=" + code);
        }

        // device/StartEnrollment {AppId, PublicKey, AppInstance, SignedAccessCode = sign(activation code)}.
        internal static Reply StartEnrollment(Call c)
        {
            var request = c.Json();
            var appInstance = c.Str(request, "AppInstance");
            var publicKey = Base64(c.Str(request, "PublicKey"));
            var codes = c.State.Activations.Where(a => a.Value.AppInstance == appInstance).ToList();
            if (publicKey == null || publicKey.Length != 65 || publicKey[0] != 4 || codes.Count == 0)
            {
                return Enrolled(InvalidParameters);
            }

            var code = codes.FirstOrDefault(a => Verify(publicKey, a.Key, c.Str(request, "SignedAccessCode")));
            if (code.Key == null)
            {
                return Enrolled(InvalidSignature);
            }

            c.State.Activations.Remove(code.Key);
            var bsn = c.State.Scenario(code.Value.Scenario).Aanvrager.Bsn;
            c.State.Devices[appInstance] = new Device { PublicKey = publicKey, Bsn = bsn };
            c.State.Users[bsn] = code.Value.Scenario;
            c.State.BarRegistrations.Add(bsn);
            return Enrolled(Ok);
        }

        // v3/authentication/requestaccesscode {AppId, AppInstance} → {AccessCode, State 10 | 90 unknown}.
        internal static Reply RequestAccessCode(Call c)
        {
            if (!c.State.Devices.TryGetValue(c.Str(c.Json(), "AppInstance") ?? "", out var device))
            {
                return MacJson(new { AccessCode = (string)null, State = UnknownUser });
            }

            device.AccessCode = Code();
            return MacJson(new { device.AccessCode, State = Ok });
        }

        // authentication/authenticate {AppId, AppInstance, SignedAccessCode} → {JsonWebToken, Message, State}. A signature
        // the enrolled key does not verify means the device lost its key: state 50, the app resets.
        internal static Reply Authenticate(Call c)
        {
            var request = c.Json();
            if (!c.State.Devices.TryGetValue(c.Str(request, "AppInstance") ?? "", out var device))
            {
                return MacJson(new { JsonWebToken = (string)null, Message = "Unknown user", State = UnknownUser });
            }

            if (device.AccessCode == null)
            {
                return MacJson(new { JsonWebToken = (string)null, Message = "No access code", State = InvalidParameters });
            }

            var signed = Verify(device.PublicKey, device.AccessCode, c.Str(request, "SignedAccessCode"));
            device.AccessCode = null;
            return signed
                ? MacJson(new { JsonWebToken = Jwt(c.State, device.Bsn), Message = "OK", State = Ok })
                : MacJson(new { JsonWebToken = (string)null, Message = "Invalid signature", State = ForcedReset });
        }

        // IMac delete-all (Bearer): every device of the user is removed.
        internal static Reply DeleteAllRegistrations(Call c)
        {
            var bsn = User(c) ?? throw new Refuse(401);
            foreach (var appInstance in c.State.Devices.Where(d => d.Value.Bsn == bsn).Select(d => d.Key).ToList())
            {
                c.State.Devices.Remove(appInstance);
            }

            return Reply.Json(new { state = Ok });
        }

        // BAR: DELETE registrations/myself (Bearer).
        internal static Reply DeleteBarRegistration(Call c) =>
            Reply.Code(c.State.BarRegistrations.Remove(User(c) ?? throw new Refuse(401)) ? 204 : 404);

        /// <summary>The BSN of a valid Bearer token whose user still has an enrolled device, else null.</summary>
        internal static string User(Call c)
        {
            var authorization = c.Header("Authorization");
            var parts = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7).Split('.') : new string[0];
            if (parts.Length != 3 || Sign(c.State, parts[0] + "." + parts[1]) != parts[2])
            {
                return null;
            }

            var claims = JObject.Parse(Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(parts[1])));
            var bsn = (string)claims["unique_name"];
            return (long)claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() && c.State.Devices.Values.Any(d => d.Bsn == bsn) ? bsn : null;
        }

        static string Jwt(State state, string bsn)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var header = Base64Url(JsonConvert.SerializeObject(new { alg = "HS256", typ = "JWT" }));
            var payload = Base64Url(JsonConvert.SerializeObject(new { unique_name = bsn, iat = now, nbf = now, exp = now + 3600 }));
            return header + "." + payload + "." + Sign(state, header + "." + payload);
        }

        static string Sign(State state, string text) => WebEncoders.Base64UrlEncode(HMACSHA256.HashData(state.JwtKey, Encoding.UTF8.GetBytes(text)));

        static string Base64Url(string json) => WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(json));

        static bool Verify(byte[] publicKey, string text, string signature)
        {
            var der = Base64(signature);
            if (der == null)
            {
                return false;
            }

            try
            {
                using var key = ECDsa.Create(new ECParameters
                {
                    Curve = ECCurve.NamedCurves.nistP256,
                    Q = new ECPoint { X = publicKey[1..33], Y = publicKey[33..65] },
                });
                return key.VerifyData(Encoding.UTF8.GetBytes(text), der, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        static byte[] Base64(string text)
        {
            try
            {
                return text == null ? null : Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static string Code() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

        static Reply Redirect(string location) => new Reply { Status = 302, Location = location };

        static Reply Enrolled(int state) => MacJson(new { State = state, RequiresConfirmation = false, ErrorMessage = state == Ok ? null : "Enrollment refused" });

        // MAC answers through the gateway, which marks a good answer with X-Backside-Transport: OK OK.
        static Reply MacJson(object body)
        {
            var reply = Reply.Json(body);
            reply.BacksideOk = true;
            return reply;
        }
    }
}
