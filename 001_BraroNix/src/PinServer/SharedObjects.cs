/*
 * Defines the request, response and stored-state types of the PIN-server protocol; the two
 * [Serializable] requests go through BinaryFormatter, and the others are JSON replies or the
 * locally stored registration.
 */
using Newtonsoft.Json;
using System;

namespace BraroNix.PinServer
{
   [Serializable]
    internal class RegistrationRequest
    {
        public byte[] RandomValueBytes { get; set; }
        public byte[] RandomKeyBytes { get; set; }
        public byte[] UserId { get; set; }
        public byte[] PinHash { get; set; }
    }

    [Serializable]
    internal class ValidatePinRequest
    {
        public byte[] OneTimeCredentialKey { get; set; }
        public byte[] HashedPin { get; set; }
        public int SessionCounter { get; set; }
        public byte[] RandomBytesMask { get; set; }
    }

    internal class DataPowerResponse
    {
        public string Message { get; set; }
    }

    internal class EnrollResponse
    {
        public string Base64RandomKey { get; set; }
        public string Base64RandomValue { get; set; }
    }

    /// <summary>
    /// Both values are base64 masks: one unmasks the stored key data, the other unmasks the
    /// decrypted secret.
    /// </summary>
    public class LoginDataReponse
    {
        public string RandomValueData { get; set; }

        public string RandomKeyData { get; set; }
    }

    /// <summary>
    /// Holds the per-device state: KeyData is the masked IV plus AES key, SessionCounter is bumped
    /// on each verify or sign, and MaxBytes sizes the response masks.
    /// </summary>
    internal class RegistrationData
    {
        public byte[] UserId { get; set; }

        public byte[] KeyData { get; set; }

        public int SessionCounter { get; set; }

        public int MaxBytes { get; set; }
    }

    internal class RegistrationResponse
    {
        public Guid Id { get; set; }

        public byte[] Data { get; set; }
    }
}
