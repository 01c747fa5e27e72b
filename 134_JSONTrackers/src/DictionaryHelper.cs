using System;
using System.Collections.Generic;

namespace JSON.Trackers
{
    /// <summary>
    /// Typed TryGetValue overloads that let a dictionary read be combined with as / ??.
    /// </summary>
    static class DictionaryHelper
    {
        // 暂时不认为会有重载，添加此扩展方法，便于在使用时与 as / ?? 配合
        /// <summary>
        /// 尝试以指定 key 从字典中获取 value2 类型的 value
        ///  - 成功则返回 value2
        ///  - 失败或转换错误返回 null
        /// </summary>
        /// <typeparam name="Key"></typeparam>
        /// <typeparam name="Value"></typeparam>
        /// <typeparam name="Value2"></typeparam>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool TryGetValue<Key, Value, Value2>(this Dictionary<Key, Value> dict, Key key, out Value2 value)
            where Value2 : class
        {
            Value result;

            // A key that is present but holds a value of another type, or null, counts as a
            // failure.
            if (dict.TryGetValue(key, out result) && result is Value2)
            {
                value = result as Value2;
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// 尝试以指定 key 从字典中获取 int 类型的 value
        ///  - 成功则返回 int
        ///  - 失败或转换错误返回 默认值 0
        /// </summary>
        /// <typeparam name="Key"></typeparam>
        /// <typeparam name="Value"></typeparam>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool TryGetValue<Key, Value>(this Dictionary<Key, Value> dict, Key key, out int value)
        {
            Value result;

            // The value must already be a boxed int; other numeric types such as long or a numeric
            // string are rejected, not converted.
            if (dict.TryGetValue(key, out result) && result is int)
            {
                value = Convert.ToInt32(result);
                return true;
            }

            value = 0;
            return false;
        }
    }
}
