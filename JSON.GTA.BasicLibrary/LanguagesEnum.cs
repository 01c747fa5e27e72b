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
    }
}
