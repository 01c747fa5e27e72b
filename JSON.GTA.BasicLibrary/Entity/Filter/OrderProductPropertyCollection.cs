/*
 * Parses a filter's product-property text into fixed name–value pairs and tests them against an
 * order product's SKU properties. TryCreate is the only way to build one, so every instance holds
 * at least one pair with a non-blank name and value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSON.GTA.Entity.Filter
{
    /// <summary>
    /// 筛选条件中的一组产品属性，文本形式为 "属性名1:属性值1;属性名2:属性值2"（名、值不区分大小写）。
    /// 订单产品的 SKU 属性含有这组的全部属性时算匹配。
    /// </summary>
    public class OrderProductPropertyCollection : ReadOnlyCollection<KeyValuePair<string, string>>
    {
        private OrderProductPropertyCollection(IList<KeyValuePair<string, string>> items)
            : base(items)
        {
        }

        /// <summary>
        /// 解析文本；没有一对完整的 "名:值" 时返回 false。
        /// </summary>
        public static bool TryCreate(string value, out OrderProductPropertyCollection collection)
        {
            collection = null;
            if (string.IsNullOrWhiteSpace(value))
                return false;
            var items = new List<KeyValuePair<string, string>>();
            // Both ASCII and full-width separators are accepted, and empty segments such as a
            // trailing ; are dropped.
            foreach (string part in value.Split(new[] { ';', '；' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Only the first colon splits, so Color:Red:Blue gives name Color and value
                // Red:Blue. A colon at the start or end of any segment rejects the whole text.
                int index = part.IndexOfAny(new[] { ':', '：' });
                if (index <= 0 || index == part.Length - 1)
                    return false;
                string name = part.Substring(0, index).Trim();
                string propertyValue = part.Substring(index + 1).Trim();
                if (name.Length == 0 || propertyValue.Length == 0)
                    return false;
                items.Add(new KeyValuePair<string, string>(name, propertyValue));
            }
            if (items.Count == 0)
                return false;
            collection = new OrderProductPropertyCollection(items);
            return true;
        }

        /// <summary>
        /// 给出的 (属性名, 属性值) 含有这组的全部属性时返回 true。
        /// </summary>
        public bool Compare(IEnumerable<KeyValuePair<string, string>> properties)
        {
            if (properties == null)
                return false;
            var list = properties.ToList();
            // Every pair here must appear in the given list, but the list may hold extra pairs; an
            // empty list matches nothing.
            return this.All(p => list.Any(s => string.Equals(s.Key, p.Key, StringComparison.OrdinalIgnoreCase)
                && string.Equals(s.Value, p.Value, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// 两组属性相同（不计顺序）
        /// </summary>
        public bool Compare(OrderProductPropertyCollection other)
        {
            // Equal counts plus containment make the check ignore order, so Color:Red;Size:L
            // equals Size:L;Color:Red.
            return other != null && other.Count == this.Count && this.Compare((IEnumerable<KeyValuePair<string, string>>)other);
        }

        public override string ToString()
        {
            // Output uses ASCII separators and trimmed parts, so full-width input is written back
            // in ASCII form.
            return string.Join(";", this.Select(p => p.Key + ":" + p.Value));
        }
    }
}
