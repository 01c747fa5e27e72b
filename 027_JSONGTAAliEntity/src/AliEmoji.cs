/*
 * Describes one emoticon by its shortcut, meaning and image location. It is marked for
 * DataContract serialization, so only the three DataMember properties are written.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Ali.Entity
{
    [DataContract]
    public class AliEmoji
    {
        public AliEmoji(string shortCut, string meaning, string originalFile)
        {
            ShortCut = shortCut;
            Meaning = meaning;
            // The file name is appended to a fixed CDN folder URL, so OriginalFile holds a full
            // address rather than the bare name passed in.
            OriginalFile = "http://ae01.alicdn.com/wimg/common/single/emotions/" + originalFile; 
        }

        /// <summary>
        /// 表情快捷键
        /// </summary>
        [DataMember]
        public string ShortCut { get; set; }

        /// <summary>
        /// 表情代表的含义
        /// </summary>
        [DataMember]
        public string Meaning { get; set; }

        /// <summary>
        /// 表情的图片文件名称
        /// </summary>
        [DataMember]
        public string OriginalFile { get; set; }
    }
}
