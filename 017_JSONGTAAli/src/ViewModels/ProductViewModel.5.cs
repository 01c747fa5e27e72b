/*
 * Part of the product view model covering several sidebar and toolbar actions. Most actions show
 * progress, hand the current product (Value) to a business-layer call through ThreadProxy.Execute,
 * and then hide progress and show a message in a callback. Large local product images go through
 * two steps: Images_Compress builds a map from each original path to a compressed temporary JPEG
 * made by GetThumImage, and ReplaceCompressImage then takes that map, backs up each original and
 * writes the compressed file over it. The file also persists the detail configuration setting and
 * raises PropertyChanged through a privately stored delegate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using Encoder = System.Drawing.Imaging.Encoder;
using FileAccess = System.IO.FileAccess;
using Product = JSON.GTA.Ali.BLL.Product;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Collects the names of the immediate subdirectories of path whose names are all digits.
        /// It joins them into a comma string, trims the commas and splits again, so with no numeric
        /// subdirectories the result is a one-element array holding an empty string, not an empty
        /// array. It returns null only when path does not exist.
        /// </summary>
        public string[] getAllFiles(string path)
        {
            if (Directory.Exists(path))  //如果文件夹存在执行
            {
                //返回当前目录所有子目录
                string[] dicArr = Directory.GetDirectories(path); //带绝对路经的子目录，如d:\\temp\\a

                string outfile = "";

                for (int i = 0; i < dicArr.Length; i++)  //得到当前目录的子目录并输出。
                {
                    //得到最后一个“\\”后面的目录
                    //用linq语句得到最后一个"\\"后面的目录
                    string dirName = dicArr[i].Split('\\').LastOrDefault();

                    //用正则表达式判断的到的目录是否全部为数字，如果是全部为数字执行下面代码；
                    if (Regex.IsMatch(dirName, @"^\d+$"))
                    {
                        // For example, subdirectories 12 and 345 build "12,345,", which becomes
                        // ["12", "345"] after the trim and split below.
                        outfile = outfile + dirName + ",";
                    }
                }
                string[] arry = outfile.Trim(',').Split(',');

                if (arry != null)
                {
                    return arry;
                }
            }

            return null;
        }
        /// <summary>
        /// Callback that reports only failures. A ProhibitedException is shown through the dialog
        /// form of the message box, and every other error through the plain form.
        /// </summary>
        private void UpdateImagesCanExceute(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                if (result.Error is ProhibitedException)
                {
                    MessageBoxHelper.ShowDialogMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);

                }
            }
        }

        /// <summary>
        /// Static entry point that takes the view model explicitly. It shows the progress bar, then
        /// runs the prohibited-word lookup for the current product on a worker thread, with
        /// QueryProhibitedCallback receiving the result.
        /// </summary>
        private static void QueryProhibitedExecuted(ProductViewModel viewModel)
        {
            viewModel.OnIsShowProgressBar(true);
            viewModel.OnProgressMessage("正在查询违禁词...");
            ThreadProxy.Execute(viewModel._bll.FindAeProductProhibitedWordss, viewModel.Value, viewModel.QueryProhibitedCallback);
        }

        private void QueryProhibitedCallback(ThreadProxyCallbackResult result)
        {
            // The progress bar is hidden before the result is checked, so it closes on success and
            // on failure alike.
            OnIsShowProgressBar(false);
            if (result.HasError)
            {
                if (result.Error is ProhibitedException)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }
        }

        /// <summary>
        /// Custom accessors store subscribers in the _propertyChanged delegate field, which
        /// OnPropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        #region 配置按钮
        /// <summary>
        /// Deletes the stored filter file for the given configuration by its ID. Any exception is
        /// passed on to the caller unchanged in type.
        /// </summary>
        public void DeleteFile(BasisProductConfigInfo BasisInfo)
        {
            try
            {
                productBasis.DeleteFilterFile(BasisInfo.ID);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Deletes a mobile detail template by its ID; exceptions propagate to the caller as in
        /// DeleteFile.
        /// </summary>
        public void DeleteTemplate(MobileDetailTemplate MobileDetail)
        {
            try
            {
                productBasis.DeleteTemplate(MobileDetail.ID);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        #endregion


        #region 侧栏方法--自定义信息：保存、本地更新及服务端上传.
        /// <summary>
        /// 上传自定义信息.
        /// </summary>
        public void UploadCustomInfo()
        {
            // Only products with a ProductId, meaning products that exist online, can be uploaded;
            // local-only products get an explanatory message instead.
            if (Value?.ProductId != null)
            {
                // Value.Error holds the product's validation text. A non-empty value blocks the
                // upload and is shown to the user as it is.
                var Error = Value.Error;
                if (string.IsNullOrEmpty(Error))
                {
                    IsShowProgress = true;
                    ThreadProxy.Execute(val => _bll.UploadCustomInfoToServer(val), Value, result =>
                    {
                        IsShowProgress = false;
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        }
                        else
                        {
                            // The business call's result is cast to bool: true reports success,
                            // and false reports a server-side upload failure. A thrown exception
                            // takes the HasError branch instead.
                            if ((bool)result.Result)
                            {
                                MessageBoxHelper.ShowMessage(Lang.UploadCustomInfoSuccess);
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage(Lang.UploadServerFailMessage);
                            }
                        }
                    });
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Error);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OnlyOnlineProductsToUploadCustomInfo);
            }
        }

        /// <summary>
        /// 从服务端下载自定义信息.
        /// </summary>
        public void DownloadCustomInfo()
        {
            if (Value?.ProductId != null)
            {
                // The three-way prompt returns a nullable answer: null (Cancel) stops here, and
                // yes or no is passed on as isCover to decide whether server data overwrites local
                // custom info.
                var isCoverLocal = MessageBoxHelper.ConfirmYesNoCancel(Confirms.IsCoverLocal);
                if (isCoverLocal == null)
                {
                    return;
                }
                IsShowProgress = true;
                ThreadProxy.Execute((val, isCover) => _bll.GetCustomInfoFromServer(val, isCover), Value, isCoverLocal.Value, result =>
                {
                    IsShowProgress = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        if ((bool)result.Result)
                        {
                            MessageBoxHelper.ShowMessage(Lang.DownloadCustomInfoSuccess);
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage(Lang.DownloadCustomInfoFail);
                        }
                    }
                });
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OnlyOnlineProductsToDownloadCustomInfo);
            }
        }

        /// <summary>
        /// 保存自定义信息.
        /// </summary>
        public void SaveCustomInfo()
        {
            // Requires a locally saved product, meaning ID greater than 0; unsaved products get a
            // prompt to save first.
            if (Value != null && Value.ID > 0)
            {
                IsShowProgress = true;
                // Saving and uploading run in the same background job. The upload only happens for
                // online products with no validation error, and its result is not inspected, so
                // the success message shows whenever no exception is thrown.
                ThreadProxy.Execute(val =>
                {
                    _bll.SaveCustomInfo(val);
                    if (Value?.ProductId != null)
                    {
                        var Error = Value.Error;
                        if (string.IsNullOrEmpty(Error))
                        {
                            _bll.UploadCustomInfoToServer(val);
                        }
                    }
                }, Value, result =>
                {
                    IsShowProgress = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(Lang.SaveCustomInfoSuccess);
                    }
                });
            }
            else
            {
                MessageBoxHelper.ShowMessage("产品还未保存，请先保存产品！");
            }
        }

        public void AutoFillCustomInfo()
        {
            IsShowProgress = true;
            // Fills custom info from online product reference data. A missing ProductId is sent as
            // 0, and only errors are reported back to the user.
            ThreadProxy.Execute(_bll.GetProductRefrenceForOnline, Value.ProductId ?? 0, Value.CategoryId, Value.ProductRefrence, result =>
            {
                IsShowProgress = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            });
            return;
        }
        #endregion

        #region 详情配置
        /// <summary>
        /// Setting a different value raises the change notification and immediately saves the value
        /// under SettingKeys.ProductDetailValue; assigning the same value does nothing.
        /// </summary>
        public string DetailsConfiguration
        {
            get { return _detailsConfiguration; }
            set
            {
                if (_detailsConfiguration != value)
                {
                    _detailsConfiguration = value;
                    OnPropertyChanged("DetailsConfiguration");
                    SettingBLL.CreateInstance().SaveSetting(SettingKeys.ProductDetailValue, DetailsConfiguration);
                }
            }
        }
        #endregion

        #region 产品视频转存

        /// <summary>
        /// Passes the shop straight to the business layer, which does the video transfer work.
        /// </summary>
        public void SanycVideo(OnlineShop onlineShop)
        {
            _bll.SanycVideo(onlineShop);
        }

        /// <summary>
        /// 图片翻译
        /// </summary>
        public void TranslateImages()
        {
            OnIsShowProgressBar(true);
            OnProgressMessage("正在翻译图片......");

            // Runs the translation for the current product on a worker thread, with CallbackMethod
            // as the completion handler.
            ThreadProxy.Execute(TranslateImages, Value, CallbackMethod);
        }

        /// <summary>
        /// Only resets the progress UI; the result, including any error, is not examined.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            OnIsShowProgressBar(false);
            OnProgressMessage("");
        }


        /// <summary>
        /// Returns null when the product has no images or only remote http/https images. Otherwise
        /// it returns a map from each local image over 3072 KB (3 MB) to its compressed temporary
        /// copy. The map is empty when no image is that large, and images whose compression failed
        /// are left out.
        /// </summary>
        public Dictionary<string, string> Images_Compress(AliProduct Value)
        {
            List<string> listImage = new List<string>();
            Dictionary<string, string> CompressImages = new Dictionary<string, string>();
            listImage = Value.ProductALLImage();
            if (listImage != null && listImage.Any())
            {
                var productimages = listImage.Where(m => !string.IsNullOrWhiteSpace(m) && !m.Contains("http://") && !m.Contains("https://")).ToList();
                if (productimages.Count() == 0)
                {
                    return null;
                }

                List<string> CompressImage = new List<string>();

                foreach (string co in productimages)
                {
                    Uri uri;

                    //判断是否为绝对路径
                    if (Uri.TryCreate(StringUtility.CompletionUri(co), UriKind.Absolute, out uri) && uri.IsFile &&
                        new FileInfo(uri.LocalPath).Length / 1024.00 > 3072)
                    {
                        CompressImage.Add(co);
                    }
                }
                if (CompressImage.IsEmptyAndGreaterThanZero())
                {
                    // Target width read from settings, defaulting to 944 when the setting is
                    // missing or not numeric.
                    double caption_width = SettingBLL.CreateInstance().GetSetting(SettingKeys.HJGCalgFWord).ToDouble(944);
                    // Distinct keeps duplicate paths from reaching Dictionary.Add twice, which
                    // would throw.
                    foreach (string item in CompressImage.Distinct())
                    {
                        string ouputfile = "";
                        // The image is loaded only to read its width and is disposed at once,
                        // releasing the file before GetThumImage opens it again.
                        Image img = Image.FromFile(item);
                        int width = img.Width;
                        img.Dispose();
                        // Narrow images keep their size and are re-encoded at quality 90. Wider
                        // ones are encoded at quality 100 and scaled by width / caption_width; for
                        // example, 1888 px wide with the default 944 gives a multiple of 2, so the
                        // output is 944 px wide and half the original height.
                        if (width <= caption_width)
                        {
                            if (GetThumImage(item, 90L, 1, ref ouputfile))
                            {
                                CompressImages.Add(item, ouputfile);
                            }
                        }
                        else
                        {
                            if (GetThumImage(item, 100L, width / caption_width, ref ouputfile))
                            {
                                CompressImages.Add(item, ouputfile);
                            }
                        }
                    }
                }

                return CompressImages;
            }
            return null;
        }

        /// <summary>
        /// Expects the map produced by Images_Compress. Each original is moved into an "original"
        /// folder under the product image path (chosen by LocalId, not by the Value argument), the
        /// compressed file is copied to the original's path, and the temporary file is deleted.
        /// </summary>
        public void ReplaceCompressImage(Dictionary<string, string> CompressImages, AliProduct Value)
        {
            var copy_path = _bll.GetProductImagePath(LocalId) + "\\original\\";
            if (!Directory.Exists(copy_path))
            {
                Directory.CreateDirectory(copy_path);
            }
            foreach (var item in CompressImages)
            {
                //移动原图
                var new_url = new Uri(item.Key);
                // The backup keeps the original file name, taken from the last URI segment of the
                // source path.
                var new_copy_path = copy_path + new_url.Segments[new_url.Segments.Count() - 1];
                // While a file with that name already exists in the backup folder, a "1_" prefix
                // is added to the name.
                while (true)
                {
                    int i = 1;
                    if (File.Exists(new_copy_path))
                    {
                        new_copy_path = new_copy_path.Replace(new_url.Segments[new_url.Segments.Count() - 1], i + "_" + new_url.Segments[new_url.Segments.Count() - 1]);
                        i++;
                        continue;
                    }
                    break;
                }
                File.Copy(item.Key, new_copy_path);
                File.Delete(item.Key);

                File.Copy(item.Value, item.Key);
                File.Delete(item.Value);
            }

            // Assigns a new ReadOnlyCollection over the same detail items, so the property
            // receives a new instance rather than the existing one.
            if (Value.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(Value.DetailSourceList.ToArray());
            }
        }

        /// <summary>
        /// Linear search of the installed GDI+ encoders by MIME type; returns null when none
        /// matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// Writes a JPEG copy of sourceFile, divided in both dimensions by multiple and encoded at
        /// the given quality, to a GUID-named file in the shop's temp ImagesData folder, and
        /// returns that path through outputFile. It returns false on any exception, and the caller
        /// then leaves that image out.
        /// </summary>
        public bool GetThumImage(string sourceFile, long quality, double multiple, ref string outputFile)
        {
            try
            {
                string compressdir = CurrentShop.GetPlatformTempPath() + "\\ImagesData\\";
                if (!Directory.Exists(compressdir))
                {
                    Directory.CreateDirectory(compressdir);
                }
                Guid guid = Guid.NewGuid();
                outputFile = compressdir + guid.ToString().Replace("-", "") + ".jpg";
                long quality_2 = quality;
                // FileShare.Delete lets other code delete the source while this stream is open.
                using (Stream fs = System.IO.File.Open(sourceFile, FileMode.Open,
                System.IO.FileAccess.Read, FileShare.Delete))
                {
                    Bitmap image = new Bitmap(fs);
                    ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/jpeg");
                    System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
                    EncoderParameters myEncoderParameters = new EncoderParameters(1);
                    EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, quality_2);
                    myEncoderParameters.Param[0] = myEncoderParameter;



                    float _w = image.Width;
                    float _h = image.Height;
                    // Target size in whole pixels, truncated; with multiple 1 the image keeps its
                    // dimensions.
                    Bitmap bitmap = new Bitmap((int)(_w / multiple), (int)(_h / multiple));
                    Graphics graphics = Graphics.FromImage(bitmap);
                    graphics.DrawImage(image, 0, 0, _w / (float)multiple, _h / (float)multiple);
                    graphics.Dispose();
                    bitmap.Save(outputFile, myImageCodecInfo, myEncoderParameters);
                    //如果图片依然大于3MB，则图片质量改成90
                    Uri uri;

                    //判断是否为绝对路径
                    if (Uri.TryCreate(StringUtility.CompletionUri(outputFile), UriKind.Absolute, out uri) && uri.IsFile &&
                        new FileInfo(uri.LocalPath).Length / 1024.00 > 3072)
                    {
                        // The recursive call reads the file just written and writes a fresh GUID
                        // file at the same quality-90, no-resize settings. The new path replaces
                        // outputFile, and the check repeats until the result is 3 MB or less.
                        return GetThumImage(outputFile, 90, 1, ref outputFile);
                    }
                }
                return true;

            }
            catch (Exception ex)
            {
                return false;
            }

        }

        #endregion


    }
}
