/*
 * Classifies an image link. The constructor completes the string and parses it as an absolute URI;
 * a host containing alicdn.com marks it as a platform image and records its file name.
 */
namespace JSON.GTA.Ali.Entity
{
    using System;
    using JSON.GTA.Utilities;
    using System.IO;
    /// <summary>
    /// AliImageMap
    /// </summary>
    public class AliImageMap
    {
        /// <summary>
        /// AliImageMap
        /// </summary>
        /// <param name="uriString">uriString</param>
        public AliImageMap(string uriString)
        {
            this.UriString = uriString;
            this.IsSmtImage = false;
            Uri uri;
            // If parsing fails, Uri and FileName stay null and IsSmtImage stays false.
            if (Uri.TryCreate(uriString.CompletionUri(), UriKind.Absolute, out uri))
            {
                this.Uri = uri;
                // A case-insensitive substring test, so any host containing the text qualifies,
                // subdomains included.
                if (uri.Host.IndexOf("alicdn.com", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    this.IsSmtImage = true;
                    this.FileName = Path.GetFileName(uri.LocalPath);
                }
            }
            // Always false after construction; callers set IsImageBank themselves.
            this.IsImageBank = false;
        }
        /// <summary>
        /// 图片的连接地址。
        /// </summary>
        public string UriString { get; private set; }

        /// <summary>
        /// 图片的绝对连接地址
        /// </summary>
        public Uri Uri { get; private set; }

        /// <summary>
        /// 文件名。
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// 是否为速卖通的图片。
        /// </summary>
        public bool IsSmtImage { get; private set; }

        /// <summary>
        /// 是否为图片银行的图片
        /// </summary>
        public bool IsImageBank { get; set; }
    }
}
