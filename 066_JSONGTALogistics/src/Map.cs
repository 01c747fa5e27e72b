using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 报关模板键值映射对象
    /// </summary>
    [DataContract]
    public class Map
    {
        /// <summary>
        /// 获取键名
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// 获取键值
        /// </summary>
        [DataMember]
        public string Value { get; private set; }

        /// <summary>
        /// 初始化 JSON.GTA.Logistics.Map 类新实例
        /// </summary>
        public Map(string name, string value)
        {
            // Name and Value are set only here. The private setters still let DataContract
            // serialization fill them on read.
            Name = name;
            Value = value;
        }
    }
}
