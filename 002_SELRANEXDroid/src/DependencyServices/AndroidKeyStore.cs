/*
 * Stores values for the IKeyStore service. Each value is serialized to JSON and encrypted as UTF-8
 * with an RSA key pair held in the Android KeyStore. There is one key pair per serviceId, under
 * the alias "Mcc.Keystore.rootkey-serviceId". The ciphertext is wrapped as a secret key entry in a
 * separate password-protected keystore of the default type, under the alias "key-serviceId". After
 * every change that whole keystore is written to a private app file, and the constructor reloads
 * it from that file. Reads reverse these steps: look up the entry, decrypt it with the matching
 * private key, then deserialize.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Javax.Crypto;
using Java.Security;
using Android.App;
using Android.Content;
using Javax.Crypto.Spec;
using Android.Security;
using Android.Security.Keystore;
using Android.Runtime;
using System.Collections.Generic;
using System.Linq;
using SELRANEX.Net.DependencyServices;

namespace SELRANEX.Droid.DependencyServices
{
    /// <summary>
    /// Class to insert or update a value in the Keystore. Employs AES and RSA
    /// encryption.
    /// </summary>
    public class AndroidKeyStore : IKeyStore
    {
        /// <summary>
        /// File-backed keystore that holds the encrypted values. It is separate from the Android
        /// KeyStore instances that hold the RSA keys.
        /// </summary>
        private readonly KeyStore _keyStore;
        private readonly Context _context;
        /// <summary>
        /// Shared by encryption and decryption. Each use calls Init first, so its mode and key are
        /// whatever the latest Init set.
        /// </summary>
        private readonly Cipher _cipher;
        private readonly KeyStore.PasswordProtection _keyStoreProtection;
        /// <summary>
        /// Cached JNI method ID for KeyStore.load(InputStream, char[]). It is looked up once and
        /// then reused by every instance.
        /// </summary>
        private static IntPtr id_load_Ljava_io_InputStream_arrayC;
        /// <summary>
        /// Static, so all instances serialize their reads and writes of the single data file.
        /// </summary>
        private static readonly object _fileLock = new object();
        private readonly char[] Password;
        private const string _fileName = "MCC.KeyStore.Data";
        private const string rootKeyName = "Mcc.Keystore.rootkey";

        /// <summary>
        /// The first run has no data file, so it falls through to creating an empty keystore. That
        /// keystore stays in memory until the first Save or Delete writes it.
        /// </summary>
        public AndroidKeyStore()
        {
            Password = _passwordConst.ToString().ToCharArray();

            _keyStore = KeyStore.GetInstance(KeyStore.DefaultType);
            _keyStoreProtection = new KeyStore.PasswordProtection(Password);
            _context = Application.Context;
            _cipher = Cipher.GetInstance("RSA/ECB/PKCS1Padding");

            try
            {
                lock (_fileLock)
                {
                    using (var inputstream = _context.OpenFileInput(_fileName))
                    {
                        _keyStore.Load(inputstream, Password);
                    }
                }
            }
            catch (Java.IO.FileNotFoundException)
            {
                LoadEmptyKeyStore(Password);
            }
        }

        /// <summary>
        /// Java does not have empty keystores per default.
        /// Due to this we need to generate an empty one
        /// and then save it to the disk
        /// </summary>
        /// <param name="password"></param>
        /// <see cref="https://github.com/xamarin/Xamarin.Forms-Samples/blob/master/SecureStorage/SecureStorage.Android/KeyStore/AndroidKeyStore.cs"/>
        private void LoadEmptyKeyStore(char[] password)
        {
            // Calls load with a null stream through JNI. For a Java KeyStore, this initializes it
            // as a new, empty keystore.
            if (id_load_Ljava_io_InputStream_arrayC == IntPtr.Zero)
                id_load_Ljava_io_InputStream_arrayC = JNIEnv.GetMethodID(_keyStore.Class.Handle, "load", "(Ljava/io/InputStream;[C)V");
            IntPtr intPtr1 = IntPtr.Zero;
            IntPtr native_arrayC = JNIEnv.NewArray(password);
            JNIEnv.CallVoidMethod(_keyStore.Handle, id_load_Ljava_io_InputStream_arrayC, new JValue(intPtr1), new JValue(native_arrayC));
            JNIEnv.DeleteLocalRef(intPtr1);
            // Copies the Java char array back into the managed password and releases the local
            // reference. Without this, repeated calls would pile up JNI local references.
            if (password != null)
            {
                JNIEnv.CopyArray(native_arrayC, password);
                JNIEnv.DeleteLocalRef(native_arrayC);
            }
        }


        private Java.Security.IPublicKey FetchPublicKey(string serviceId)
        {
            var keystore = KeyStore.GetInstance("AndroidKeyStore");
            keystore.Load(null);
            var alias = MakeAlias(rootKeyName, serviceId);
            var certificate = keystore.GetCertificate(alias);
            // Returns null when no certificate exists for this serviceId, which EncryptData treats
            // as "no key pair yet".
            var publicKey = certificate?.PublicKey;
            
            return publicKey;
        }


        private Java.Security.IPrivateKey FetchPrivateKey(string serviceId)
        {
            //This works because every time the app is installed a new key gets created which means it will initialy not find a key.
            //This allows for local reuse of the Keystore.
            //But when unistalling and installing agian this won't work
            var keystore = KeyStore.GetInstance("AndroidKeyStore");
            keystore.Load(null);
            var alias = MakeAlias(rootKeyName, serviceId);
            var entry = keystore.GetEntry(alias, null);
            var keyStoreEntry = entry as KeyStore.PrivateKeyEntry;

            return keyStoreEntry?.PrivateKey;
        }

        /// <summary>
        /// Creates an RSA pair inside the Android KeyStore for Encrypt and Decrypt with ECB and
        /// PKCS1 padding, matching the shared cipher's transformation. The generated pair is stored
        /// under the alias, so callers fetch it again instead of using the return value.
        /// </summary>
        private void GenerateKeyPair(string serviceId)
        {
            var kpGenerator = KeyPairGenerator.GetInstance("RSA", "AndroidKeyStore");
            var alias = MakeAlias(rootKeyName, serviceId);

            using (var builder = new KeyGenParameterSpec.Builder(alias, KeyStorePurpose.Decrypt | KeyStorePurpose.Encrypt))
            {
                var spec = builder.SetEncryptionPaddings("PKCS1Padding")
                        .SetBlockModes("ECB")
                        .Build();
                kpGenerator.Initialize(spec);
            }

            kpGenerator.GenerateKeyPair();
        }

        /// <summary>
        /// For example, key "token" and serviceId "auth" give "token-auth". FindKeysForService
        /// depends on this "-serviceId" suffix.
        /// </summary>
        private static string MakeAlias(string key, string serviceId) => $"{key}-{serviceId}";

        private byte[] EncryptData(byte[] data, string serviceId)
        {
            var pubKey = FetchPublicKey(serviceId);

            // On the first save for a serviceId, a key pair is generated. If the public key still
            // cannot be fetched, an exception is thrown.
            if (pubKey == null)
            {
                GenerateKeyPair(serviceId);
                pubKey = FetchPublicKey(serviceId);

                if (pubKey == null)
                    throw new Exception("Cannot generate key");
            }

            _cipher.Init(CipherMode.EncryptMode, pubKey);
            // RSA with PKCS1 padding takes at most the key size minus 11 bytes per block, so
            // longer data is encrypted block by block and the results are concatenated.
            int modulusBytes = (pubKey.JavaCast<Java.Security.Interfaces.IRSAPublicKey>().Modulus.BitLength() + 7) / 8;
            return DoFinalInBlocks(data, modulusBytes - 11);
        }

        /// <summary>
        /// Encryption uses blocks of modulus-11 bytes and decryption uses modulus-sized blocks. For
        /// a 2048-bit key, 500 JSON bytes split into 245+245+10, giving three 256-byte ciphertext
        /// blocks (768 bytes). Decryption then splits those 768 bytes back into three 256-byte
        /// blocks.
        /// </summary>
        private byte[] DoFinalInBlocks(byte[] data, int blockLen)
        {
            // Data that fits in one block is encrypted or decrypted with a single DoFinal, with no
            // stream.
            if (data.Length <= blockLen)
                return _cipher.DoFinal(data);

            using (var output = new MemoryStream())
            {
                for (int offset = 0; offset < data.Length; offset += blockLen)
                {
                    var block = _cipher.DoFinal(data, offset, Math.Min(blockLen, data.Length - offset));
                    output.Write(block, 0, block.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Throws if the Android KeyStore has no private key for this serviceId, for example after
        /// DeleteAll.
        /// </summary>
        private byte[] DecryptData(byte[] data, string serviceId)
        {
            var privKey = FetchPrivateKey(serviceId);

            if (privKey == null)
            {
                throw new Exception("Cannot decrypt without a private key");
            }

            _cipher.Init(CipherMode.DecryptMode, privKey);
            int modulusBytes = (privKey.JavaCast<Java.Security.Interfaces.IRSAKey>().Modulus.BitLength() + 7) / 8;
            return DoFinalInBlocks(data, modulusBytes);
        }

        /// <summary>
        /// SecretAccount lets the ciphertext travel as the raw bytes of a SecretKeyEntry, so
        /// arbitrary bytes can be stored in a standard keystore. Saving under an existing alias
        /// replaces that entry, and the whole file is then rewritten.
        /// </summary>
        public void Save<T>(T value, string key, string serviceId)
        {
            string alias = MakeAlias(key, serviceId);
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(value);
            var bytes = Encoding.UTF8.GetBytes(json);
            bytes = EncryptData(bytes, serviceId);

            var secretAccount = new SecretAccount(bytes);
            var keyStoreEntry = new KeyStore.SecretKeyEntry(secretAccount);
            _keyStore.SetEntry(alias, keyStoreEntry, _keyStoreProtection);
            Save();
        }

        /// <summary>
        /// Returns default(T) when the alias is absent. If the entry exists but cannot be
        /// decrypted, the exception from DecryptData propagates.
        /// </summary>
        public T FindValueForKey<T>(string key, string serviceId)
        {
            T returnValue = default(T);
            string alias = MakeAlias(key, serviceId);

            var entry = _keyStore.GetEntry(alias, _keyStoreProtection) as KeyStore.SecretKeyEntry;
            if (entry == null)
            {
                return returnValue;
            }
            var secretKey = entry.SecretKey;
            var bytes = secretKey.GetEncoded();
            bytes = DecryptData(bytes, serviceId);
            var secretAccountDataJson = Encoding.UTF8.GetString(bytes);
            returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(secretAccountDataJson);

            return returnValue;
        }

        /// <summary>
        /// Only aliases in the file keystore are enumerated, so the RSA key alias is never listed.
        /// Matching ignores case.
        /// </summary>
        public Dictionary<string, T> FindKeysForService<T>(string serviceId)
        {
            var keyValues = new Dictionary<string, T>();
            var suffix = $"-{serviceId}";
            var alliasEnumarator = _keyStore.Aliases();

            while (alliasEnumarator.HasMoreElements)
            {
                var entry = alliasEnumarator.NextElement().ToString();
                if (entry.EndsWith(suffix, StringComparison.InvariantCultureIgnoreCase))
                {
                    T value = FindValueForKey<T>(entry.Replace(suffix, string.Empty), serviceId);
                    keyValues.Add(entry.Replace(suffix, string.Empty), value);
                }
            }

            // Entries whose value equals default(T), such as null, are dropped from the result.
            return keyValues.Where(kvp => !EqualityComparer<T>.Default.Equals(kvp.Value, default(T))).ToDictionary(i => i.Key, i => i.Value);
        }

        public void Delete(string key, string serviceId)
        {
            string alias = MakeAlias(key, serviceId);
            _keyStore.DeleteEntry(alias);
            Save();
        }

        /// <summary>
        /// Each Delete writes the file. Afterwards the serviceId's RSA pair is removed from the
        /// Android KeyStore, so any ciphertext left behind can no longer be decrypted.
        /// </summary>
        public void DeleteAll(string serviceId)
        {
            var keysForService = FindKeysForService<object>(serviceId);

            foreach (var kvp in keysForService)
            {
                Delete(kvp.Key, serviceId);
            }

            var keystore = KeyStore.GetInstance("AndroidKeyStore");
            keystore.Load(null);
            keystore.DeleteEntry(MakeAlias(rootKeyName, serviceId));
            Save();
        }

        /// <summary>
        /// OpenFileOutput in private mode replaces the previous file with the full current
        /// keystore.
        /// </summary>
        private void Save()
        {
            lock (_fileLock)
            {
                using (var outputstream = _context.OpenFileOutput(_fileName, FileCreationMode.Private))
                {
                    _keyStore.Store(outputstream, Password);
                }
            }
        }



        /// <summary>
        /// Minimal ISecretKey that returns the stored bytes unchanged from GetEncoded.
        /// FindValueForKey reads the ciphertext back through that method.
        /// </summary>
        private class SecretAccount : Java.Lang.Object, ISecretKey
        {
            private readonly byte[] bytes;

            public SecretAccount(byte[] data)
            {
                bytes = data;
            }

            public byte[] GetEncoded()
            {
                return bytes;
            }

            public string Algorithm => "RAW";
            public string Format => "RAW";
        }

        // Placeholder key material; supply the real obfuscated values at build time.
        private BraroNix.Security.ObfuscatedConst _passwordConst = new BraroNix.Security.ObfuscatedConst(
            new byte[32],
            new byte[64]);
    }
}
