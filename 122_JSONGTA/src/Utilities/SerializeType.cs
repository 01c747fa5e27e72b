namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 序列化方式（大写的名称与较早的名称指同一方式）
    /// </summary>
    public enum SerializeType
    {
        /// <summary>
        /// XmlSerializer
        /// </summary>
        Xml,
        /// <summary>
        /// BinaryFormatter
        /// </summary>
        Binary,
        /// <summary>
        /// DataContractJsonSerializer
        /// </summary>
        Json,
        /// <summary>
        /// Json.NET 文本
        /// </summary>
        JsonString,
        /// <summary>
        /// 设置文件（Json.NET 文本）
        /// </summary>
        ForSetting,
        XML = Xml,
        JSON = Json,
        Binarry = Binary,
        JSONSerializer = JsonString,
    }
}
