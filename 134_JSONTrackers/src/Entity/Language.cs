/*
 * Describes a translation language by id, code and display name, and keeps a fixed static list of
 * the supported languages.
 */
using System;

namespace JSON.Trackers.Entity
{
    /// <summary>
    /// 语言翻译信息
    /// </summary>
    [Serializable]
    public class Language
    {
        /// <summary>
        /// Matches the code of the id 4 entry and the zh-CHS key in DateTimeHelper's extra formats.
        /// </summary>
        public const string ChineseCode = "zh-CHS"; // 中文简体

        #region 支持语言
        /// <summary>
        /// Each entry's Id equals its index in this array, so Instances[id] finds the entry for ids
        /// 0 to 37 as long as that order is kept. The readonly field only stops the array reference
        /// from being replaced; the entries and their public setters can still be changed.
        /// </summary>
        public static readonly Language[] Instances = new Language[]
            {
                new Language  (0   , ""      , "不翻译"),
                new Language  (1   , "ar"    , "阿拉伯语"),
                new Language  (2   , "bg"    , "保加利亚语"),
                new Language  (3   , "ca"    , "加泰罗尼亚语"),
                new Language  (4   , "zh-CHS", "中文简体"),
                new Language  (5   , "zh-CHT", "中文繁体"),
                new Language  (6   , "cs"    , "捷克语"),
                new Language  (7   , "da"    , "丹麦语"),
                new Language  (8   , "nl"    , "荷兰语"),
                new Language  (9   , "en"    , "英语"),
                new Language  (10  , "et"    , "爱沙尼亚语"),
                new Language  (11  , "fi"    , "芬兰语"),
                new Language  (12  , "fr"    , "法语"),
                new Language  (13  , "de"    , "德语"),
                new Language  (14  , "el"    , "希腊语"),
                new Language  (15  , "ht"    , "海地克里奥尔语"),
                new Language  (16  , "he"    , "希伯来语"),
                new Language  (17  , "hi"    , "印地语"),
                new Language  (18  , "hu"    , "匈牙利语"),
                new Language  (19  , "id"    , "印度尼西亚语"),
                new Language  (20  , "it"    , "意大利语"),
                new Language  (21  , "ja"    , "日语"),
                new Language  (22  , "ko"    , "韩语"),
                new Language  (23  , "lv"    , "拉脱维亚语"),
                new Language  (24  , "lt"    , "立陶宛语"),
                new Language  (25  , "no"    , "挪威语"),
                new Language  (26  , "pl"    , "波兰语"),
                new Language  (27  , "pt"    , "葡萄牙语"),
                new Language  (28  , "ro"    , "罗马尼亚语"),
                new Language  (29  , "ru"    , "俄语"),
                new Language  (30  , "sk"    , "斯洛伐克语"),
                new Language  (31  , "sl"    , "斯洛文尼亚语"),
                new Language  (32  , "es"    , "西班牙语"),
                new Language  (33  , "sv"    , "瑞典语"),
                new Language  (34  , "th"    , "泰语"),
                new Language  (35  , "tr"    , "土耳其语"),
                new Language  (36  , "uk"    , "乌克兰语"),
                new Language  (37  , "vi"    , "越南语")
            };
        #endregion

        /// <summary>
        /// Stores the three values as given. Nothing checks that the code is a valid culture name,
        /// although DateTimeHelper later passes it to CultureInfo.GetCultureInfo.
        /// </summary>
        public Language(int id, string code, string name)
        {
            this.Id = id;
            this.Code = code;
            this.Name = name;
        }

        public int Id { get; set; }
        /// <summary>
        /// Empty for the id 0 entry, and DateTimeHelper treats an empty code as en.
        /// </summary>
        public string Code { get; set; }
        public string Name { get; set; }
    }

}
