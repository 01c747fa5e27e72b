namespace JSON.GTA.Ali.Exceptions
{
    using HtmlAgilityPack;
    /// <summary>
    /// OSizeImageException
    /// </summary>
    public class OSizeImageException : JSON.GTA.Exceptions.NORSALIOException
    {
        /// <summary>
        /// OSizeImageException
        /// </summary>
        /// <param name="url">url</param>
        public OSizeImageException(string url)
        {
            // Only the image address is kept. Callers read Url, because Message gives empty text.
            Url = url;
        }
        /// <summary>
        /// Message
        /// </summary>
        public override string Message
        {   
            get
            {
                return "";
            }
        }
        /// <summary>
        /// Url
        /// </summary>
        public string Url { get; set; }
    }
}
