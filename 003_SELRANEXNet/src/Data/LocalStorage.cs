/*
 * Stores strings and byte arrays as AES-encrypted files in a per-platform app folder and reads
 * them back. Each write gets a fresh random IV from Aes.Create and lays the file out as a 4-byte
 * IV length, the IV in clear, and then the ciphertext through a CryptoStream; the reads parse that
 * same layout. The string methods take the key as an argument, while the image methods use the
 * shared static FileEncryptionKey, so that key must be set before either image method runs.
 * RemoveAllImages deletes per-child .png files named by the SHA-256 hash of each child's BSN,
 * taken from both klantbeeld services.
 */
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Security;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;

namespace SELRANEX.Net.Data
{
    public static class LocalStorage
    {
        /// <summary>
        /// Key for WriteEncryptedImage and ReadEncryptedImage; it must hold a valid AES key length
        /// (16, 24 or 32 bytes) before they are called, or key assignment and decryptor creation
        /// throw.
        /// </summary>
        public static byte[] FileEncryptionKey { get; set; }

        public static string FolderPath
        {
            get
            {
                // On every platform other than iOS this MyDocuments folder is used as is.
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the folder is Library/Application Support/Miritec next to Documents.
                    // It is created on first access.
                    folderPath = Path.Combine(folderPath, "..", "Library", "Application Support", "Miritec");

                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                }

                return folderPath;
            }
        }

        public static void WriteEncrypted(string fileName, string dataString, byte[] fileEncryptionKey)
        {
            using (var aesProvider = Aes.Create())
            {
                // The IV comes from Aes.Create and is captured before the key is set; it is
                // written with the file because decryption needs the exact same IV.
                var iv = aesProvider.IV;
                aesProvider.Key = fileEncryptionKey;
                var encryptor = aesProvider.CreateEncryptor();
                var byteToBeEncrypted = Encoding.UTF8.GetBytes(dataString);
                // FileMode.Create truncates any existing file of that name, so a write fully
                // replaces the old content.
                using (var fileStream = File.Open(Path.Combine(FolderPath, fileName), FileMode.Create))
                using (var binaryWriter = new BinaryWriter(fileStream))
                {
                    // File layout: Int32 IV length (4 bytes), then the IV (16 bytes for AES), then
                    // the ciphertext up to end of file.
                    binaryWriter.Write(iv.Length);
                    binaryWriter.Write(iv);
                    // The CryptoStream writes into the same fileStream right after the IV; the
                    // final padded block is written only when this inner using block disposes it.
                    using (var cryptoStream = new CryptoStream(fileStream, encryptor, CryptoStreamMode.Write))
                    using (var binaryWriter2 = new BinaryWriter(cryptoStream))
                    {
                        // Write(byte[]) emits raw bytes with no length prefix, so readers derive
                        // the ciphertext length from the file size.
                        binaryWriter2.Write(byteToBeEncrypted);
                    }
                }
            }
        }


        public static void WriteEncryptedImage(string fileName, byte[] byteArray)
        {
            using (var aesProvider = Aes.Create())
            {
                var iv = aesProvider.IV;
                // Same layout as WriteEncrypted, but encrypted with the static FileEncryptionKey
                // rather than a passed key.
                aesProvider.Key = FileEncryptionKey;
                var encryptor = aesProvider.CreateEncryptor();

                using (var fileStream = File.Open(Path.Combine(FolderPath, fileName), FileMode.Create))
                using (var binaryWriter = new BinaryWriter(fileStream))
                {
                    binaryWriter.Write(iv.Length);
                    binaryWriter.Write(iv);
                    using (var cryptoStream = new CryptoStream(fileStream, encryptor, CryptoStreamMode.Write))
                    using (var binaryWriter2 = new BinaryWriter(cryptoStream))
                    {
                        binaryWriter2.Write(byteArray);
                    }
                }
            }
        }

        public static string ReadEncrypted(string fileName, byte[] fileEncryptionKey)
        {
            using (var fileStream = File.OpenRead(Path.Combine(FolderPath, fileName)))
            {
                using (var binaryReader = new BinaryReader(fileStream))
                {
                    // Reads back the 4-byte IV length that the writers put first, then the IV of
                    // that length.
                    var numBytesToRead = binaryReader.ReadInt32();
                    var iv = binaryReader.ReadBytes(numBytesToRead);
                    using (var aesProvider = Aes.Create())
                    {
                        var key = fileEncryptionKey;
                        var decryptor = aesProvider.CreateDecryptor(key, iv);
                        using (var cryptoStream = new CryptoStream(fileStream, decryptor, CryptoStreamMode.Read))
                        using (var binaryReader2 = new BinaryReader(cryptoStream))
                        {
                            // Requests file length minus the 4-byte prefix minus the IV, i.e. the
                            // ciphertext size: a 20-byte text pads to 32 bytes, giving a 52-byte
                            // file and a request of 52 - 4 - 16 = 32; ReadBytes returns the 20
                            // decrypted bytes because the PKCS7 padding is stripped and the stream
                            // ends early.
                            var restByteArray = binaryReader2.ReadBytes((int) fileStream.Length - 4 - numBytesToRead);
                            return Encoding.UTF8.GetString(restByteArray);
                        }
                    }
                }
            }
        }

        public static byte[] ReadEncryptedImage(string fileName)
        {
            using (var fileStream = File.OpenRead(Path.Combine(FolderPath, fileName)))
            {
                using (var binaryReader = new BinaryReader(fileStream))
                {
                    var numBytesToRead = binaryReader.ReadInt32();
                    var iv = binaryReader.ReadBytes(numBytesToRead);
                    using (var aesProvider = Aes.Create())
                    {
                        var key = FileEncryptionKey;
                        // Decrypts with the static FileEncryptionKey, so it must match the key
                        // used when the image was written.
                        var decryptor = aesProvider.CreateDecryptor(key, iv);
                        using (var cryptoStream = new CryptoStream(fileStream, decryptor, CryptoStreamMode.Read))
                        using (var binaryReader2 = new BinaryReader(cryptoStream))
                        {
                            return binaryReader2.ReadBytes((int)fileStream.Length - 4 - numBytesToRead);
                        }
                    }
                }
            }
        }

        public static void RemoveFile(string fileName)
        {
            // Missing files are ignored, so removing twice is harmless.
            if (FileExists(fileName))
            {
                File.Delete(Path.Combine(FolderPath, fileName));
            }
        }

        public static bool FileExists(string fileName)
        {
            return File.Exists(Path.Combine(FolderPath, fileName));
        }
        
        public static void RemoveAllImages()
        {
            // Each service is checked for null on its own, so images are removed for whichever
            // klantbeeld is loaded.
            if (KotKlantbeeldService.Instance.KotKlantbeeld != null)
            {
                foreach (var kind in KotKlantbeeldService.Instance.KotKlantbeeld.Burger.Beschikking.Kinderen)
                {
                    var kindImageFile = HashingService.ComputeSha256Hash(kind.BSN) + ".png";
                    RemoveFile(kindImageFile);
                }
            }

            if (KgbKlantbeeldService.Instance.KgbKlantbeeld != null)
            {
                foreach (var kind in KgbKlantbeeldService.Instance.KgbKlantbeeld.KinderenOpPeildatum)
                {
                    var kindImageFile = HashingService.ComputeSha256Hash(kind.BSN) + ".png";
                    RemoveFile(kindImageFile);
                }
            }
        }
    }
}
