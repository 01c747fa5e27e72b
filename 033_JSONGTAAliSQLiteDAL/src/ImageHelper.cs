/*
 * Converts image references between absolute paths under the shop's local image folder and paths
 * relative to that folder. It also applies the conversion to every img src in an HTML detail text.
 * The folder is fixed per instance in the constructor. GetRelativePath strips the folder prefix
 * when present, GetAbsolutePath adds it back for references without a colon, and
 * ProccessDetailImage picks one of the two for each image.
 */
using System;
using System.IO;
using HtmlAgilityPack;
using JSON.GTA.Entity;
using System.Web;

namespace JSON.GTA.Ali.SQLiteDAL
{
    internal class ImageHelper
    {
        private readonly string _imageLocalPath;

        public ImageHelper(ONLINE_SHOP currentShop)
        {
            var path = currentShop.GetImagePath();
            // The trailing backslash makes the prefix comparison in GetRelativePath match whole
            // folder names, and makes the stripped result start without a separator.
            if (path[path.Length - 1] != '\\')
                path += '\\';
            _imageLocalPath = path;
        }

        public string GetRelativePath(string imageUrl)
        {
            if (string.IsNullOrWhiteSpace(imageUrl))
                return string.Empty;

            imageUrl = imageUrl.Trim();
            Uri localUri;
            // Only absolute file URIs whose local path is longer than the image folder and starts
            // with it (compared case-insensitively) are shortened. With folder C:\Img\, the value
            // C:\Img\a\b.jpg becomes a\b.jpg. Web addresses and files elsewhere come back trimmed
            // but otherwise unchanged.
            if (Uri.TryCreate(imageUrl, UriKind.Absolute, out localUri) &&
                localUri.IsFile && localUri.LocalPath.Length > _imageLocalPath.Length &&
                string.Compare(_imageLocalPath, localUri.LocalPath.Substring(0, _imageLocalPath.Length), true) == 0)
                return localUri.LocalPath.Substring(_imageLocalPath.Length);
            else
                return imageUrl;
        }

        public string GetAbsolutePath(string imageUri)
        {
            if (string.IsNullOrWhiteSpace(imageUri))
                return string.Empty;

            string path;
            // A colon marks a drive letter or a scheme such as http:, so those values are returned
            // as they are. Anything else is joined onto the image folder.
            if (imageUri.IndexOf(':') == -1)
            {
                try
                {
                    path = Path.Combine(_imageLocalPath, imageUri);
                }
                catch
                {
                    // If Path.Combine rejects the value, the reference is returned unchanged.
                    path = imageUri;
                }
            }
            else
                return imageUri;
            return path;
        }

        public string ProccessDetailImage(string detail, bool IsAbsolute)
        {
            if (!string.IsNullOrWhiteSpace(detail))
            {
                var html = new HtmlDocument();
                html.LoadHtml(detail);
                var imgNodes = html.DocumentNode.SelectNodes("//img");
                if (imgNodes != null)
                {
                    foreach (var imgNode in imgNodes)
                    {
                        // The src is HTML-decoded before conversion and encoded again when written
                        // back.
                        var imgUri = HttpUtility.HtmlDecode(imgNode.GetAttributeValue("src", string.Empty));
                        if (!string.IsNullOrWhiteSpace(imgUri))
                        {
                            if (IsAbsolute)
                                imgUri = GetAbsolutePath(imgUri);
                            else
                                imgUri = GetRelativePath(imgUri);
                            imgNode.SetAttributeValue("src", HttpUtility.HtmlEncode(imgUri));
                        }
                    }
                    // The document is re-serialised only when it has img nodes; otherwise the
                    // original text is returned as is.
                    return html.DocumentNode.InnerHtml;
                }
            }
            return detail;
        }
    }
}
