namespace JSON.GTA.Ext
{
    /// <summary>
    /// Helper.AccessApi 的请求方式（其 requestType 参数取这些文字）
    /// </summary>
    public static class HttpMethod
    {
        public const string Get = "Get";
        public const string Post = "Post";
    }
}
