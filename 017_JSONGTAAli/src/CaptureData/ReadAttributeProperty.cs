using JSON.GTA.Ali.Entity;
using System.Collections.Generic;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// One mapping row: a category plus a source attribute field and value select the target
    /// attribute id and its marketplace property values.
    /// </summary>
    public class ReadAttributeProperty
    {
        /// <summary>
        /// 类目ID
        /// </summary>
        public long CateId { get; set; }
        /// <summary>
        /// 源属性字段
        /// </summary>
        public string SourceAttrName { get; set; }

        /// <summary>
        /// 源属性名称
        /// </summary>
        public string SourceAttrValue { get; set; }

        /// <summary>
        /// 目标属性Id
        /// </summary>
        public long TargetAttrId { get; set; }

        /// <summary>
        /// 目标属性字段
        /// </summary>
        public List<AliProductProperty> TargetAttrValue { get; set; }

    }
}
