// Stand-in for Android.Security.Keystore: the spec that names and describes a key pair made in the
// "AndroidKeyStore" provider.
using System;
using Java.Security.Spec;

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
        Sign = 4,
        Verify = 8,
    }

    public static class KeyProperties
    {
        public const string KeyAlgorithmEc = "EC";
        public const string KeyAlgorithmRsa = "RSA";
        public const string DigestSha256 = "SHA-256";
    }

    public class KeyGenParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        KeyGenParameterSpec(string keystoreAlias, KeyStorePurpose purposes, string[] digests)
        {
            KeystoreAlias = keystoreAlias;
            Purposes = purposes;
            Digests = digests;
        }

        public string KeystoreAlias { get; }
        public KeyStorePurpose Purposes { get; }
        public string[] Digests { get; }

        public class Builder : Java.Lang.Object
        {
            readonly string _keystoreAlias;
            readonly KeyStorePurpose _purposes;
            string[] _digests = new string[0];

            /// <summary>
            /// A null or empty alias is kept here; Android's builder throws for either.
            /// </summary>
            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                _keystoreAlias = keystoreAlias;
                _purposes = purposes;
            }

            public Builder SetDigests(params string[] digests)
            {
                _digests = digests;
                return this;
            }

            // The device's RSA keys take the one padding and block mode its Cipher offers, whatever is asked.
            public Builder SetEncryptionPaddings(params string[] paddings) => this;

            /// <summary>
            /// Block modes are dropped and the built spec has no record of them; Android's spec
            /// keeps them.
            /// </summary>
            public Builder SetBlockModes(params string[] blockModes) => this;

            public KeyGenParameterSpec Build() => new KeyGenParameterSpec(_keystoreAlias, _purposes, _digests);
        }
    }
}
