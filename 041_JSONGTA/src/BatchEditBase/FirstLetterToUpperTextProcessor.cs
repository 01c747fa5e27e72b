/*
 * Changes the letter case of each value in a mode fixed at construction. The modes are: capitalise
 * each whole lowercase word, lowercase everything, uppercase everything, or capitalise only the
 * first character. _handle selects both the title and the branch taken in Process. The argument is
 * only returned for a null value.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 首单词字母大写，每个单词首字母大写，全部字母大写
    /// </summary>
    public class FirstLetterToUpperTextProcessor : TextProcessorBase<string>
    {
        public enum SubjectHandle : byte
        {
            //首单词大写
            FirstToUpper,
            //首单词小写
            FirstToLower,
            //每个单词首字母大写
            FirstLetterToUpper,
            //所有单词小写
            ToLower,
            //所有单词大写
            ToUpper
        }
        private readonly SubjectHandle _handle;
        public FirstLetterToUpperTextProcessor(bool isMultiline, SubjectHandle handle)
            : base(isMultiline)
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
                if (_handle == SubjectHandle.FirstLetterToUpper) return lang.FirstLetterToUpperTextTitle;//每个单词首字母大写;
                else if (_handle == SubjectHandle.ToLower) return lang.FirstLetterToLowerTextTitle;//转换成小写;
                else if (_handle == SubjectHandle.ToUpper) return "全部大写";//转换成大写;
                else return lang.FirstToUpperTextTitle;//首单词大写(老规则);
            }
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        /// <summary>
        /// Uppercases the first character of a matched word and keeps the rest. Matches never begin
        /// with whitespace, so TrimStart changes nothing here.
        /// </summary>
        private static string OutPutMatch(Match match)
        {
            return match.Value.TrimStart().Substring(0, 1).ToUpper() + match.Value.TrimStart().Remove(0, 1);
        }
        protected override string Process(string value, string argument)
        {
            if (value == null) return argument;
            if (_handle == SubjectHandle.FirstLetterToUpper)
            {
                // Matches a run of lowercase ASCII letters and digits only when it forms a whole
                // whitespace-delimited token with whitespace on at least one side. "hello world"
                // becomes "Hello World", but a lone "hello", or a token like "hello," or "iPhone",
                // is left alone.
                var reg = new Regex(@"(?<=[\s])([a-z0-9]+)(?=[\s])|^([a-z0-9]+)(?=[\s])|(?<=[\s])([a-z0-9]+)$");
                return reg.Replace(value, new MatchEvaluator(OutPutMatch));
            }
            else if(_handle == SubjectHandle.ToLower)
            {
              return value.ToLower();
            }
            else if(_handle == SubjectHandle.ToUpper)
            {
                return value.ToUpper();
            }
            // The remaining modes reach this point. Blank values are returned as is; otherwise
            // leading whitespace is dropped and the first character is uppercased, so "  abc def"
            // becomes "Abc def".
            if (string.IsNullOrWhiteSpace(value)) return value;
            return value.TrimStart().Substring(0, 1).ToUpper() + value.TrimStart().Remove(0, 1);
        }
    }
}
