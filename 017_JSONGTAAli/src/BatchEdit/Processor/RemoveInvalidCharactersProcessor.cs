/*
 * Applies to one string the same image-safe cleanup as the flag-on mode of
 * RemoveHtmlCharactersProcessor. Each distinct img src is masked with an indexed placeholder. CJK
 * runs are then removed, full-width punctuation is mapped to ASCII, and characters above U+00FF
 * are deleted. Finally the original sources are restored. The processor asks for no input, so the
 * argument is empty by default.
 */
using JSON.GTA.BatchEditBase;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    public class RemoveInvalidCharactersProcessor : TextProcessorBase<string>
    {
        /// <summary>
        /// isMultiline is handed straight to TextProcessorBase.
        /// </summary>
        public RemoveInvalidCharactersProcessor(bool isMultiline)
            : base(isMultiline)
        {

        }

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

        /// <summary>
        /// A null value yields the argument, which is empty by default, and no cleanup runs.
        /// </summary>
        protected override string Process(string value, string argument)
        {
            if (value == null)
                return argument;
            //处理img里面包含中文，导致图片下载不下来
            Regex reForIMG = new Regex(@"<img.*?src=(['""])(.*?)\1.*?>", RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            Regex rechinaUrl = new Regex(@"[一-龥]+", RegexOptions.Multiline | RegexOptions.Singleline);
            MatchCollection mToHtmlCollection = reForIMG.Matches(value);
            int imgnum = 0;
            List<string> imgStr = new List<string>();
            foreach (Match mchar1 in mToHtmlCollection)
            {
                // Blank or repeated sources get no new index; for example, three img tags pointing
                // at two URLs produce placeholders 0 and 1.
                if (!string.IsNullOrWhiteSpace(mchar1.Groups[2].Value) && !imgStr.Contains(mchar1.Groups[2].Value))
                {
                    value = value.Replace(mchar1.Groups[2].Value, "[@#$%]" + imgnum);
                    imgStr.Add(mchar1.Groups[2].Value);
                    imgnum++;
                }
            }



            // Runs after masking, so CJK text inside image URLs is kept.
            value = rechinaUrl.Replace(value, "");

            if (!string.IsNullOrWhiteSpace(value))
            {
                // Mapping happens before the Latin-1 filter below, or these characters would
                // simply be deleted.
                value = value.Replace("…", "...");
                value = value.Replace("，", ",");
                value = value.Replace("。", ".");
                value = value.Replace("、", ".");
                value = value.Replace("’", "'");
                value = value.Replace("–", "-");
                value = value.Replace("：", ":");
                value = value.Replace("　", " ");

                Regex rech = new Regex("[^\x00-\xFF]");
                value = rech.Replace(value, "");




                int imgnum1 = 0;
                foreach (string imgstr in imgStr)
                {
                    // \b keeps index 1 from matching the start of index 10.
                    Regex re2 = new Regex(@"\[@#\$%\]" + imgnum1 + @"\b");
                    value = re2.Replace(value, imgstr);
                    imgnum1++;
                }
            }

            return value;
        }
    }
}
