/*
 * Checks that a collection's element count lies within the inclusive range MinCount to MaxCount,
 * and treats a null value as empty. For a type implementing the generic ICollection interface, the
 * count is read by reflection from a public Count property, or from Length if Count is absent. A
 * type implementing the non-generic ICollection then has its count read directly, replacing the
 * reflected value. A value matching neither interface keeps a count of 0.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.Collections;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// 集合元素数量范围验证条件
    /// </summary>
    public class CollectionCountRangeAttribute : ValidationAttribute
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="minCount">最小数目</param>
        /// <param name="maxCount">最大数目</param>
        public CollectionCountRangeAttribute(uint minCount, uint maxCount)
        {
            this.MinCount = minCount;
            this.MaxCount = maxCount;
        }

        /// <summary>
        /// 验证的重写方法，进行数据验证
        /// </summary>
        /// <returns>布尔值，是否验证通过</returns>
        /// <param name="value">要被验证的具体数据</param>
        public override bool IsValid(object value)
        {
            if (value == null)
            {
                // With no collection at all, the result depends only on whether a minimum above
                // zero was demanded.
                if (this.MinCount > 0)
                {//没有元素的情况下 判断是否是最小值大于0
                    return false;
                }
                else
                {
                    return true;
                }
            }
            int valueCount = 0;
            //e.g. List<int> int 实现了接口 ICollection 泛型接口
            if (value.GetType().GetInterface("ICollection`1") != null)
            {
                // Count is looked up first and Length only as a fallback; if neither exists, or
                // the getter returns null, validation fails instead of assuming zero.
                PropertyInfo countOrLengthProp = value.GetType().GetProperty("Count");
                if (countOrLengthProp == null)
                {
                    countOrLengthProp = value.GetType().GetProperty("Length");
                    if (countOrLengthProp == null)
                    {
                        return false;
                    }
                }
                object countValue = countOrLengthProp.GetValue(value, null);
                if (countValue == null)
                {
                    return false;
                }
                // Convert.ToInt32 accepts whichever numeric type the reflected getter returns.
                valueCount = Convert.ToInt32(countValue);
            }
            //实现了接口ICollection 非泛型接口
            if (value is ICollection)
            {
                ICollection colls = value as ICollection;
                valueCount = colls.Count;
            }
            // The int count is compared with uint bounds, so both sides are widened to long. For
            // example, 3 elements with range 1 to 5 pass and 6 elements fail.
            if (valueCount < this.MinCount)
            {
                return false;
            }
            if (valueCount > this.MaxCount)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取或设置集合最大长度。
        /// </summary>
        public uint MaxCount { get; set; }

        /// <summary>
        /// 获取或设置集合最小长度。
        /// </summary>
        public uint MinCount { get; set; }
    }
}
