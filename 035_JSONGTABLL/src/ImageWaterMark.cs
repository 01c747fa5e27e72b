/*
 * Adds watermarks to product images for one online shop and decides where the resulting files are
 * saved. A per-shop instance, kept in a static table and obtained through EnsureInstance, reads
 * the shop's default watermark configuration and exposes it through Setting. The instance and
 * static SaveImage methods accept a local file path or a remote image address. They draw the
 * promotion and setting returned by WatermarkTemplateDatasBLL onto a copy under a randomly named
 * file. WatermarkImages writes to a fixed folder under the application path instead. On most
 * failures SaveImage returns the source address unchanged.
 */
using JSON.GTA.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using JSON.GTA.BLL;

namespace JSON.GTA.BLL
{
    public class ImageWaterMark:IDisposable
    {
        /// <summary>
        /// Shop-specific default-template source; Setting reads both its SettingDefault and its
        /// template list.
        /// </summary>
        WatermarkTemplateDefaultBLL _bll;
        /// <summary>
        /// Private so that each shop gets one instance, created only through EnsureInstance.
        /// </summary>
        private ImageWaterMark(OnlineShop shop)
        {
            _bll = WatermarkTemplateDefaultBLL.EnsureInstance(shop);
            this.CurrentShop = shop;
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        public WatermarkSettingDefault Setting
        {
            // Returns the default setting only when a template id above zero is set and that id
            // exists in the loaded template list; otherwise null. Each read also rebuilds
            // ImagePeciess from the three flags, so the same shared object is mutated on every
            // access.
            get
            {
                //获取启用的水印模板
                if(_bll.SettingDefault!=null && _bll.SettingDefault.WatermarkTemplateId>0)
                {
                    // The null-conditional yields null when no template list is loaded, which
                    // leads to the null result.
                    var data = _bll._datasBLL.Datas?.FirstOrDefault(i => i.Id == _bll.SettingDefault.WatermarkTemplateId);
                    if(data!=null)
                    {
                        List<string> list = new List<string>();
                        if(_bll.SettingDefault.MainFigureWatermark)
                        {
                            list.Add("主图");
                        }
                        if (_bll.SettingDefault.SKUWatermark)
                        {
                            list.Add("SKU图片");
                        }
                        if (_bll.SettingDefault.DescribeWatermark)
                        {
                            list.Add("描述图片");
                        }

                        // For example, with only the main-image and SKU flags on, ImagePeciess
                        // becomes a two-element array in that order.
                        _bll.SettingDefault.ImagePeciess = list.ToArray();
                        return _bll.SettingDefault;
                    }
                    
                }



                return null;
               
            }

        }



        /// <summary>
        /// 获取当前启用的水印模板
        /// </summary>
        /// <returns></returns>
        public WatermarkPromotion GetWatermarkPromotion()
        {
            // Setting is read again for each argument and must be non-null here, so callers check
            // Setting first.
            return WatermarkTemplateDatasBLL.GetWatermarkPromotion(Setting.WatermarkTemplateId, Setting.WatermarkType);
        }

        public WatermarkSetting GetWatermarkSetting()
        {
            return WatermarkTemplateDatasBLL.GetWatermarkSetting(Setting.WatermarkTemplateId,Setting.WatermarkType);
        }
        /// <summary>
        /// Instances are cached by shop.ToString() under a lock on the shared table, so two shops
        /// with the same string share one instance.
        /// </summary>
        public static ImageWaterMark EnsureInstance(OnlineShop shop)
        {
            lock (instances)
            {
                if (instances.ContainsKey(shop.ToString()))
                    return instances[shop.ToString()] as ImageWaterMark;
                var instance = new ImageWaterMark(shop);
                instances[shop.ToString()] = instance;
                return instance;
            }
        }

        /// <summary>
        /// 获取物流平台的图片存储
        /// </summary>
        /// <param name="seqId"></param>
        /// <returns></returns>
        public string GetProductImagePath(int seqId)
        {
            // Groups products into folders of one thousand, e.g. seqId 12345 gives <platform image
            // path>\12\12345.
            return Path.Combine(CurrentShop.GetPlatformImagePath(), (seqId / 1000).ToString(), seqId.ToString());
        }
        /// <summary>
        /// Releases nothing; instances stay in the static table after disposal.
        /// </summary>
        public void Dispose()
        {
        }

        public OnlineShop CurrentShop { get; set; }
        /// <summary>
        /// False when no default template is configured, and does not throw in that case.
        /// </summary>
        public bool AutoWatermark { get { return this.Setting != null && this.Setting.AutoWatermark; } }

        /// <summary>
        /// Requires Setting to be non-null.
        /// </summary>
        public string[] ImagePecies { get { return this.Setting.ImagePeciess; } }

        /// <summary>
        /// Uses the settings of the watermark argument, not this instance. It returns the new file
        /// path on success, or sourceImageUri when the address can't be parsed, a local file is
        /// missing, or an exception occurs.
        /// </summary>
        public string SaveImage(string sourceImageUri, ImageWaterMark watermark,
            string imagePath, string prefixName, double minPrice)
        {
            Uri uri;
            // CompletionUri runs before parsing so that addresses which are not absolute as given
            // can still be parsed.
            if (Uri.TryCreate(StringUtility.CompletionUri(sourceImageUri), UriKind.Absolute, out uri))
            {
                // The target folder is created here only for local files; the remote branch
                // creates it itself after choosing a name.
                if (uri.IsFile && Directory.Exists(imagePath) == false)
                {
                    Directory.CreateDirectory(imagePath);
                }
                if (uri.IsFile == true)
                {

                    try
                    {
                        if (File.Exists(uri.LocalPath))
                        {
                            string extension = Path.GetExtension(uri.LocalPath);
                            // Temporary files get a .jpg name so the saved copy has an image
                            // extension.
                            if (extension == ".tmp")
                            {
                                extension = ".jpg";
                            }
                            string name = GetNewFileName(imagePath, prefixName, extension);
                            // Checks whether the source already lies under imagePath, matched as a
                            // case-insensitive prefix. With no Setting this branch does not
                            // return, so control reaches the end and the source address comes back
                            // unchanged.
                            if (uri.LocalPath.IndexOf(imagePath, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                //图片保存本地地址，对比预览水印后点击图片不需要重新设置已经生成的水印图片
                                if (watermark.Setting != null)
                                {
                                    // The promotion and setting are fetched once for the
                                    // constructor and again for DrawWatermark; the output goes to
                                    // the fresh name, leaving the source file untouched.
                                    using (var wm = new Watermarker(uri.LocalPath, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                    {
                                        wm.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), name, minPrice);
                                    }

                                    return name;
                                }
                            }
                            else
                            {
                                if (watermark.Setting != null)
                                {
                                    using (var wm = new Watermarker(uri.LocalPath, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                    {
                                        wm.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), name, minPrice);
                                    }
                                }
                                else
                                {
                                    // Without a template the file is copied unchanged, so callers
                                    // still receive a path under imagePath.
                                    File.Copy(uri.LocalPath, name);

                                }
                                return name;
                            }
                            
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        // Downloaded images always get a .jpg name because their bytes are
                        // converted to JPG before writing.
                        string name = GetNewFileName(imagePath, prefixName, ".jpg");

                        if (Directory.Exists(imagePath) == false)
                        {
                            Directory.CreateDirectory(imagePath);
                        }
                        // The JPG is written first and then watermarked in place, using the same
                        // path as both input and output.
                        File.WriteAllBytes(name, ImageUtility.ConvertToJPG(ImageUtility.DownloadImage(uri.OriginalString)));
                        if (watermark.Setting != null)
                        {
                            try
                            {
                                using (var wm = new Watermarker(name, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                {
                                    // A drawing failure is swallowed on its own, so the
                                    // unwatermarked JPG path is still returned.
                                    wm.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), name, minPrice);
                                }
                            }
                            catch
                            {
                            }
                        }
                        return name;
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            return sourceImageUri;
        }

        /// <summary>
        /// Writes &lt;exec path&gt;\Platforms\&lt;ShopType&gt;\WatermarkImages\&lt;name&gt;.Jpeg.
        /// If no template is set, the file is missing or drawing fails, it copies the original
        /// there instead. Non-file addresses throw.
        /// </summary>
        public Uri WatermarkImages(Uri targetImage, string name,double minPrice)
        {
            string _path = Path.Combine(AppUtility.ExecPath, "Platforms", this.CurrentShop.ShopType.ToString(), "WatermarkImages");
            // The image is loaded from bytes converted to JPG before the IsFile check, so this
            // read happens for every call.
            Image img = Image.FromStream(new MemoryStream(ImageUtility.ConvertImageFormatTo(targetImage.LocalPath, FileType.JPG)));
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }

            if (targetImage.IsFile)
            {
                string targetImageName = name + ".Jpeg";
                string pathName = Path.Combine(_path, targetImageName);
                // When either test fails, control skips to the plain copy below.
                if (File.Exists(targetImage.LocalPath) && Setting != null)
                {
                    try
                    {
                        using (var wm = new Watermarker(img, GetWatermarkPromotion(), GetWatermarkSetting()))
                        {
                            wm.DrawWatermark(GetWatermarkPromotion(), GetWatermarkSetting(), pathName, minPrice);
                        }
                        return new Uri(pathName);
                    }
                    catch
                    {
                    }

                }

                // File.Copy is called without overwrite, so the file name must not already exist
                // in the folder.
                File.Copy(targetImage.LocalPath, pathName);
                return new Uri(pathName);
            }
            else
            {
                throw new Exception("没有找到指定的文件！");
            }

        }
        /// <summary>
        /// Same flow as the instance SaveImage, but the template comes from the settting argument's
        /// Id and WatermarkType instead of the shop's default. A null settting means copy or
        /// download without a watermark.
        /// </summary>
        public static string SaveImage(string sourceImageUri, WatermarlTemplat settting,
            string imagePath, string prefixName,double minPrice)
        {
            Uri uri;
            if (Uri.TryCreate(StringUtility.CompletionUri(sourceImageUri), UriKind.Absolute, out uri))
            {
                if (uri.IsFile && Directory.Exists(imagePath) == false)
                {
                    Directory.CreateDirectory(imagePath);
                }
                if (uri.IsFile == true)
                {

                    try
                    {
                        if (File.Exists(uri.LocalPath))
                        {
                            string extension = Path.GetExtension(uri.LocalPath);
                            if (extension == ".tmp")
                            {
                                extension = ".jpg";
                            }
                            string name = GetNewFileName(imagePath, prefixName, extension);
                            if (uri.LocalPath.IndexOf(imagePath, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                //图片保存本地地址，对比预览水印后点击图片不需要重新设置已经生成的水印图片
                                if (settting != null)
                                {
                                    using (var wm = new Watermarker(uri.LocalPath,
                                        WatermarkTemplateDatasBLL.GetWatermarkPromotion(settting.Id, settting.WatermarkType),
                                        WatermarkTemplateDatasBLL.GetWatermarkSetting(settting.Id, settting.WatermarkType)))
                                    {
                                        wm.DrawWatermark(WatermarkTemplateDatasBLL.GetWatermarkPromotion(settting.Id, settting.WatermarkType), WatermarkTemplateDatasBLL.GetWatermarkSetting(settting.Id, settting.WatermarkType), name, minPrice);
                                    }

                                    return name;
                                }
                            }
                            else
                            {
                                if (settting != null)
                                {
                                    using (var wm = new Watermarker(uri.LocalPath,
                                        WatermarkTemplateDatasBLL.GetWatermarkPromotion(settting.Id, settting.WatermarkType),
                                        WatermarkTemplateDatasBLL.GetWatermarkSetting(settting.Id, settting.WatermarkType)))
                                    {
                                        wm.DrawWatermark(WatermarkTemplateDatasBLL.GetWatermarkPromotion(settting.Id, settting.WatermarkType), WatermarkTemplateDatasBLL.GetWatermarkSetting(settting.Id, settting.WatermarkType), name, minPrice);
                                    }
                                }
                                else
                                {
                                    File.Copy(uri.LocalPath, name);

                                }
                                return name;

                            }

                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        // Unlike the instance version, a downloaded file keeps the extension from
                        // the address path, with .tmp mapped to .jpg, even though the bytes
                        // written are JPG.
                        string extension = Path.GetExtension(uri.LocalPath);
                        if (extension == ".tmp")
                        {
                            extension = ".jpg";
                        }
                        string name = GetNewFileName(imagePath, prefixName, extension);

                        if (Directory.Exists(imagePath) == false)
                        {
                            Directory.CreateDirectory(imagePath);
                        }
                        File.WriteAllBytes(name, ImageUtility.ConvertToJPG(ImageUtility.DownloadImage(uri.OriginalString)));
                        if (settting != null)
                        {
                            try
                            {
                                using (var wm = new Watermarker(name, WatermarkTemplateDatasBLL.GetWatermarkPromotion(settting.Id, settting.WatermarkType), WatermarkTemplateDatasBLL.GetWatermarkSetting(settting.Id, settting.WatermarkType)))
                                {
                                    wm.DrawWatermark(WatermarkTemplateDatasBLL.GetWatermarkPromotion(settting.Id, settting.WatermarkType), WatermarkTemplateDatasBLL.GetWatermarkSetting(settting.Id, settting.WatermarkType), name, minPrice);
                                }
                            }
                            catch
                            {
                            }
                        }
                        return name;
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            return sourceImageUri;
        }

        /// <summary>
        /// Draws random eight-character names until one does not exist, e.g. prefix "p" and ".jpg"
        /// give imagePath\p&lt;8 chars&gt;.jpg. The file is not created here.
        /// </summary>
        private static string GetNewFileName(string imagePath, string prefixName, string extensionName)
        {
            string result;
            do
            {
                result = Path.Combine(imagePath, prefixName + StringUtility.BuildRandomString(8) + extensionName);
            } while (File.Exists(result));
            return result;
        }

        /// <summary>
        /// Per-shop instance cache keyed by shop.ToString(); EnsureInstance locks on this table.
        /// </summary>
        private static Hashtable instances = new Hashtable();
    }
}
