namespace SELRANEX.Net.Configuration
{
    /// <summary>
    /// Static pinserver Configuration
    /// </summary>
    public static class PinserverConfig
    {
        /// <summary>
        /// Pincode server URL
        /// </summary>
        public const string PincodeserverUrl = "https://api.pinserver.example/mps/";

        /// <summary>
        /// AppId
        /// </summary>
        public const string AppId = "YOUR_APP_ID";

        /// <summary>
        /// Gateway user id for the pinserver.
        /// </summary>
        public const string DatapowerUserId = "YOUR_DATAPOWER_USER_ID";

        /// <summary>
        /// Datapower Password.
        /// </summary>
        public const string DatapowerPassword = "YOUR_DATAPOWER_PASSWORD";

        /// <summary>
        /// The public key in xml format
        /// </summary>
        public const string PublicKeyxml =
            "<RSAKeyValue><Modulus>vPcttileZP4Eonmmq2HOA3GvUsxLK8qvglUYzETG5Z9r/PZprT4i2GS9Cz8SDlmf8saeUBxLHzq2Nz5QPdsi67RLwwwYlDAl/k2PTST/XmtPmU+X6GxwEplr0iAJXtkH84QYTMS/IEfPA6nihqN1tm6oXVYEnWG3LIftzD04rlolsZiGK2MknCnL7xx+q9H3SMPRFOSZSvAvr8GkdrqxMZBKZo465EMdmp836KhBb6Evy5hPICWEp8AUPn6BDFE6KZfWJXiDFX5Cwl54z280O3h1lgLRJpgaUbTumEF6PoFkIAF9atmJSJTnt4U447npzllcmKZhNj98n8xoO2xC6zALgOD2IXRqisu4y9d/v4UNXB+rEzdbsu9pQ6uitFne3DcpsyU8WSdLHlLgqOVd89kbLR0e2cMvvzU3a43DcPmx8Abe7FLhMjXpPN0SNjg2RmfC/iS14v2vCRZD/xcKxvSJzg91qytRY6eBa114riG/3tsDw7Hd33PE1rI7Q7Jt</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
    }
}
