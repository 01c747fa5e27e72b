/*
 * Event handlers for the product editing control, covering video selection, playback and download,
 * regional price template reuse and deletion, template search, detail-description generation and
 * its settings, category forecast picking and SKU image URL copying. Every handler reads or writes
 * the shared _viewModel, mostly its Value. Slow work is passed to ThreadProxy.Execute: the first
 * lambda does the work and the second receives a result carrying HasError, Error and Result. The
 * description generator and its settings dialog share one stored setting under
 * SettingKeys.BatchInsertDesc as a JSON string array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.ViewModels;
using System.Collections.ObjectModel;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>    
    public partial class Product : UserControl, IDisposable
    {
        private void VideoInfo_Click(object sender, RoutedEventArgs e)
        {
            // Hosts a VideoManage view inside a CommonWindow. The view is built for the current
            // shop with the flag set to true.
            CommonWindow big = new CommonWindow();
            VideoManage xmWindow = new VideoManage(AppContext.CurrentShop, true);
            big.Content = xmWindow;
            // Subscribes before ShowDialog so that sync requests raised while the dialog is open
            // reach the view model through SanycVideo.
            xmWindow.SanycVideoEvent += SanycVideo;
            if (big.ShowDialog() == true)
            {
                // Runs only when the dialog returns true. If no video was picked, the product is
                // left unchanged.
                var video = xmWindow.videos;
                if (video != null)
                {
                    // Keeps the chosen video's URL and replaces VideoInfos with a new
                    // single-element array. Any earlier entries are discarded, and the media id
                    // and poster come from this video.
                    _viewModel.Value.VideoUrl = video.VideoUrl;
                    _viewModel.Value.VideoInfos = new JSON.GTA.Ali.Entity.VideoInfo[] { new Entity.VideoInfo() };
                    _viewModel.Value.VideoInfos.FirstOrDefault().MediaId = video.VideoUploadId;
                    _viewModel.Value.VideoInfos.FirstOrDefault().PosterUrl = video.ThumbnailUrl;
                }

            }
        }

        private void SanycVideo(OnlineShop onlineShop)
        {
            // Forwards the VideoManage sync event, with its shop, to the view model.
            _viewModel.SanycVideo(onlineShop);
        }

        private void Reference3_Click(object sender, RoutedEventArgs e)
        {
            // The Hyperlink's Tag must hold the GtaTemplateInfo to apply. Any other Tag gives
            // null, and nothing happens apart from the usage record.
            var temp = ((Hyperlink)sender).Tag as GtaTemplateInfo;
            FunctionRecord.Current.Record(GtaFunctions.AliProductDetailsForBatchInsert);
            if (_viewModel != null && temp != null)
            {
                if (MessageBoxHelper.Confirm("确定引用所选的区域调价，将覆盖当前值？"))
                {
                    // Parses the template's TemContext JSON into a JObject and builds a new
                    // NationalQuoteConfiguration from it together with the current product. That
                    // configuration then replaces the existing one completely.
                    var model = NationalQuoteConfiguration.Create(JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(temp.TemContext), _viewModel.Value);
                    _viewModel.Value.NationalQuoteConfiguration = model;
                    MessageBoxHelper.ShowMessage("引用成功");
                }            
            }
        }

        private void Delet3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var temp = sender as Hyperlink;
                var tem = (temp.Tag as GtaTemplateInfo);
                if (MessageBoxHelper.Confirm($"是否删除 {tem.Name} 模板？"))
                {
                    // Shows progress before the background delete starts. The completion callback
                    // clears it on every path.
                    _viewModel.IsShowProgress = true;
                    ThreadProxy.Execute(() =>
                    {
                        // The server delete runs on the worker. The template is removed from
                        // OldNationalTemps, through RemoveForThread, only if the API reports
                        // success.
                        var isOk = ApiClient.GetGtaTemplateInfoClient().Delete(tem.Id);
                        if (isOk)
                        {
                            _viewModel.productBasis.OldNationalTemps.RemoveForThread(tem);
                        }
                        return isOk;
                    }, (result) =>
                    {
                        _viewModel.IsShowProgress = false;
                        // An exception thrown inside the worker comes back here as HasError, and
                        // its message is shown.
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                            return;
                        }
                        if (result.Result is bool && (bool)result.Result)
                        {
                            MessageBoxHelper.ShowMessage("删除成功");
                            // After a confirmed delete, the template list is rebuilt with
                            // InitTemplateItems.
                            InitTemplateItems();
                        }
                    });
                }
            }
            catch
            {
                throw;
            }
        }

        private void TextBox_TextChanged1(object sender, TextChangedEventArgs e)
        {
            var search = ((TextBox)sender).Text;
            // The TextBox's Tag must be the ItemsControl whose ItemsSource is replaced.
            var itemsControl = ((TextBox)sender).Tag as ItemsControl;
            if (!string.IsNullOrWhiteSpace(search))
            {
                // Filters by case-insensitive substring on Name, then sorts by Name. For example,
                // "ab" matches "AB-1" and "Cab". A blank or whitespace search shows every
                // template, still sorted.
                itemsControl.ItemsSource = _viewModel.productBasis.OldNationalTempsData.Where(o => o.Name.ToLower().Contains(search.ToLower())).OrderBy(o => o.Name);
            }
            else
            {
                itemsControl.ItemsSource = _viewModel.productBasis.OldNationalTempsData.OrderBy(o => o.Name);
            }
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_viewModel.Value.VideoUrl))
            {
                var url = _viewModel.Value.VideoUrl;
                // A value without "http" is treated as a video identifier and embedded in the
                // service query URL instead of being opened directly.
                if (!url.Contains("http"))
                {
                    url = $"https://product-service.example/api/Image/OssVideo?taskType=ae-video&videoIdentity={_viewModel.Value.VideoUrl}";
                }
                WebUtility.OpenUrl(url);
            }
            else
            {
               MessageBoxHelper.ShowMessage("视频链接为空");
            }
        }
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_viewModel.Value.VideoUrl))
            {
                var url = _viewModel.Value.VideoUrl;
                if (!url.Contains("http"))
                {
                    // Builds the same identifier-to-URL conversion as Play_Click.
                    url = $"https://product-service.example/api/Image/OssVideo?taskType=ae-video&videoIdentity={_viewModel.Value.VideoUrl}";
                }
                string fileExt = ".mp4";
                // Uses the URL's own extension when it is at most 5 characters, so ".../clip.mov"
                // yields ".mov". A longer extension falls back to ".mp4".
                string tempExt = System.IO.Path.GetExtension(url);
                if (tempExt.Length <= 5)
                {
                    fileExt = tempExt;
                }
                Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
                if (saveDialog.ShowDialog() == true)
                {
                    // The extension is appended to whatever name the user typed. "demo" becomes
                    // "demo.mov" in the example above.
                    string destPath = saveDialog.FileName + fileExt;
                    // A synchronous request on the UI thread with a 5000 ms timeout. It copies the
                    // body to the file in 1024-byte chunks until Read returns 0.
                    var httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                    httpWebRequest.Timeout = 5000;
                    var responseStream = ((System.Net.HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream();
                    var stream = new System.IO.FileStream(destPath, System.IO.FileMode.Create);
                    byte[] bArr = new byte[1024];
                    int size = responseStream.Read(bArr, 0, (int)bArr.Length);
                    while (size > 0)
                    {
                        stream.Write(bArr, 0, size);
                        size = responseStream.Read(bArr, 0, (int)bArr.Length);
                    }
                    responseStream.Close();
                    responseStream.Dispose();
                    stream.Close();
                    // Offers to open the saved file only after both streams have been closed.
                    if (MessageBoxHelper.ConfirmYesNo("是否打开视频", null))
                    {
                        ProcessHelper.OpenFile(destPath);
                    }
                }

            }
        }

        private void GeneratedDescription_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var tag = btn.Tag.ToString();////主详描0 手机详描1
            // Reads which image sources to include. When nothing is stored, "产品属性" and "主图" are
            // used. The stored value is the JSON array written by Setting_Click.
            var setting = SettingBLL.CreateInstance().GetSetting(SettingKeys.BatchInsertDesc);
            var selectDatas = new string[] { "产品属性", "主图" };
            if (!string.IsNullOrWhiteSpace(setting))
            {
                selectDatas = setting.ToJsonData<string[]>();
            }
            _viewModel.Message = $"正在生成描述....";
            _viewModel.IsShowProgress = true;
            // Image items are collected in a fixed order: the attribute image from
            // ProductAttributeConvert, then main images, then each SKU's custom image followed by
            // its SKU images, then marketing images.
            ThreadProxy.Execute(() =>
            {
                var temps = new List<MobileDetailForImageItem>();
                if (selectDatas.Contains("产品属性"))
                {
                    if (_viewModel.Value?.CategoryId == 0)
                    {
                        // A CategoryId of 0 stops generation. The exception surfaces as the error
                        // message in the completion callback.
                        throw new Exception("请选择类目后再生成详描");
                    }
                    // ProductAttributeConvert may return null, in which case no attribute image is
                    // added.
                    var bniImageUrl = ProductAttributeConvert();
                    if (bniImageUrl != null)
                    {
                        temps.Add(new MobileDetailForImageItem() { ImgUrl = bniImageUrl });
                    }
                }
                if (selectDatas.Contains("主图"))
                {
                    if (_viewModel.Value.Images?.Where(o => !string.IsNullOrWhiteSpace(o?.ImageUri)).IsEmptyAndGreaterThanZero() == true)
                    {
                        // Converts each non-blank ImageUri to a file path through Uri.ToFilePath.
                        temps.AddRange(_viewModel.Value.Images.Where(o => !string.IsNullOrWhiteSpace(o?.ImageUri)).Select(o => new MobileDetailForImageItem() { ImgUrl = new Uri(o.ImageUri).ToFilePath() }));
                    }
                }
                if (selectDatas.Contains("SKU图"))
                {
                    if (_viewModel.Value.SkuPropertyList.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var data in _viewModel.Value.SkuPropertyList)
                        {
                            if (!string.IsNullOrWhiteSpace(data.CustomImage?.ImageUri))
                            {
                                temps.Add(new MobileDetailForImageItem() { ImgUrl = new Uri(data.CustomImage.ImageUri).ToFilePath() });
                            }
                            if (data.SkuImages.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var img in data.SkuImages)
                                {
                                    if (!string.IsNullOrWhiteSpace(img?.ImageUri))
                                    {
                                        temps.Add(new MobileDetailForImageItem() { ImgUrl = new Uri(img.ImageUri).ToFilePath() });
                                    }
                                }
                            }
                        }
                    }
                }
                if (selectDatas.Contains("营销图"))
                {
                    if (_viewModel.Value.MarketImages.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var data in _viewModel.Value.MarketImages)
                        {
                            // Marketing image entries use their Value as the URI.
                            temps.Add(new MobileDetailForImageItem() { ImgUrl = new Uri(data.Value).ToFilePath() });
                        }
                    }
                }

                var prodetailset = new List<ProductDetailNew>();
                if (tag == "0")
                {
                    // Merging happens only when the existing DetailSourceList and the collected
                    // images both pass the IsEmptyAndGreaterThanZero check. All collected images
                    // are wrapped into one ProductDetailNewForImge block.
                    if (_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero() && temps.IsEmptyAndGreaterThanZero())
                    {
                        prodetailset.Add(new ProductDetailNewForImge() { Images = temps.ToArray() });

                        var detailList1 = _viewModel.Value.DetailSourceList.ToList();
                        // Looks up the entry whose LocaleType equals the product's current
                        // LocaleType. The new block is appended to that entry's WebDetail, or it
                        // replaces the WebDetail when that check fails. If no entry matches, a new
                        // locale entry is added.
                        if (detailList1.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType) != null)
                        {
                            if (detailList1.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).WebDetail.IsEmptyAndGreaterThanZero())
                            {
                                detailList1.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).WebDetail.AddRange(prodetailset);
                            }
                            else
                            {
                                detailList1.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).WebDetail = prodetailset;
                            }
                        }
                        else
                        {
                            detailList1.Add(new DeTailLocale() { LocaleType = _viewModel.Value.LocaleType, WebDetail = prodetailset });
                        }
                        // Assigns a new ReadOnlyCollection instead of editing the list in place,
                        // so the property setter runs with the updated list.
                        _viewModel.Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(detailList1);
                        return;

                    }
                    // When the merge condition fails, the whole DetailSourceList is replaced by
                    // one entry for the current locale. That entry holds prodetailset, to which
                    // nothing has been added on this path.
                    var temps2 = new List<DeTailLocale>();
                    temps2.Add(new DeTailLocale() { LocaleType = _viewModel.Value.LocaleType, WebDetail = prodetailset });
                    _viewModel.Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(temps2);
                    return;
                }

                // Any tag other than "0" takes this branch. It applies the same merge and replace
                // rules as above, but to MobileDetail instead of WebDetail.
                if (_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero() && temps.IsEmptyAndGreaterThanZero())
                {
                    prodetailset.Add(new ProductDetailNewForImge() { Images = temps.ToArray() });

                    var detailList1 = _viewModel.Value.DetailSourceList.ToList();
                    if (detailList1.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType) != null)
                    {
                        if (detailList1.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).MobileDetail.IsEmptyAndGreaterThanZero())
                        {
                            detailList1.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).MobileDetail.AddRange(prodetailset);
                        }
                        else
                        {
                            detailList1.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).MobileDetail = prodetailset;
                        }
                    }
                    else
                    {
                        detailList1.Add(new DeTailLocale() { LocaleType = _viewModel.Value.LocaleType, MobileDetail = prodetailset });
                    }
                    _viewModel.Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(detailList1);
                    return;
                }
                var temps3 = new List<DeTailLocale>();
                temps3.Add(new DeTailLocale() { LocaleType = _viewModel.Value.LocaleType, MobileDetail = prodetailset });
                _viewModel.Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(temps3);
                return;
            }, (obj) =>
            {
                // Runs after either return path or an exception. It always clears the progress
                // state and the message.
                _viewModel.IsShowProgress = false;
                _viewModel.Message = "";
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            });
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            var setting = SettingBLL.CreateInstance().GetSetting(SettingKeys.BatchInsertDesc);
            var selectDatas = new string[] { "产品属性", "主图" };
            if (!string.IsNullOrWhiteSpace(setting))
            {
                selectDatas = setting.ToJsonData<string[]>();
            }
            // Offers the four image sources that GeneratedDescription_Click recognises, with the
            // current selection pre-checked.
            var stringCheckboxs = new global::JSON.GTA.ControlLibrary.DetailsTemplate.stringCheckbox(new string[] { "产品属性", "主图", "SKU图", "营销图" }, selectDatas);
            if (stringCheckboxs.ShowDialog() == true)
            {
                // Saves the selection only when the dialog returns true. Cancelling keeps the
                // previous setting.
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.BatchInsertDesc, stringCheckboxs.SelectDatas.ToJsonData());
            }
        }

        private void ItemsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = (ItemsControl)sender;
            // Mirrors the forecast list's visibility into the view model each time it changes.
            _viewModel.CategoryForecastVisible = itemsControl.IsVisible;
        }

        private void CategoryForecast_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProductDetailsForPrecisionProdcut);
            // The Tag must be an AliProductCategory. Its ID becomes the product's CategoryId,
            // which makes the CategoryId 0 check in description generation pass.
            var temp = ((Hyperlink)sender).Tag as JSON.GTA.Ali.Entity.AliProductCategory;
            if (temp != null)
            {
                _viewModel.Value.CategoryId = temp.ID;
            }
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void TabProAttr_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void CopyImage_Click(object sender, RoutedEventArgs e)
        {
            // The Tag must be an AliProductSkuProperty that has a CustomImage. Only its ImageUri
            // string is copied to the clipboard.
            var skuUrl = ((sender as Hyperlink).Tag as JSON.GTA.Ali.Entity.AliProductSkuProperty).CustomImage.ImageUri;
            if (ClipboardUtility.SetText(skuUrl))
            {
                UserInterfaceFactory.Message.ShowMessage("复制成功");
                return;
            }
            // Shown when ClipboardUtility.SetText returns false.
            UserInterfaceFactory.Message.ShowMessage(lang.CopyFailMessage);
        }
    }
}
