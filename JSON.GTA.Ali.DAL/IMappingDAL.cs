/*
 * Declares the store that maps collected source category and attribute names to platform category
 * and attribute ids. Its read methods report a missing mapping as 0 or null, and its save methods
 * record one.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 采集来源的类目、属性到速卖通类目、属性的映射（公共库 AliMapping.db）
    /// </summary>
    public interface IMappingDAL
    {
        /// <summary>
        /// 没有映射时为 0
        /// </summary>
        long ReadCategory(string sourceCateName);

        void SaveCategory(string sourceCateName, long cateId);

        /// <summary>
        /// 没有映射时为 0
        /// </summary>
        long ReadAttributeName(long cateId, string sourceAttrName);

        /// <summary>
        /// 映射到目标属性的源属性名
        /// </summary>
        List<string> ReadAttributeName(long cateId, long targetAttrId);

        /// <summary>
        /// 没有映射（或没有值）时为 null
        /// </summary>
        List<AliProductProperty> ReadAttributeValue(long cateId, string sourceAttrName, string sourceAttrValue);

        /// <summary>
        /// This overload also stores the target attribute values for the source value. The overload
        /// below stores only the target attribute id.
        /// </summary>
        void SaveAttribute(long cateId, string sourceAttrName, string sourceAttrValue, long targetAttrId, List<AliProductProperty> targetAttrValue);

        void SaveAttribute(long cateId, string sourceAttrName, string sourceAttrValue, long targetAttrId);
    }
}
