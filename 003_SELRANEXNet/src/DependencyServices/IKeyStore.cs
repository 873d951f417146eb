using System.Collections.Generic;

namespace SELRANEX.Net.DependencyServices
{
    /// <summary>
    /// Interface template for a centralized Keychain functionality
    /// </summary>
    public interface IKeyStore
    {
        /// <summary>
        ///  Find a previously stored value for a key and serviceId
        /// </summary>
        /// <param name="key"></param>
        /// <param name="serviceId"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T FindValueForKey<T>(string key, string serviceId);

        /// <summary>
        /// Returns every value saved under serviceId, mapped by key. An entry is addressed by the
        /// pair of key and serviceId, so one key under two serviceIds is two separate entries.
        /// </summary>
        Dictionary<string, T> FindKeysForService<T>(string serviceId);

        /// <summary>
        /// Save a value (of any Objectish type) under the specified key and serviceId
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        /// <param name="serviceId"></param>
        /// <typeparam name="T"></typeparam>
        void Save<T>(T value, string key, string serviceId);
        /// <summary>
        /// Delete key and value for key in a service
        /// </summary>
        /// <param name="key">key (of any Objectish type) under the specified key and serviceId</param>
        /// <param name="serviceId"></param>
        void Delete(string key, string serviceId);

        /// <summary>
        /// Deletes all keys and values for serviceId;
        /// </summary>
        /// <param name="serviceId"></param>
        void DeleteAll(string serviceId);

    }
}
