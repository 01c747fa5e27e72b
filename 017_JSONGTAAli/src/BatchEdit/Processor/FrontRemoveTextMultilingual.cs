using System.Collections.Generic;
using System.Collections.ObjectModel;
using Info = JSON.GTA.BatchEditBase.TextProcessorByIgnoreCase.Info;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// When State is true, matching text is removed from the start of the value. When it is false,
    /// it is removed from the end.
    /// </summary>
    class FrontRemoveTextMultilingual : SubjectMultilingual<Info>
    {
        public bool State { get; set; }
        public FrontRemoveTextMultilingual(bool state)
        {
            this.State = state;
        }

        public override string Title {
            get
            {
                if (this.State)
                {
                    return "前面移除";
                }
                return "后面移除";
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                if (this.State)
                {
                    return "FrontRemoveTextProcessor";
                }
                return "BehindRemoveTextProcessor";
            }
        }

        protected override string ConvertString(string value, Info argument)
        {
            string result;

            if (this.State)
            {
                //前面移除
                if (argument != null && value != null && this.TryFrontRemoveText(value, argument.Text, argument.IgnoreCase, out result))
                {
                    return result;
                }
            }
            else
            {
                //后面移除
                if (argument != null && value != null && this.TryBehindRemoveText(value, argument.Text, argument.IgnoreCase, out result))
                {
                    return result;
                }
            }
            return value;
        }

        /// <summary>
        /// 前面移除
        /// </summary>
        protected virtual bool TryFrontRemoveText(string source, string findText, bool ignoreCase, out string target)
        {
            // The comparison is strictly greater-than, so text equal to the whole value is never
            // removed and the value never becomes empty. "abc" minus "abc" stays "abc", while
            // "abcd" minus front "ab" gives "cd". Only one occurrence is removed.
            if (source.Length > findText.Length)
            {
                if (string.Compare(source.Substring(0, findText.Length), findText, ignoreCase) == 0)
                {
                    target = source.Substring(findText.Length);
                    return true;
                }
            }
            target = string.Empty;
            return false;
        }

        /// <summary>
        /// 后面移除
        /// </summary>
        protected virtual bool TryBehindRemoveText(string source, string findText, bool ignoreCase, out string target)
        {
            if (source.Length > findText.Length)
            {
                // Compares the tail of the same length as findText. "abcd" minus back "cd" gives
                // "ab". As with front removal, the value must be strictly longer than findText.
                if (string.Compare(source.Substring(source.Length - findText.Length), findText, ignoreCase) == 0)
                {
                    target = source.Substring(0, source.Length - findText.Length);
                    return true;
                }
            }
            target = string.Empty;
            return false;
        }
        protected override KeyValuePair<ReadOnlyCollection<CommonModel>, string> Process(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, Info argument)
        {
            return this.ConvertString(value, argument);
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }
    }
}
