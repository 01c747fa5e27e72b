/*
 * Reports a logistics order that contains prohibited words: the constructor stores a non-empty
 * ProhibitedInfo array, and Message rebuilds readable text from that array on every read.
 */
using System;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 当物流单中包含违禁词时引发的异常
    /// </summary>
    public class ProhibitedException : Exception
    {
        /// <summary>
        /// 当物流单中包含违禁词时引发的异常
        /// </summary>
        /// <param name="details">违禁词</param>
        public ProhibitedException(ProhibitedInfo[] details)
        {
            // Null and an empty array both throw ArgumentNullException, so Details always holds at
            // least one entry for Message to format.
            if (details == null || details.Length < 1)
                throw new ArgumentNullException("details");//参数不能为空

            Details = details;
        }
        /// <summary>
        /// 获取异常的错误信息。
        /// </summary>
        public override string Message
        {
            get
            {
                // Each detail becomes one line, with its types quoted and joined by "、"; a detail
                // with two types reads “A”、“B” at the end of its line.
                return string.Join(Environment.NewLine, Details.Select(i => string.Format("“{0}”中包含违禁词“{1}”,违禁词的类型：{2}"
                    , i.Kind.GetDisplayName(), i.PrimaryWord, string.Join("、", i.Types.Select(t => "“" + t.GetDisplayName() + "”")))));
            }
        }

        /// <summary>
        /// 获取存在的问题
        /// </summary>
        public ProhibitedInfo[] Details { get; private set; }
    }
}
