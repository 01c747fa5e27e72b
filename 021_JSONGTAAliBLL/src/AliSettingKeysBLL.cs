/*
 * Keeps one shared accessor per setting key, which reads and writes that setting as a JSON array
 * of locales through SettingBLL. Callers get the accessor from Ensureinstance and never construct
 * it. Datas and Locales deserialize the stored text on every read, and Save serializes the whole
 * array back, so nothing is cached between calls.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 一个设置项中存的语言列表（如标题、描述、翻译所用的语言），存在设置库中（JSON）
    /// </summary>
    public class AliSettingKeysBLL
    {
        /// <summary>
        /// Holds one accessor per key. The dictionary is also the lock object for Ensureinstance.
        /// </summary>
        private static readonly Dictionary<SettingKeys, AliSettingKeysBLL> _instances = new Dictionary<SettingKeys, AliSettingKeysBLL>();

        private readonly SettingKeys _key;

        private AliSettingKeysBLL(SettingKeys key)
        {
            _key = key;
        }

        public static AliSettingKeysBLL Ensureinstance(SettingKeys key)
        {
            // The lock stops two threads from both missing the lookup and creating two accessors
            // for the same key.
            lock (_instances)
            {
                AliSettingKeysBLL instance;
                if (!_instances.TryGetValue(key, out instance))
                    _instances[key] = instance = new AliSettingKeysBLL(key);
                return instance;
            }
        }

        /// <summary>
        /// 存下的语言；没有存过时为空数组
        /// </summary>
        public Locale[] Datas
        {
            get
            {
                string content = SettingBLL.CreateInstance().GetSetting(_key);
                // Empty text, or JSON that deserializes to null, both give an empty array, so
                // callers never receive null.
                return (string.IsNullOrEmpty(content) ? null : JsonConvert.DeserializeObject<Locale[]>(content)) ?? new Locale[0];
            }
        }

        /// <summary>
        /// 同 Datas
        /// </summary>
        public Locale[] Locales
        {
            get { return Datas; }
        }

        public bool Save(Locale[] locales)
        {
            // A null argument is stored as an empty JSON array, which Datas reads back as an empty
            // array.
            return SettingBLL.CreateInstance().SaveSetting(_key, JsonConvert.SerializeObject(locales ?? new Locale[0]));
        }
    }
}
