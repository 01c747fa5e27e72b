/*
 * Lists the languages used for translation and multilingual content; None is 0 and is the default
 * value. Values follow declaration order, so inserting a member renumbers those after it. Renaming
 * one breaks parsing of names already stored.
 */
namespace JSON.GTA.BasicLibrary
{
    /// <summary>
    /// 翻译与多语言内容使用的语言。一种语言只有一个名字（名字会经 ToString/Enum.Parse 往返）。
    /// </summary>
    public enum LanguagesEnum
    {
        None = 0,
        /// <summary>
        /// 自动检测
        /// </summary>
        Auto,
        /// <summary>
        /// 全部
        /// </summary>
        All,
        Chinese,
        LanguageTraditionalChinese,
        English,
        German,
        Spanish,
        Italian,
        French,
        Russian,
        Portugese,
        Dutch,
        Polish,
        Indonesian,
        Japanese,
        Korean,
        Arabic,
        Thai,
        Turkish,
        Vietnamese,
        Hebrew,
        Cestina,
        Dansk,
        Filipino,
        Magyar,
        Norsk,
        Romana,
        Svenska,
        /// <summary>
        /// 中转语种：含非英文字符的英文标题先译为它，再由它译为各语种（017 批量翻译 TranslationMultilingualProcessor）；
        /// 翻译服务没有对应语种，按自动检测处理
        /// </summary>
        Over,
    }
}
