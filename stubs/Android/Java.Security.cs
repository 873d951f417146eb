// Stand-in for Java.Security (KeyStore, KeyPairGenerator, Signature, keys and certificates), Java.Math (BigInteger)
// and Javax.Crypto (Cipher): the device's "AndroidKeyStore" provider makes EC P-256 and RSA 2048 key pairs with .NET
// crypto and keeps them, one PKCS#8 file per alias, under the device's data folder; the default ("BKS") key store is
// an in-memory store of secret entries that the app loads from and stores to its own stream, sealed with an HMAC
// keyed by the store's password (a wrong password fails the load, as Java's integrity check does).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Security.Keystore;
using Java.Security.Spec;

namespace Java.Security
{
    public interface IKey : Android.Runtime.IJavaObject
    {
        string Algorithm { get; }
        string Format { get; }
        byte[] GetEncoded();
    }

    public interface IPublicKey : IKey
    {
    }

    public interface IPrivateKey : IKey
    {
    }

    public class KeyPair : Java.Lang.Object
    {
        public KeyPair(IPublicKey publicKey, IPrivateKey privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public IPublicKey Public { get; }
        public IPrivateKey Private { get; }
    }

    public class KeyStore : Java.Lang.Object
    {
        const string FileStoreType = "BKS";

        /// <summary>
        /// The entries of a file store (null for the AndroidKeyStore, whose entries stay in the device).
        /// </summary>
        readonly SortedDictionary<string, IEntry> _entries;

        KeyStore(bool fileStore)
        {
            if (fileStore)
            {
                _entries = new SortedDictionary<string, IEntry>(StringComparer.Ordinal);
            }
        }

        public static string DefaultType => FileStoreType;

        public interface ILoadStoreParameter
        {
        }

        public interface IProtectionParameter
        {
        }

        public interface IEntry
        {
        }

        public class PasswordProtection : Java.Lang.Object, IProtectionParameter
        {
            public PasswordProtection(char[] password)
            {
                Password = (char[])password?.Clone();
            }

            public char[] Password { get; }
        }

        public sealed class SecretKeyEntry : Java.Lang.Object, IEntry
        {
            public SecretKeyEntry(Javax.Crypto.ISecretKey secretKey)
            {
                SecretKey = secretKey;
            }

            public Javax.Crypto.ISecretKey SecretKey { get; }
        }

        public sealed class PrivateKeyEntry : Java.Lang.Object, IEntry
        {
            internal PrivateKeyEntry(IPrivateKey privateKey)
            {
                PrivateKey = privateKey;
            }

            public IPrivateKey PrivateKey { get; }
        }

        /// <summary>
        /// The device's own "AndroidKeyStore" and the default file store type are kept by this device.
        /// </summary>
        public static KeyStore GetInstance(string type)
        {
            if (type != AndroidKeyStoreProvider.Name && type != FileStoreType)
            {
                throw new KeyStoreException($"{type} not found");
            }
            return new KeyStore(type == FileStoreType);
        }

        /// <summary>
        /// The AndroidKeyStore needs no loading data; its entries stay in the device.
        /// </summary>
        public void Load(ILoadStoreParameter param)
        {
        }

        /// <summary>
        /// Reads a file store from the stream; a null stream gives an empty store.
        /// </summary>
        public void Load(Stream stream, char[] password)
        {
            _entries.Clear();
            if (stream == null)
            {
                return;
            }

            var all = new MemoryStream();
            stream.CopyTo(all);
            var data = all.ToArray();
            if (data.Length < 32 || !CryptographicOperations.FixedTimeEquals(Seal(data.AsSpan(0, data.Length - 32), password), data.AsSpan(data.Length - 32)))
            {
                throw new Java.IO.IOException("KeyStore integrity check failed.");
            }

            using var reader = new BinaryReader(new MemoryStream(data, 0, data.Length - 32), Encoding.UTF8);
            for (var count = reader.ReadInt32(); count > 0; count--)
            {
                var alias = reader.ReadString();
                var algorithm = reader.ReadString();
                var encoded = reader.ReadBytes(reader.ReadInt32());
                _entries[alias] = new SecretKeyEntry(new Javax.Crypto.Spec.SecretKeySpec(encoded, algorithm));
            }
        }

