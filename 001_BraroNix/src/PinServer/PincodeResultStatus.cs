namespace BraroNix.PinServer
{
    public enum PincodeResultStatus
    {
        PincodeSuccess,
        PincodeFailed,
        NoConnectivity,
        NetworkTimeout,
        ServerError,
        UnknownException,
        NoRegistration
    }

    /// <summary>
    /// Splits a secret into what the device keeps and what the pin server keeps, and joins them again.
    /// </summary>
    internal interface ICryptoAlgorithm
    {
        string Decrypt(byte[] randomBytesKey, byte[] bytesKey, byte[] randomBytesValue, byte[] value);

        CryptoParts Encrypt(string secret, RegistrationData registration, byte[] serverRandomKey, byte[] serverRandomValue);
    }
}
