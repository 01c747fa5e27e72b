/*
 * Converts, resizes, crops and downloads images with System.Drawing, and draws product attributes
 * into a table picture. Almost every path that encodes an image first flattens it onto a white
 * bitmap through SetImageBackground, so transparent areas come out white. The byte and file
 * conversions all funnel into ConvertImageFormatTo(byte[], ImageFormat), and the resize helpers
 * pick a resizer through CreateResize. Network reads go through DownloadImage, which BatchDownload
 * and GetImageSize build on, and BatchDownload reports each address as a DownloadItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;

using System.Drawing;
using System.Drawing.Imaging;
using JSON.GTA.Utilities.ImageCore;
using Microsoft.Win32;

namespace JSON.GTA.Utilities
{
    public static class ImageUtility
    {

        #region convert
        /// <summary>
        /// 转换图片为jpg格式
        /// </summary>
        /// <param name="sourceFileName">源文件</param>
        /// <param name="targetFileName">目标文件</param>
        /// <returns><c>true</c>.表示操作成功<c>false</c>.表示操作失败</returns>
        public static bool TryConvertToJPG(string sourceFileName, string targetFileName)
        {
            // Any failure, from reading the source, decoding, encoding or writing the target, is
            // swallowed and reported as false.
            try
            {
                byte[] buffers = ConvertImageFormatTo(File.ReadAllBytes(sourceFileName), ImageFormat.Jpeg);
                File.WriteAllBytes(targetFileName, buffers);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static byte[] ConvertToJPG(this byte[] source)
        {
            return ConvertImageFormatTo(source, ImageFormat.Jpeg);
        }

        public static byte[] ConvertImageFormatTo(string fileName, ImageFormat imgFormat)
        {
            byte[] buffers = File.ReadAllBytes(fileName);
            return ConvertImageFormatTo(buffers, imgFormat);
        }

        public static byte[] ConvertImageFormatTo(byte[] source, ImageFormat imgFormat)
        {   
            // The bytes are sniffed for their real type, so a file already in the requested format
            // is returned as the same array, not re-encoded. A type GetFormate does not map gives
            // null, which never equals a real format and so always forces a conversion.
            if (imgFormat != GetFormate(FileUtility.GetFileType(source)))
            {
                using (Stream stream = new MemoryStream(source))
                {
                    using (var bitmap = new System.Drawing.Bitmap(stream))
                    {
                        // The decoded bitmap is redrawn on white and encoded in the requested
                        // format; the result is a fresh array.
                        return ConvertImageFormat(bitmap, imgFormat);
                    }

                }
            }
            else
            {
                return source;
            }
        }

        private static byte[] ConvertImageFormat(Image source, ImageFormat imageFormat)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                // The white copy is a new bitmap owned here, so it is disposed after saving. The
                // caller's image is left open.
                using (var newSource = source.SetImageBackground(Color.White))
                {
                    newSource.Save(ms, imageFormat);
                    return ms.ToArray();
                }
            }
        }

        public static Bitmap SetImageBackground(this Image source, Color color)
        {
            // The new bitmap has the source's size. It is filled with the colour first and the
            // image drawn over it, so only see-through pixels show the colour. The caller owns and
            // must dispose the returned bitmap.
            var bitmap = new Bitmap(source.Width, source.Height);
            using (var grapgics = Graphics.FromImage(bitmap))
            {
                using (Brush brush = new SolidBrush(color))
                {
                    grapgics.FillRectangle(brush, 0, 0, source.Width, source.Height);
                    grapgics.DrawImage(source, 0, 0, source.Width, source.Height);
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Only GIF, bmp, JPG and PNG are mapped; every other FileType yields null.
        /// </summary>
        public static ImageFormat GetFormate(FileType ftype)
        {
            if (ftype == FileType.GIF) return ImageFormat.Gif;
            if (ftype == FileType.bmp) return ImageFormat.Bmp;
            if (ftype == FileType.JPG) return ImageFormat.Jpeg;
            if (ftype == FileType.PNG) return ImageFormat.Png;
            return null;
        }

        public static byte[] ConvertImageFormatTo(byte[] source, FileType fileType)
        {
            return ConvertImageFormatTo(source, GetFormate(fileType));
        }

        public static byte[] ConvertImageFormatTo(string fileName, FileType fileType)
        {
            return ConvertImageFormatTo(fileName, GetFormate(fileType));
        }

        public static void ConvertImageFormatTo(string sourceFile, string destFile, ImageFormat imgFormat)
        {
            byte[] buffers = ConvertImageFormatTo(sourceFile, imgFormat);
            FileUtility.BytesToFile(buffers, destFile);
        }

        public static Image GetImage(string filePath)
        {
            if (File.Exists(filePath))
            {
                // The file is read fully into memory, so the file is not held open while the
                // returned Image lives. A missing file gives null, not an exception.
                Stream stream = new MemoryStream(File.ReadAllBytes(filePath), false);
                return Image.FromStream(stream);
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region resize
        private static Image Resize(Image sourceImage, ZoomMode mode, dynamic value)
        {
            // The resized bitmap is flattened onto white and passed through a JPEG encoding, so
            // the returned Image holds JPEG-decoded pixels.
            IResize resizer = CreateResize(mode, value);
            using (Bitmap image = resizer.Resize(sourceImage))
            {
                using (Image newSource = image.SetImageBackground(Color.White))
                {
                    Stream ms = new MemoryStream();
                    newSource.Save(ms, ImageFormat.Jpeg);
                    return Image.FromStream(ms);
                }
            }
        }

        public static void Resize(string sourceFileName, string targetFileName, ZoomMode zoomMode, dynamic value)
        {
            // The public overload always writes JPEG, whatever the target file's extension says.
            Resize(sourceFileName, targetFileName, zoomMode, value, ImageFormat.Jpeg);
        }

        private static void Resize(string sourceFileName, string targetFileName, ZoomMode zoomMode, dynamic value, ImageFormat imageFormat)
        {
            IResize resizer = CreateResize(zoomMode, value);
            using (Image source = GetImage(sourceFileName))
            {
                using (Bitmap image = resizer.Resize(source))
                {
                    using (Image newSource = image.SetImageBackground(Color.White))
                        newSource.Save(targetFileName, imageFormat);
                }
            }
        }
        private static IResize CreateResize(ZoomMode zoomMode, dynamic value)
        {
            // Any mode not listed here, including ones added later, falls to WidthAndHeightResize.
            // The dynamic value is passed as is, so a value of the wrong type fails only when the
            // constructor is bound at run time.
            switch (zoomMode)
            {
                case ZoomMode.Width:
                    return new WidthResize(value);
                case ZoomMode.Height:
                    return new HeightResize(value);
                case ZoomMode.MaxValue:
                    return new MaxValueResize(value);
                case ZoomMode.Percent:
                    return new PercentageResize(value);
                default:
                    return new WidthAndHeightResize(value);
            }
        }

        public static void SaveAs(Uri uri)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            string extendsion = Path.GetExtension(uri.LocalPath);
            if (!string.IsNullOrEmpty(extendsion))
            {
                // The filter is built from the URI's extension, for example ".png" gives
                // "PNG|*.png", so the dialog offers only that type.
                sfd.Filter = string.Format("{0}|*{1}", extendsion.Substring(1).ToUpper(), extendsion);
                sfd.FilterIndex = 0;
            }
            else
            {
                sfd.Filter = "所有文件|*.*";
                sfd.FilterIndex = 0;
            }
            sfd.FileName = Path.GetFileName(uri.LocalPath);

            // ShowDialog returns a nullable bool, so Cancel and closing the dialog both skip the
            // download. The download starts asynchronously to the chosen path, and this method
            // returns without waiting for it.
            if (sfd.ShowDialog() == true)
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                    client.DownloadFileAsync(uri, sfd.FileName);
            }

            sfd = null;
        }
        /// <summary>
        /// 图片地址的文件形式：本地文件的 Uri 给出本地路径，网络图片给出原地址
        /// </summary>
        public static string ToFilePath(this Uri uri)
        {
            // For a file URI the local path is given; for any other URI the string it was created
            // from.
            return uri.IsFile ? uri.LocalPath : uri.OriginalString;
        }

        /// <summary>
        /// 把产品属性（英文名称 - 值）画成一张两列的属性表图片，存到临时目录，返回图片文件的路径（详描中作为一张图片）。
        /// shop 为产品所属的店铺（图片与店铺无关）；没有属性时返回 null。
        /// </summary>
        public static string ProductAttributeConvert(Dictionary<string, string> attributes, object shop, long? productId)
        {
            // Null or empty attributes give null and create no file.
            if (attributes == null || attributes.Count == 0)
                return null;
            const int width = 750, rowHeight = 40, padding = 10, nameWidth = 250;
            // Each attribute takes one 40-pixel row. With 3 attributes the bitmap is 750×121, the
            // name cell spans x 0–250 with text in a 230-wide box from x 10, and the value text
            // sits in a 470-wide box from x 260.
            using (Font font = new Font("Arial", 12))
            using (Bitmap bitmap = new Bitmap(width, rowHeight * attributes.Count + 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                int y = 0;
                // Rows follow the dictionary's enumeration order; y moves down one row height
                // after each.
                foreach (KeyValuePair<string, string> attribute in attributes)
                {
                    graphics.FillRectangle(Brushes.WhiteSmoke, 0, y, nameWidth, rowHeight);
                    graphics.DrawRectangle(Pens.LightGray, 0, y, width - 1, rowHeight);
                    graphics.DrawLine(Pens.LightGray, nameWidth, y, nameWidth, y + rowHeight);
                    graphics.DrawString(attribute.Key, font, Brushes.Black, new RectangleF(padding, y + padding, nameWidth - 2 * padding, rowHeight - padding));
                    graphics.DrawString(attribute.Value, font, Brushes.Black, new RectangleF(nameWidth + padding, y + padding, width - nameWidth - 2 * padding, rowHeight - padding));
                    y += rowHeight;
                }
                string folder = Path.Combine(Path.GetTempPath(), "ProductAttribute");
                Directory.CreateDirectory(folder);
                // The product id, or 0 when none is given, plus a new GUID makes the name unique,
                // so repeated calls never overwrite earlier tables. The files stay in the temp
                // folder after this returns.
                string fileName = Path.Combine(folder, string.Format("{0}_{1}.jpg", productId ?? 0, Guid.NewGuid().ToString("N")));
                bitmap.Save(fileName, ImageFormat.Jpeg);
                return fileName;
            }
        }

        public static void SaveAs(string fileName)
        {
            // Null or empty names are ignored. A string that is not an absolute path or URI makes
            // the Uri constructor throw.
            if (!string.IsNullOrEmpty(fileName)) SaveAs(new Uri(fileName));
        }
        #endregion
        #region auto-resize
        /// <summary>
        /// Fits the image with the MaxValue resizer and returns JPEG bytes on a white background.
        /// Any input System.Drawing can decode is accepted.
        /// </summary>
        public static byte[] AutoResize(byte[] datas, int value)
        {
            using (MemoryStream ms = new System.IO.MemoryStream(datas))
            {

                using (Image source = Image.FromStream(ms))
                {
                    using (Image target = Resize(source, ZoomMode.MaxValue, value))
                    {
                        using (MemoryStream tms = new MemoryStream())
                        {
                            using (Image newSource = target.SetImageBackground(Color.White))
                            {
                                newSource.Save(tms, ImageFormat.Jpeg);
                                return tms.ToArray();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 尺寸、MD5
        /// <summary>
        /// 图片（由内容读出，用其 Width、Height）
        /// </summary>
        public static Image GetImageSize(byte[] datas)
        {
            // The returned Image is decoded from the bytes and must be disposed by the caller. It
            // is mainly read for its Width and Height.
            return Image.FromStream(new MemoryStream(datas));
        }

        /// <summary>
        /// 本地文件或网络地址的图片
        /// </summary>
        public static Image GetImageSize(string fileNameOrUrl)
        {
            // Anything that is not an existing local file is treated as an address and fetched
            // through DownloadImage, with its retries and exceptions.
            return File.Exists(fileNameOrUrl) ? GetImage(fileNameOrUrl) : GetImageSize(DownloadImage(fileNameOrUrl));
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            return FileUtility.GetMD5Hash(fileName);
        }

        public static string GetMD5HashFromFile(byte[] datas)
        {
            return FileUtility.GetMD5Hash(datas);
        }

        /// <summary>
        /// 从图片中间截取 width×height 的部分（超出原图的部分为白色），保存为 JPG 文件
        /// </summary>
        public static void CutForCustom(byte[] datas, string fileName, int width, int height)
        {
            // The source is centred with integer division. A 400×300 image cut to 200×200 is drawn
            // at (-100,-50), so only its middle shows. A 100×100 image goes to (50,50), leaving a
            // white border. No scaling happens.
            using (Image source = GetImageSize(datas))
            using (var bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImage(source, (width - source.Width) / 2, (height - source.Height) / 2, source.Width, source.Height);
                }
                bitmap.Save(fileName, ImageFormat.Jpeg);
            }
        }
        #endregion

        #region 下载图片
        /// <summary>
        /// 网络图片是否存在（地址可访问）
        /// </summary>
        public static bool ExistImageUrl(string imageURL)
        {
            try
            {
                // A HEAD request asks only for headers, so the image itself is not transferred.
                var request = (HttpWebRequest)WebRequest.Create(imageURL);
                request.Method = "HEAD";
                request.Timeout = 15000;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // Only 2xx codes (below 300) count as existing. Most error codes surface as a
                    // WebException and give false; other exception types, such as a malformed
                    // address, are not caught.
                    return (int)response.StatusCode < 300;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// 逐个下载图片到图片缓存（已缓存的不再下载），返回每个地址的结果
        /// </summary>
        public static IEnumerable<DownloadItem> BatchDownload(IEnumerable<string> imageURLs)
        {
            // The method is an iterator, so nothing downloads until the result is enumerated, and
            // each new enumeration repeats the work. One failed address does not stop the later
            // ones.
            foreach (string imageURL in imageURLs)
            {
                var item = new DownloadItem(imageURL);
                try
                {
                    string cacheFile = JSON.GTA.Caching.ImageDownloader.GetCacheFile(imageURL);
                    // An existing cache file is reused without checking its contents; only missing
                    // ones are downloaded.
                    if (!File.Exists(cacheFile))
                        FileUtility.BytesToFile(DownloadImage(imageURL), cacheFile);
                    item.DownloadFile = cacheFile;
                    item.Status = DownloadStatus.Success;
                }
                catch (Exception ex)
                {
                    item.Error = ex;
                    item.Status = DownloadStatus.Failed;
                }
                yield return item;
            }
        }


        public static byte[] DownloadImage(string imageURL)
        {
            Uri uri = new Uri(imageURL);
            // File URIs are read straight from disk with no retry, so a missing file throws at
            // once.
            if (uri.IsFile)
            {
                return File.ReadAllBytes(uri.LocalPath);
            }
            Exception catchedException = null;
            //try three times
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    var webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);
                    webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; WOW64; Trident/4.0; GTB7.5; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E)";
                    // Each attempt gives the server 15 seconds to answer, and 30 seconds for each
                    // read or write on the response stream.
                    webRequest.Host = uri.Host;
                    webRequest.Timeout = 15000;
                    webRequest.ReadWriteTimeout = 30000;
                    using (var webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse())
                    {
                        return ConvertToByte(webResponse.GetResponseStream());
                    }
                }
                catch (Exception e)
                {
                    catchedException = e;
                }
            }
            if (catchedException != null)
                throw catchedException;
            else
                throw new Exception("下载图片，出现未知错误");
        }

        /// <summary>
        /// Copies the stream in 5120-byte chunks until Read returns 0, so responses of unknown
        /// length are read in full.
        /// </summary>
        private static byte[] ConvertToByte(Stream stream)
        {
            byte[] buffers = new byte[5120];
            using (MemoryStream mstream = new System.IO.MemoryStream())
            {
                int readLength = 0;
                while ((readLength = stream.Read(buffers, 0, buffers.Length)) > 0)
                {
                    mstream.Write(buffers, 0, readLength);
                }
                return mstream.ToArray();
            }
        }
        #endregion
    }

    /// <summary>
    /// Waiting is the first member and so the default value; a DownloadItem not yet filled in
    /// reports it.
    /// </summary>
    public enum DownloadStatus
    {
        Waiting,
        Success,
        Failed
    }

    /// <summary>
    /// 批量下载中一个地址的结果
    /// </summary>
    public class DownloadItem
    {
        /// <summary>
        /// Only the address is set here; BatchDownload fills in the file or the error through the
        /// internal setters.
        /// </summary>
        public DownloadItem(string uriString)
        {
            UriString = uriString;
        }

        public string UriString { get; private set; }

        /// <summary>
        /// The local cache path, set only when Status is Success.
        /// </summary>
        public string DownloadFile { get; internal set; }

        public DownloadStatus Status { get; internal set; }

        /// <summary>
        /// The caught exception, set only when Status is Failed.
        /// </summary>
        public Exception Error { get; internal set; }
    }
}