        /// <summary>
        /// Writes a file store's secret entries to the stream, sealed with the password.
        /// </summary>
        public void Store(Stream stream, char[] password)
        {
            var body = new MemoryStream();
            using (var writer = new BinaryWriter(body, Encoding.UTF8, true))
            {
                var secrets = _entries.Where(e => e.Value is SecretKeyEntry).ToList();
                writer.Write(secrets.Count);
                foreach (var entry in secrets)
                {
                    var key = ((SecretKeyEntry)entry.Value).SecretKey;
                    var encoded = key.GetEncoded();
                    writer.Write(entry.Key);
                    writer.Write(key.Algorithm ?? "RAW");
                    writer.Write(encoded.Length);
                    writer.Write(encoded);
                }
            }
            var data = body.ToArray();
            stream.Write(data, 0, data.Length);
            stream.Write(Seal(data, password), 0, 32);
        }

        static byte[] Seal(ReadOnlySpan<byte> data, char[] password) =>
            HMACSHA256.HashData(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? new char[0])), data);

        public Cert.Certificate GetCertificate(string alias)
        {
            var key = AndroidKeyStoreProvider.Read(alias);
            return key == null ? null : new Cert.Certificate(key.Public());
        }

        public IEntry GetEntry(string alias, IProtectionParameter protParam)
        {
            if (_entries != null)
            {
                return _entries.TryGetValue(alias, out var entry) ? entry : null;
            }
            var key = AndroidKeyStoreProvider.Read(alias);
            return key == null ? null : new PrivateKeyEntry(key);
        }

        public void SetEntry(string alias, IEntry entry, IProtectionParameter protParam) => _entries[alias] = entry;

        public Java.Util.IEnumeration Aliases() => new Aliases(_entries?.Keys.ToList() ?? AndroidKeyStoreProvider.Aliases());

