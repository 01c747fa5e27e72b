/*
 * Cleans the HTML text of a list of detail entries in place, in one of two modes fixed at
 * construction. In the flag-on mode, each distinct img src is first hidden behind a numbered
 * placeholder. Then CJK runs are stripped, common full-width punctuation is mapped to ASCII, every
 * remaining character above U+00FF is removed, and the hidden sources are put back. In the
 * flag-off mode, inline style attributes and script elements are deleted. Only
 * ProductDetailNewForHtml entries are touched, and the same list object is returned.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class RemoveHtmlCharactersProcessor : DetailMultilingual<string>
    {

        /// <summary>
        /// Chooses both the cleaning path that Convert runs and the Title shown for the processor.
        /// </summary>
        private  bool Isxxx;
        public RemoveHtmlCharactersProcessor(bool isxxx)
        {
            this.Isxxx = isxxx;
        }
        public override string DataTemplateKey
        {
            get { return "NullDataTemplate"; }
        }

        public override string Title
        {
            get
            {

               if (this.Isxxx)
                {
                    return "去除无效字符";
                }
               else
                {
                    return "去除无效Html代码";
                }
                    
            }
        }

        /// <summary>
        /// The processor takes no user input, and Convert never reads the argument.
        /// </summary>
        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected  override List<ProductDetailNew> Convert(List<ProductDetailNew> value, string argument)
        {
            if (Isxxx)
            {
                if (value.IsEmptyAndGreaterThanZero())
                {
                    foreach (ProductDetailNew i in value)
                    {
                        ProductDetailNewForHtml pro = i as ProductDetailNewForHtml;
                        if (pro == null)
                            continue;
                        // Group 2 lazily captures the src value between matching quotes, because
                        // group 1 is back-referenced to close the attribute.
                        Regex reForIMG = new Regex(@"<img.*?src=(['""])(.*?)\1.*?>", RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        // [一-龥] covers U+4E00 to U+9FA5, the CJK unified ideographs.
                        Regex rechinaUrl = new Regex(@"[一-龥]+", RegexOptions.Multiline | RegexOptions.Singleline);
                        MatchCollection mToHtmlCollection = reForIMG.Matches(pro.Contents);
                        int imgnum = 0;
                        List<string> imgStr = new List<string>();
                        foreach (Match mchar1 in mToHtmlCollection)
                        {
                            // Each distinct non-blank src is replaced everywhere in Contents by
                            // "[@#$%]" plus a running index, so the CJK and Latin-1 filters below
                            // cannot alter it; for example, a.jpg and b.jpg become [@#$%]0 and
                            // [@#$%]1.
                            if (!string.IsNullOrWhiteSpace(mchar1.Groups[2].Value) && !imgStr.Contains(mchar1.Groups[2].Value))
                            {
                                pro.Contents = pro.Contents.Replace(mchar1.Groups[2].Value, "[@#$%]" + imgnum);
                                imgStr.Add(mchar1.Groups[2].Value);
                                imgnum++;
                            }
                        }
                        pro.Contents = rechinaUrl.Replace(pro.Contents, "");

                        if (!string.IsNullOrWhiteSpace(pro.Contents))
                        {
                            // Punctuation is mapped before the Latin-1 filter so these characters
                            // survive as ASCII instead of being deleted.
                            pro.Contents = pro.Contents.Replace("…", "...");
                            pro.Contents = pro.Contents.Replace("，", ",");
                            pro.Contents = pro.Contents.Replace("。", ".");
                            pro.Contents = pro.Contents.Replace("、", ".");
                            pro.Contents = pro.Contents.Replace("’", "'");
                            pro.Contents = pro.Contents.Replace("–", "-");
                            pro.Contents = pro.Contents.Replace("：", ":");
                            pro.Contents = pro.Contents.Replace("　", " ");

                            // Drops every character outside U+0000 to U+00FF that the mapping
                            // above did not convert.
                            Regex rech = new Regex("[^\x00-\xFF]");
                            pro.Contents = rech.Replace(pro.Contents, "");
                            int imgnum1 = 0;
                            foreach (string imgstr in imgStr)
                            {
                                // The trailing \b stops placeholder 1 from matching inside
                                // [@#$%]10; the indexes follow imgStr order, so each source
                                // returns to its own slot.
                                Regex re2 = new Regex(@"\[@#\$%\]" + imgnum1 + @"\b");
                                pro.Contents = re2.Replace(pro.Contents, imgstr);
                                imgnum1++;
                            }
                        }

                    }
                }
                return value;

            }
            else
            {
                if ((value != null && value.Count > 0))
                {

                    foreach (ProductDetailNew i in value)
                    {
                        // Removes double-quoted style attributes and script elements, ignoring
                        // case; all other entry types pass through unchanged.
                        if (i is ProductDetailNewForHtml)
                        {
                            (i as ProductDetailNewForHtml).Contents= Regex.Replace((i as ProductDetailNewForHtml).Contents, @"style=""[^""]+""", "", RegexOptions.IgnoreCase);
                            (i as ProductDetailNewForHtml).Contents = Regex.Replace((i as ProductDetailNewForHtml).Contents, @"<script[^>] *?>.*?</script>", "", RegexOptions.IgnoreCase);
                        }
                     
                       
                    }
                }
                return value;
            }

        }

        /// <summary>
        /// The argument is passed on untouched to the Convert overload that takes the locale pair.
        /// </summary>
        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, string argument)
        {
            return Convert(value, argument);
        }

       
    }
}
