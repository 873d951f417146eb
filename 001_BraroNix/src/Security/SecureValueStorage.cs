using System.Collections.Generic;
using System.Threading.Tasks;
using BraroNix.Internal;
using Newtonsoft.Json;

namespace BraroNix.Security
{
    /// <summary>
    /// One value kept under a key in the internal database, as JSON encrypted with the internal-storage password.
    /// </summary>
    public class SecureValueStorage<T>
    {
        readonly string _key;

        SecureValueStorage(string key)
        {
            _key = key;
        }

        public static SecureValueStorage<T> Initialize(string key) => new SecureValueStorage<T>(key);

        /// <summary>
        /// The stored value, or default when none is stored.
        /// </summary>
        public async Task<T> GetValueAsync()
        {
            var item = await BraroNix.InternalDatabase.GetItemAsync<DbSecureValueStorage>(_key);
            return item == null ? default : JsonConvert.DeserializeObject<T>(InternalEncrypt.PwdDecrypt(BraroNix.Configuration.InternalStoragePassword, item.Value));
        }

        /// <summary>
        /// A default value (null, false, 0) removes the stored value unless storeDefaultValue is set.
        /// </summary>
        public async Task SetValueAsync(T value, bool storeDefaultValue = false)
        {
            if (!storeDefaultValue && EqualityComparer<T>.Default.Equals(value, default))
            {
                await DeleteAsync();
                return;
            }
            await BraroNix.InternalDatabase.InsertOrReplaceAsync(new DbSecureValueStorage
            {
                Id = _key,
                Value = InternalEncrypt.PwdEncrypt(BraroNix.Configuration.InternalStoragePassword, JsonConvert.SerializeObject(value))
            });
        }

        public Task DeleteAsync() => BraroNix.InternalDatabase.DeleteAsync<DbSecureValueStorage>(_key);
    }
}
