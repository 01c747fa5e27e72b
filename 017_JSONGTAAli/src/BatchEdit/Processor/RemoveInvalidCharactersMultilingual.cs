/*
 * Cleans each selected locale entry of a multilingual subject down to single-byte characters while
 * keeping image URLs intact. Distinct src URLs are first swapped for numbered placeholders.
 * Chinese ideographs are removed, common full-width punctuation is turned into ASCII, and any
 * other character above 0xFF is dropped. The URLs are then put back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class RemoveInvalidCharactersMultilingual : SubjectMultilingual<string>
    {
        public override string DataTemplateKey
        {
            get { return "NullDataTemplate"; }
        }

        public override string Title
        {
            get { return lang.RemoveInvalidCharacters; }
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override string ConvertString(string value, string argument)
        {
            if (value == null)
            {
                // A null entry becomes the argument, which is an empty string by default.
                return argument;
            }

            Regex regImg = new Regex(@"<img.*?src=(['""])(.*?)\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            Regex regCH = new Regex(@"[一-龥]+", RegexOptions.Multiline | RegexOptions.Singleline);
            MatchCollection ms = regImg.Matches(value);
            int count = 0;
            List<string> list = new List<string>();
            foreach (Match m in ms)
            {
                // Each distinct non-blank URL gets the next number, so the first becomes
                // "[@#$%]0". string.Replace swaps it wherever it appears in the text, not only
                // inside the tag.
                if (!string.IsNullOrWhiteSpace(m.Groups[2].Value))         //去掉重复图片表格并不影响显示
                {
                    if (!list.Contains(m.Groups[2].Value))
                    {
                        value = value.Replace(m.Groups[2].Value, $"[@#$%]{count}");
                        list.Add(m.Groups[2].Value);
                        count++;
                    }
                }
            }
            // Removes runs of characters in the 一-龥 ideograph range; the placeholders are ASCII,
            // so they survive this step and the 0xFF filter.
            value = regCH.Replace(value, "");
            if (!string.IsNullOrWhiteSpace(value))
            {
                value = value.Replace("…", "...");              // 省略号
                value = value.Replace("，", ",");
                value = value.Replace("。", ".");
                value = value.Replace("、", ".");
                value = value.Replace("’", "'");
                value = value.Replace("–", "-");
                value = value.Replace("：", ":");
                value = value.Replace("　", " ");   // 全角空格
                Regex r = new Regex(@"[^\x00-\xff]");
                value = r.Replace(value, "");
                int x = 0;
                foreach (string i in list)
                {
                    // The \b after the number stops "[@#$%]1" from matching the start of
                    // "[@#$%]10". Placeholders are restored in the same order the URLs were
                    // listed.
                    Regex rImg = new Regex(@"\[@#\$%\]" + x + @"\b");
                    value = rImg.Replace(value, i);
                    x++;
                }
            }
            return value;
        }

        protected override KeyValuePair<ReadOnlyCollection<CommonModel>, string> Process(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, string argument)
        {
            return this.ConvertString(value, argument);
        }

    }
}
