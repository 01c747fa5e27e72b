/*
 * Builds, for a product attribute value, the chain of attribute and value ids from the root
 * attribute down to that value. It walks parent links upward and puts the root pair first.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;

namespace JSON.GTA.Ali.Controls
{
    internal static class ProductAttributeHelper
    {
        /// <summary>
        /// 此商品属性值，距离根商品属性的属性属性值对列表
        /// </summary>
        public static List<KeyValuePair<long, long>> GetPathList(this AliProductAttributeValue2 value)
        {
            var pathList = new List<KeyValuePair<long, long>>();
            var parent = value;
            while (parent != null)
            {
                // Every value in the chain must have a ParentAttribute; the walk stops only when
                // an attribute has no ParentAttributeValue.
                var attr = parent.ParentAttribute;
                // Inserting at index 0 puts the root pair first: value V3 under attribute A2,
                // under value V1 of root attribute A1, yields [(A1,V1),(A2,V3)].
                pathList.Insert(0, new KeyValuePair<long, long>(attr.Id, parent.Id));
                parent = attr.ParentAttributeValue;
            }

            return pathList;
        }
    }
}