        public void DeleteEntry(string alias)
        {
            if (_entries != null)
            {
                _entries.Remove(alias);
            }
            else
            {
                AndroidKeyStoreProvider.Delete(alias);
            }
        }
    }

    class Aliases : Java.Lang.Object, Java.Util.IEnumeration
    {
        readonly Queue<string> _aliases;

        internal Aliases(IEnumerable<string> aliases)
        {
            _aliases = new Queue<string>(aliases);
        }

        public bool HasMoreElements => _aliases.Count > 0;

        public Java.Lang.Object NextElement() => new Java.Lang.Boxed(_aliases.Dequeue());
    }

    public class KeyStoreException : Java.Lang.Exception
    {
        public KeyStoreException(string message) : base(message)
        {
        }
    }

    public class KeyPairGenerator : Java.Lang.Object
    {
        KeyGenParameterSpec _spec;

        KeyPairGenerator()
        {
        }

        string _algorithm;

        /// <summary>
        /// The device's AndroidKeyStore provider makes EC and RSA key pairs.
        /// </summary>
        public static KeyPairGenerator GetInstance(string algorithm, string provider)
        {
            if ((algorithm != KeyProperties.KeyAlgorithmEc && algorithm != KeyProperties.KeyAlgorithmRsa) || provider != AndroidKeyStoreProvider.Name)
            {
                throw new ArgumentException($"{algorithm} from {provider} is not available on this device");
            }
            return new KeyPairGenerator { _algorithm = algorithm };
        }

        public void Initialize(IAlgorithmParameterSpec param) => _spec = (KeyGenParameterSpec)param;

        /// <summary>
        /// Makes a P-256 or RSA 2048 key pair (the provider's default sizes) and keeps it under the spec's alias,
        /// replacing any pair the alias had.
        /// </summary>
        public KeyPair GenerateKeyPair()
        {
            AsymmetricAlgorithm key = _algorithm == KeyProperties.KeyAlgorithmRsa ? RSA.Create(2048) : ECDsa.Create(ECCurve.NamedCurves.nistP256);
            AndroidKeyStoreProvider.Write(_spec.KeystoreAlias, key);
            var stored = AndroidKeyStoreProvider.Read(_spec.KeystoreAlias);
            return new KeyPair(stored.Public(), stored);
        }
    }

    public class Signature : Java.Lang.Object
    {
        readonly MemoryStream _data = new MemoryStream();
        ECDsa _key;

        Signature()
        {
        }

        public static Signature GetInstance(string algorithm)
        {
            if (algorithm != "SHA256withECDSA")
            {
                throw new ArgumentException($"{algorithm} is not available on this device");
            }
            return new Signature();
        }

        public void InitSign(IPrivateKey privateKey)
        {
            _key = (ECDsa)((DeviceKey)privateKey).Key;
            _data.SetLength(0);
        }

        public void Update(byte[] data) => _data.Write(data, 0, data.Length);

        /// <summary>
        /// ECDSA over SHA-256 of the data given so far, DER-encoded (RFC 3279) as Java writes it.
        /// </summary>
        public byte[] Sign()
        {
            var signature = _key.SignData(_data.ToArray(), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
            _data.SetLength(0);
            return signature;
        }
    }

    /// <summary>
    /// A key of the AndroidKeyStore: the public half encodes as X.509 SubjectPublicKeyInfo, the private
    /// half never leaves the store.
    /// </summary>
    class DeviceKey : Java.Lang.Object, IPublicKey, IPrivateKey, Java.Security.Interfaces.IRSAPublicKey
    {
        readonly bool _isPrivate;

        internal DeviceKey(AsymmetricAlgorithm key, bool isPrivate)
        {
            Key = key;
            _isPrivate = isPrivate;
        }

        internal AsymmetricAlgorithm Key { get; }

        internal bool IsPrivate => _isPrivate;

        internal DeviceKey Public() => new DeviceKey(Key, false);

        public string Algorithm => Key is RSA ? KeyProperties.KeyAlgorithmRsa : KeyProperties.KeyAlgorithmEc;
        public string Format => _isPrivate ? null : "X.509";
        public byte[] GetEncoded() => _isPrivate ? null : Key.ExportSubjectPublicKeyInfo();

        /// <summary>
        /// The modulus both halves of an RSA pair share (an EC key has none: the cast to RSA throws).
        /// </summary>
        public Java.Math.BigInteger Modulus => new Java.Math.BigInteger(((RSA)Key).ExportParameters(false).Modulus);
    }

    /// <summary>
    /// Where the device keeps its AndroidKeyStore entries: a PKCS#8 file per alias in its data folder (".p8" for
    /// EC, ".rsa.p8" for RSA).
    /// </summary>
    static class AndroidKeyStoreProvider
    {
        internal const string Name = "AndroidKeyStore";

        static string Folder => System.IO.Path.Combine(StandIn.Device.DataFolder, Name);

        static string PathOf(string alias, bool rsa) =>
            System.IO.Path.Combine(Folder, Convert.ToHexString(Encoding.UTF8.GetBytes(alias)) + (rsa ? ".rsa.p8" : ".p8"));

        internal static DeviceKey Read(string alias)
        {
            foreach (var rsa in new[] { false, true })
            {
                var path = PathOf(alias, rsa);
                if (File.Exists(path))
                {
                    AsymmetricAlgorithm key = rsa ? RSA.Create() : ECDsa.Create();
                    key.ImportPkcs8PrivateKey(File.ReadAllBytes(path), out _);
                    return new DeviceKey(key, true);
                }
            }
            return null;
        }

        internal static void Write(string alias, AsymmetricAlgorithm key)
        {
            Directory.CreateDirectory(Folder);
            Delete(alias);
            var path = PathOf(alias, key is RSA);
            File.WriteAllBytes(path, key.ExportPkcs8PrivateKey());
        }

        internal static void Delete(string alias)
        {
            if (!Directory.Exists(Folder))
            {
                return;
            }
            File.Delete(PathOf(alias, false));
            File.Delete(PathOf(alias, true));
        }

        internal static IEnumerable<string> Aliases() =>
            Directory.Exists(Folder)
                ? Directory.GetFiles(Folder).Select(f => System.IO.Path.GetFileName(f).Split('.')[0])
                    .Select(hex => Encoding.UTF8.GetString(Convert.FromHexString(hex))).OrderBy(a => a, StringComparer.Ordinal).ToList()
                : new List<string>();
    }
}

