/*
 * Represents one pickup option as a name/value pair fixed at construction, whose identity is its
 * Name alone: two instances with equal names are equal whatever their values, and the hash follows
 * the name to stay consistent with Equals.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 出口易揽件地点
    /// </summary>
    [DataContract]
    public class ChukouLocation
    {

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// 对应的值
        /// </summary>
        [DataMember]
        public string Value { get; private set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public ChukouLocation(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public override bool Equals(object obj)
        {
            // CompareTo is a culture-aware comparison; a null Name on obj throws here.
            return obj is ChukouLocation && ((ChukouLocation)obj).Name.CompareTo(this.Name) == 0;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
