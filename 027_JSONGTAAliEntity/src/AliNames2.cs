/*
 * Wraps a caller-supplied map from language code strings to names and looks names up by
 * LanguageKinds, with Chinese and English shortcuts and a combined display string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 表示阿里系商品的名称，包括中文名称和英文名称。 
    /// </summary>
    public class AliNames2
    {
        /// <summary>
        /// 存储了语言类型和对应的名称 。
        /// </summary>
        private Dictionary<String, String> _list;

        /// <summary>
        /// 初始化类 AliNames2 的新实例。 
        /// </summary>
        /// <param name="list">存储了语言类型和对应的名称 。</param>
        public AliNames2(Dictionary<String, String> list)
        {
            // A null map is rejected here so the indexer can call TryGetValue without a check; the
            // map is kept by reference, not copied.
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            this._list = list;
        }

        /// <summary>
        /// 获取指定语言类型的名称。
        /// </summary>
        /// <param name="kind">指定语言类型。</param>
        /// <returns></returns>
        public String this[LanguageKinds kind]
        {
            get
            {
                String name;
                // The key is the enum member's name, so LanguageKinds.zh looks up "zh"; a missing
                // key leaves name null, and the indexer returns null instead of throwing.
                this._list.TryGetValue(kind.ToString(), out name);
                return name;
            }
        }

        /// <summary>
        /// 获取中文名称。 
        /// </summary>
        public String NameCn
        {
            get { return this[LanguageKinds.zh]; }
        }

        /// <summary>
        /// 获取英文名称。 
        /// </summary>
        public String NameEn
        {
            get { return this[LanguageKinds.en]; }
        }

        public override String ToString()
        {
            String cnName = this.NameCn;
            String enName = this.NameEn;
            // Example: Chinese "红色" and English "Red" give "Red(红色)". Names that are equal
            // ignoring case give only the English one. If the Chinese is empty, the English is
            // returned even when it is null too.
            if (String.IsNullOrEmpty(cnName))
            {
                return enName;
            }
            else if (String.IsNullOrEmpty(enName))
            {
                return cnName;
            }
            else if (String.Compare(cnName, enName, true) == 0)
            {
                return enName;
            }
            else
            {
                return $"{enName}({cnName})";
            }
        }
    }
}