namespace Java.Security.Interfaces
{
    public interface IRSAKey : Android.Runtime.IJavaObject
    {
        Java.Math.BigInteger Modulus { get; }
    }

    public interface IRSAPublicKey : IRSAKey, IPublicKey
    {
    }
}

namespace Java.Math
{
    /// <summary>
    /// A non-negative big integer made from its big-endian bytes.
    /// </summary>
    public class BigInteger : Java.Lang.Object
    {
        readonly System.Numerics.BigInteger _value;

        internal BigInteger(byte[] bigEndianMagnitude)
        {
            _value = new System.Numerics.BigInteger(bigEndianMagnitude, isUnsigned: true, isBigEndian: true);
        }

        /// <summary>
        /// The number of bits of the value without a sign bit, e.g. 2048 for a 2048-bit modulus.
        /// </summary>
        public int BitLength() => (int)_value.GetBitLength();
    }
}

namespace Java.Security.Cert
{
    public class Certificate : Java.Lang.Object
    {
        internal Certificate(IPublicKey publicKey)
        {
            PublicKey = publicKey;
        }

        public IPublicKey PublicKey { get; }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec
    {
    }
}

namespace Javax.Crypto
{
    public interface ISecretKey : Java.Security.IKey
    {
    }

    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2,
    }

    /// <summary>
    /// RSA/ECB/PKCS1Padding over the device's keys (ECB is Java's name for one block: the whole input).
    /// </summary>
    public class Cipher : Java.Lang.Object
    {
        CipherMode _mode;
        RSA _key;

        Cipher()
        {
        }

        public static Cipher GetInstance(string transformation)
        {
            if (transformation != "RSA/ECB/PKCS1Padding")
            {
                throw new ArgumentException($"{transformation} is not available on this device");
            }
            return new Cipher();
        }

        public void Init(CipherMode opmode, Java.Security.IKey key)
        {
            _mode = opmode;
            _key = (RSA)((Java.Security.DeviceKey)key).Key;
        }

        public byte[] DoFinal(byte[] input) =>
            _mode == CipherMode.EncryptMode
                ? _key.Encrypt(input, RSAEncryptionPadding.Pkcs1)
                : _key.Decrypt(input, RSAEncryptionPadding.Pkcs1);

        public byte[] DoFinal(byte[] input, int inputOffset, int inputLen) => DoFinal(input.AsSpan(inputOffset, inputLen).ToArray());
    }
}

namespace Javax.Crypto.Spec
{
    /// <summary>
    /// Raw key bytes under an algorithm name.
    /// </summary>
    public class SecretKeySpec : Java.Lang.Object, ISecretKey
    {
        readonly byte[] _key;

        public SecretKeySpec(byte[] key, string algorithm)
        {
            _key = (byte[])key.Clone();
            Algorithm = algorithm;
        }

        public string Algorithm { get; }
        public string Format => "RAW";
        public byte[] GetEncoded() => (byte[])_key.Clone();
    }
}
