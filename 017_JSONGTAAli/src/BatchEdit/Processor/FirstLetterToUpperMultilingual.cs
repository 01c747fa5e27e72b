/*
 * Case-changing processor for multilingual subject text; the SubjectHandle given to the
 * constructor fixes both the Title and which rule ConvertString applies to each selected locale
 * entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class FirstLetterToUpperMultilingual : SubjectMultilingual<string>
    {
        public enum SubjectHandle : byte
        {
            FirstToUpper, FirstToLower, FirstLetterToUpper, ToLower, ToUpper
        }

        private readonly SubjectHandle _handle;
        public FirstLetterToUpperMultilingual(SubjectHandle handle)
        {
            this._handle = handle;
        }

        public override string DataTemplateKey
        {
            get { return "FirstLetterToUpperTextProcessor"; }
        }

        public override string Title
        {
            get
            {
                if (this._handle == SubjectHandle.FirstLetterToUpper)
                {
                    return "单词首字母大写";
                }
                else if (this._handle == SubjectHandle.ToLower)
                {
                    return "全部小写";
                }
                else if (this._handle == SubjectHandle.ToUpper)
                {
                    return "全部大写";
                }
                return "第一个字母大写";
            }
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        private static string OutPutMatch(Match match)
        {
            return match.Value.TrimStart().Substring(0, 1).ToUpper() + match.Value.TrimStart().Remove(0, 1);
        }
        protected override string ConvertString(string value, string argument)
        {
            // A null entry becomes the argument, which defaults to an empty string.
            if (value == null)
            {
                return argument;
            }

            if (this._handle == SubjectHandle.FirstLetterToUpper)
            {
                // Matches runs of lowercase ASCII letters or digits that form a whole
                // whitespace-separated token, so "hello big world" becomes "Hello Big World". A
                // single word with no whitespace is not matched, and neither is a token such as
                // "hello," that ends in a comma.
                Regex reg = new Regex(@"(?<=[\s])([a-z0-9]+)(?=[\s])|^([a-z0-9]+)(?=[\s])|(?<=[\s])([a-z0-9]+)$");
                return reg.Replace(value, OutPutMatch);                
            }
            else if (this._handle == SubjectHandle.ToLower)
            {
                return value.ToLower();
            }
            else if (this._handle == SubjectHandle.ToUpper)
            {
                return value.ToUpper();
            }
            // Every other handle value lands here: leading whitespace is dropped and the first
            // character is upper-cased, so "  abc" becomes "Abc". A blank value is returned as is,
            // because Substring(0, 1) would throw on an empty string.
            if (value.TrimStart().Length == 0)
            {
                return value;
            }
            return value.TrimStart().Substring(0, 1).ToUpper() + value.TrimStart().Remove(0, 1);
        }
        protected override KeyValuePair<ReadOnlyCollection<CommonModel>, string> Process(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, string argument)
        {
            return this.ConvertString(value, argument);
        }
    }
}
