/*
 * Holds a logistics channel's key, name and tracking flag, all fixed at construction. It also
 * offers a static test for the one literal channel name that OrderDetails.VerifySender exempts
 * from its Latin-only checks on sender text.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 渠道基本信息
    /// </summary>
    [DataContract]
    public class ChannelBasic
    {
        /// <summary>
        /// 主键
        /// </summary>
        [DataMember]
        public string Key
        {
            get;
            private set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否支持追踪
        /// </summary>
        [DataMember]
        public bool Traceable
        {
            get;
            private set;
        }

        /// <summary>
        /// 初始化类型
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="name">名称</param>
        public ChannelBasic(string key, string name, string trac = "1")
        {
            // Key and name must both hold non-whitespace text. Null, empty or blank input throws
            // ArgumentNullException before any property is set.
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException("name");
            Key = key;
            Name = name;
            // Only the exact string "1", which is the default, marks the channel traceable; "0",
            // "true", null or any other value gives false.
            Traceable = trac == "1";
        }

        public static bool IsPack(string channel)
        {
            return channel == "提货费";
        }
    }
}
