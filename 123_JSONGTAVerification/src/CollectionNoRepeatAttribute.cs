/*
 * Rejects a list in which two elements have the same value for the property named by
 * KeyPropertyName, comparing the values as strings, with case ignored when IgnoreCase is true.
 * Values that are not an IList pass. Every pair of elements is compared, so the work grows with
 * the square of the list length. The first duplicate found sets the result, built from
 * ErrorMessageString formatted with that value. IsValid does not call the base override, so
 * elements are not validated one by one here.
 */
namespace JSON.GTA.Verification
{
    using System.Collections;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// 提供集合属性不重复验证
    /// </summary>
    public class CollectionNoRepeatAttribute : ValidateCollectionAttribute
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="keyPropertyName">用于验证的属性名称。</param>
        public CollectionNoRepeatAttribute(string keyPropertyName)
        {
            this.KeyPropertyName = keyPropertyName;
        }

        /// <summary>
        /// 获取或设置属性名称。
        /// </summary>
        public string KeyPropertyName { get; set; }

        /// <summary>
        /// 获取或设置一个值，用于表示是否忽略大小写，true表示忽略大小写，否则不忽略。
        /// </summary>
        public bool IgnoreCase { get; set; }

        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值。</param>
        /// <param name="validationContext">校验上下文。</param>
        /// <returns>验证结果。</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            CompositeValidationResult results = null;
            IList listvalue = value as IList;
            if (listvalue != null)
            {
                PropertyInfo prop = null;
                for (int i = 0; i < listvalue.Count; i++)
                {
                    // The PropertyInfo is resolved once, from the first element, and reused for
                    // every later element.
                    if (prop == null)
                    //确保只用获取一次属性
                    {
                        prop = listvalue[i].GetType().GetProperty(this.KeyPropertyName);
                    }

                    object val1 = prop.GetValue(listvalue[i], null);
                    // Elements whose key is null are never reported as duplicates, on either side
                    // of a comparison.
                    if (val1 == null)
                    {
                        continue;
                    }
                    for (int k = i + 1; k < listvalue.Count; k++)
                    {
                        object val2 = prop.GetValue(listvalue[k], null);
                        if (val2 == null)
                        {
                            continue;
                        }
                        // With IgnoreCase true, "ABC" and "abc" compare as 0 and count as
                        // duplicates.
                        if (string.Compare(val1.ToString(), val2.ToString(), this.IgnoreCase) == 0)
                        {
                            // Once a result exists, a later match only stops the inner loop, so
                            // the message keeps the first duplicate value. For example, keys A, B,
                            // A, B yield a message formatted with A.
                            if (results != null)
                            {
                                break;
                            }

                            results = new CompositeValidationResult(string.Format(this.ErrorMessageString, val1));
                            break;
                        }
                    }
                }
            }

            if (results != null)
            {
                return results;
            }

            return ValidationResult.Success;
        }
    }
}
