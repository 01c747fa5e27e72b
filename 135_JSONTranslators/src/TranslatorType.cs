namespace JSON.Translators
{
    /// <summary>
    /// 翻译服务
    /// </summary>
    public enum TranslatorType
    {
        /// <summary>
        /// 默认（由程序选择）
        /// </summary>
        Default,
        YouDao,
        Google,
        Aliyun,
        Ali
    }
}
