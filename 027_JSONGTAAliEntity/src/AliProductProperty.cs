/*
 * Represents one attribute setting of a product (attribute id, optional value id, text value, unit
 * and range) and rebuilds it from JSON text. The linked Attribute and AttributeValue objects are
 * excluded from both binary and JSON serialization. After a round trip they are null until
 * reattached, and AttrName then falls back to its stored text. ToSerializables parses an array and
 * sends each element through the same per-object reader that ToSerializable uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品属性
    /// </summary>
    [Serializable]
    public class AliProductProperty : ICarCascadeVal
    {
        /// <summary>
        /// 属性值编码
        /// </summary>
        public long AttrId { get; private set; }

        private string _attrName;
        /// <summary>
        /// 属性值名称
        /// </summary>
        public string AttrName
        {
            get
            {
                // Prefers the attached attribute's English name; if Attribute, its Names or NameEn
                // is null, the value last set on AttrName is returned instead.
                return Attribute != null && Attribute.Names != null && Attribute.Names.NameEn != null ?
                    Attribute.Names.NameEn : _attrName;
            }
            set { _attrName = value; }
        }

        /// <summary>
        /// 属性值Id
        /// </summary>
        public long? AttrValueId { get; private set; }

        /// <summary>
        /// 多语言属性[默认EN]
        /// </summary>
        public string AttrValue { get; private set; }

        /// <summary>
        /// 属性值单位
        /// </summary>
        public string AttrValueUnit { get; set; }

        /// <summary>
        /// 属性值范围开始
        /// </summary>
        public string AttrValueStart { get; set; }

        /// <summary>
        /// 属性值范围结束
        /// </summary>
        public string AttrValueEnd { get; set; }

        /// <summary>
        /// 商品属性
        /// </summary> 
        public AliProductProperty(long attrId, long? attrValueId)
        {
            AttrId = attrId;
            AttrValueId = attrValueId;
        }

        public AliProductProperty(long attrId, long? attrValueId, string attrValue)
            : this(attrId, attrValueId)
        {
            AttrValue = attrValue;
        }

        public AliProductProperty(long attrId, string attrValue)
            : this(attrId, (long?)null)
        {
            // Unlike the three-argument constructor, this one passes the text through
            // StringUtility.RemoveInvalidCharForSingle before storing it, and it leaves
            // AttrValueId null.
            AttrValue = StringUtility.RemoveInvalidCharForSingle(attrValue);
        }

        //属性值
        [NonSerialized]
        private AliProductAttribute2 _attribute;
        [NonSerialized]
        private AliProductAttributeValue2 _attributeValue;

        [Newtonsoft.Json.JsonIgnore] // 与其字段一样不存（[NonSerialized]），读回后再配上
        public AliProductAttribute2 Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        [Newtonsoft.Json.JsonIgnore] // 与其字段一样不存（[NonSerialized]），读回后再配上
        public AliProductAttributeValue2 AttributeValue
        {
            get { return _attributeValue; }
            set { _attributeValue = value; }
        }

        //cascadeVal属性值
        long ICarCascadeVal.AttrValueId
        {
            get
            {
                // The interface view cannot be null, so a missing value id is reported as 0.
                return AttrValueId ?? 0;
            }
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public static AliProductProperty ToSerializable(string str)
        {
            // Null, empty or whitespace input gives null rather than an exception; malformed JSON
            // makes JObject.Parse throw.
            if (string.IsNullOrWhiteSpace(str)) { return null; }

            JObject jo = JObject.Parse(str);
            return ToSerializable(jo);
        }

        private static AliProductProperty ToSerializable(JObject jobject)
        {
            long attrId = jobject.Value<long>("AttrId");
            long? attrValueId = jobject.Value<long?>("AttrValueId");
            // The JSON keys are the property names themselves; Attribute and AttributeValue are
            // not read, matching their exclusion from serialization.
            AliProductProperty property = new AliProductProperty(attrId, attrValueId)
            {
                AttrName = jobject.Value<string>("AttrName"),
                AttrValue = jobject.Value<string>("AttrValue"),
                AttrValueEnd = jobject.Value<string>("AttrValueEnd"),
                AttrValueStart = jobject.Value<string>("AttrValueStart"),
                AttrValueUnit = jobject.Value<string>("AttrValueUnit"),
            };
            return property;
        }

        public static AliProductProperty[] ToSerializables(string str)
        {
            // Blank input returns null, but "[]" returns an empty array; every element must be a
            // JSON object, since the foreach cast to JObject throws otherwise.
            if (string.IsNullOrWhiteSpace(str)) { return null; }

            JArray jarray = JArray.Parse(str);
            List<AliProductProperty> list = new List<AliProductProperty>();
            foreach (JObject jobject in jarray)
            {
                list.Add(ToSerializable(jobject));
            }
            return list.ToArray();

        }
    }
}
