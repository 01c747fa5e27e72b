/*
 * Holds one prohibited-word finding, made of its kind, the offending word and its problem types;
 * the constructor checks them once, and they cannot be changed from outside the class.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 违禁词信息
    /// </summary>
    public class ProhibitedInfo
    {
        public ProhibitedInfo(ProhibitedKind kind, string primaryWord, ProhibitedType[] types)
        {
            // A word that is only whitespace is rejected like null, with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(primaryWord))
                throw new ArgumentNullException("primaryWord");
            // An empty types array also throws, so every instance carries at least one type.
            if (types == null || types.Length < 1)
                throw new ArgumentNullException("types");
            Kind = kind;
            PrimaryWord = primaryWord;
            Types = types;
        }
        /// <summary>
        /// 获取违禁词的类型
        /// </summary>
        public ProhibitedKind Kind { get; private set; }
        /// <summary>
        /// 获取引发问题的词
        /// </summary>
        public string PrimaryWord { get; private set; }
        /// <summary>
        /// 获取存在的问题
        /// </summary>
        public ProhibitedType[] Types { get; private set; }
    }
}
