/*
 * Collects every validation message that an IDataErrorInfo object reports, one message per line.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA
{
    public static class ErrorDataInfoExt
    {
        /// <summary>
        /// 对象的全部验证错误：每个公共属性的 this[属性名]，非空的逐行连接；没有错误时为空字符串
        /// </summary>
        public static String GetError(this IDataErrorInfo value)
        {
            // Indexers and the Error property are skipped. The indexer is asked for each remaining
            // property name, and the messages keep reflection order.
            return String.Join(Environment.NewLine, value.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0 && p.Name != "Error")
                .Select(p => value[p.Name])
                .Where(e => !String.IsNullOrEmpty(e)));
        }
    }
}
