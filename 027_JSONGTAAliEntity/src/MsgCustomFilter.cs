/*
 * Stores a user-defined message filter (states, content keywords with match options, length
 * bounds) and renders it as a readable multi-line description. MsgRelationResult.Filter applies
 * these same fields to a conversation.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 消息自定义筛选条件
    /// </summary>
    public class MsgCustomFilter
    {
        /// <summary>
        /// 消息状态
        /// </summary>
        public List<MsgCategoryState> Status { get; set; }

        /// <summary>
        /// 筛选条件标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 消息内容关键字
        /// </summary>
        public List<string> Contents { get; set; }

        /// <summary>
        /// 消息内容条件
        /// </summary>
        public FilterConditionKinds IsConditionKinds { get; set; }

        /// <summary>
        /// 全字匹配
        /// </summary>
        public bool FullWord { get; set; }

        /// <summary>
        /// 忽略大小写
        /// </summary>
        public bool IgnoreCase { get; set; }

        /// <summary>
        /// 最长长度
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// 最短长度
        /// </summary>
        public int MinLength { get; set; }

        /// <summary>
        /// 获取消息自定义筛选条件的说明
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            //状态
            if (Status != null && Status.Count > 0)
            {
                sb.Append("消息状态包括(" + string.Join(",", Status.Select(m => DisplayHelper.GetDisplayName(m)).ToList()) + ")" + Environment.NewLine);
            }
            if (Contents != null && Contents.Count > 0)
            {
                // The display name of IsConditionKinds is inserted before the comma-joined
                // keywords.
                sb.Append("消息内容" + DisplayHelper.GetDisplayName(IsConditionKinds) + "(" + string.Join(",", Contents) + ")" + Environment.NewLine);
            }
            // Equal non-zero bounds collapse into one exact-length line with a new line on each
            // side. For example, Min 5 and Max 5 give one line, Min 3 and Max 10 give two lines,
            // and both 0 give none.
            if (MaxLength != 0 && MaxLength == MinLength)
            {
                sb.Append(string.Format("{0}消息内容长度为{1}{0}", Environment.NewLine, MaxLength));
            }
            else
            {
                // Each bound is described only when positive, so 0 means that side is unset.
                if (MinLength > 0)
                {
                    sb.Append(string.Format("消息内容大于{0}个字符{1}", MinLength, Environment.NewLine));
                }
                if (MaxLength > 0)
                {
                    sb.Append(string.Format("消息内容小于{0}个字符{1}", MaxLength, Environment.NewLine));
                }
            }


            // An empty filter, with no states, no keywords and both lengths 0, yields an empty
            // string.
            return sb.ToString();
        }
    }
}
