// Stand-in for Java.Security (KeyStore, KeyPairGenerator, Signature, keys and certificates) as served by the
// device's "AndroidKeyStore" provider: EC P-256 key pairs made with .NET crypto and kept, one PKCS#8 file per
// alias, under the device's data folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Android.Security.Keystore;
using Java.Security.Spec;

namespace Java.Security
{
    public interface IKey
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
        KeyStore()
        {
        }

        public interface ILoadStoreParameter
        {
        }

        public interface IProtectionParameter
        {
        }

        public interface IEntry
        {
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
        /// Only the device's own "AndroidKeyStore" type is kept by this device.
        /// </summary>
        public static KeyStore GetInstance(string type)
        {
            if (type != AndroidKeyStoreProvider.Name)
            {
                throw new KeyStoreException($"{type} not found");
            }
            return new KeyStore();
        }

        /// <summary>
        /// The AndroidKeyStore needs no loading data; its entries stay in the device.
        /// </summary>
        public void Load(ILoadStoreParameter param)
        {
        }

        public Cert.Certificate GetCertificate(string alias)
        {
            var key = AndroidKeyStoreProvider.Read(alias);
            return key == null ? null : new Cert.Certificate(new EcKey(key, false));
        }

        public IEntry GetEntry(string alias, IProtectionParameter protParam)
        {
            var key = AndroidKeyStoreProvider.Read(alias);
            return key == null ? null : new PrivateKeyEntry(new EcKey(key, true));
        }

        public void DeleteEntry(string alias) => AndroidKeyStoreProvider.Delete(alias);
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

        /// <summary>
        /// The device's AndroidKeyStore provider makes EC key pairs.
        /// </summary>
        public static KeyPairGenerator GetInstance(string algorithm, string provider)
        {
            if (algorithm != KeyProperties.KeyAlgorithmEc || provider != AndroidKeyStoreProvider.Name)
            {
                throw new ArgumentException($"{algorithm} from {provider} is not available on this device");
            }
            return new KeyPairGenerator();
        }

        public void Initialize(IAlgorithmParameterSpec param) => _spec = (KeyGenParameterSpec)param;

        /// <summary>
        /// Makes a P-256 key pair (the provider's default EC size) and keeps it under the spec's alias,
        /// replacing any pair the alias had.
        /// </summary>
        public KeyPair GenerateKeyPair()
        {
            var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            AndroidKeyStoreProvider.Write(_spec.KeystoreAlias, key);
            return new KeyPair(new EcKey(key, false), new EcKey(key, true));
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
            _key = ((EcKey)privateKey).Key;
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
    /// An EC key of the AndroidKeyStore: the public half encodes as X.509 SubjectPublicKeyInfo, the private
    /// half never leaves the store.
    /// </summary>
    class EcKey : Java.Lang.Object, IPublicKey, IPrivateKey
    {
        readonly bool _isPrivate;

        internal EcKey(ECDsa key, bool isPrivate)
        {
            Key = key;
            _isPrivate = isPrivate;
        }

        internal ECDsa Key { get; }

        public string Algorithm => KeyProperties.KeyAlgorithmEc;
        public string Format => _isPrivate ? null : "X.509";
        public byte[] GetEncoded() => _isPrivate ? null : Key.ExportSubjectPublicKeyInfo();
    }

    /// <summary>
    /// Where the device keeps its AndroidKeyStore entries: a PKCS#8 file per alias in its data folder.
    /// </summary>
    static class AndroidKeyStoreProvider
    {
        internal const string Name = "AndroidKeyStore";

        static string PathOf(string alias) =>
            System.IO.Path.Combine(StandIn.Device.DataFolder, Name, Convert.ToHexString(Encoding.UTF8.GetBytes(alias)) + ".p8");

        internal static ECDsa Read(string alias)
        {
            var path = PathOf(alias);
            if (!File.Exists(path))
            {
                return null;
            }
            var key = ECDsa.Create();
            key.ImportPkcs8PrivateKey(File.ReadAllBytes(path), out _);
            return key;
        }

        internal static void Write(string alias, ECDsa key)
        {
            var path = PathOf(alias);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.WriteAllBytes(path, key.ExportPkcs8PrivateKey());
        }

        internal static void Delete(string alias) => File.Delete(PathOf(alias));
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
