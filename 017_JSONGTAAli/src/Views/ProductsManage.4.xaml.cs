/*
 * Event handlers for the product management view. Most handlers open a modal dialog for the
 * current shop or the selected products. Handlers that need a selection first check it through the
 * view model. Watermarking and currency updates queue a GTATask on TaskEngine that runs a
 * ProductBLL method. Image whitening, uploads and search work through ProductBLL, whose
 * IsLoadingData flag is set before each ThreadProxy.Execute job and cleared in its callback.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BasicLibrary;
using JSON.GTA.CaptureData;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.ControlLibrary.Watermark;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    public partial class ProductsManage
    {
        #region 下载图片及图片白底
        /// <summary>
        /// Opens the watermark manager for the current shop. It passes true as its second argument,
        /// as DefaultWatermarkSetting below also does.
        /// </summary>
        private void WatermarkManage_Click(object sender, RoutedEventArgs e)
        {
            WatermarkManage window = new WatermarkManage(_shop, true);
            window.ShowDialog();
        }
        /// <summary>
        /// Opens the add-watermark dialog for the shop with its other two arguments left null.
        /// </summary>
        private void WatermarkAdd_Click(object sender, RoutedEventArgs e)
        {
            AddWatermark window = new AddWatermark(_shop, null, null);
            window.ShowDialog();
        }
        private void WatermarkDefault_Click(object sender, RoutedEventArgs e)
        {
            DefaultWatermarkSetting window = new DefaultWatermarkSetting(_shop, true);
            window.ShowDialog();
        }
        /// <summary>
        /// Builds a timed watermark task from the selected products that already have a ProductId.
        /// A null or 0 ProductId fails the &gt; 0 test, so those items are dropped.
        /// </summary>
        private void TimingAdd_Click(object sender, RoutedEventArgs e)
        {
            // Take(100) keeps the first 100 online products in selection order, so a larger
            // selection is trimmed rather than rejected.
            var productArray = _viewModel.GetSelectedItems()
                .Where(o=>o.ProductId>0)
                .Take(100)
                .ToArray();
            // Stops with a message when the filtered array fails the extension check. The dialog
            // is never opened in that case.
            if (!productArray.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("需选择线上产品");
                return;
            } 
            // This and the next check only inform the user. Execution continues with the already
            // filtered and trimmed array.
            if (_viewModel.GetSelectedItems().Where(o => o.ProductId == 0 || o.ProductId == null).Count() > 0)
            {
                MessageBoxHelper.ShowMessage("仅支持线上产品,已自动过滤本地产品");          
            }
            // Compares the count of the whole selection, local products included, against the 100
            // limit.
            if (_viewModel.GetSelectedItems().Length > 100)
            {        
                MessageBoxHelper.ShowMessage("单次任务最多支持100个产品,已自动取前100个");
            }
            var window = new Watermark.TimingAdd(_shop, productArray, null);
            window.ShowDialog();
        }
        /// <summary>
        /// Lists the timed watermark tasks already scheduled for the shop.
        /// </summary>
        private void TimingManage_Click(object sender, RoutedEventArgs e)
        {
            var window = new Watermark.TimingTaskList(_shop);
            window.ShowDialog();
        }
        #endregion


        #region 售价/销售定价预估
        private void SellintEstimate_Click(object sender, RoutedEventArgs e)
        {
            SellingPriceEstimate estimate = new SellingPriceEstimate();
            estimate.ShowDialog();
        }
        #endregion

        #region 利润预估
        private void ProfitEstimate_Click(object sender, RoutedEventArgs e)
        {
            ProfitEstimate estimate = new ProfitEstimate();
            estimate.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Opens batch price estimation for the selection. The false flag is the only difference
        /// from ProSkuEstimate_Click below, which passes true.
        /// </summary>
        private void ProEstimate_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.CheckIsSelected())
            {
                BatchEstimate estimate = new BatchEstimate(_viewModel.ProductBLL, _viewModel.GetSelectedItems(), false);
                estimate.ShowDialog();
            }
        }
        private void ProSkuEstimate_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.CheckIsSelected())
            {
                BatchEstimate estimate = new BatchEstimate(_viewModel.ProductBLL, _viewModel.GetSelectedItems(), true);
                estimate.ShowDialog();
            }
        }
        /// <summary>
        /// Lets the user pick image kinds and a template, then queues a background watermark task
        /// over the selection.
        /// </summary>
        private void BatchAdd_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.CheckIsSelected())
            {
                // Offers three image kinds: main images, description images and SKU main images.
                var window = new BatchWatermarks(_shop, new[] { DownLoadWatermark.商品主图, DownLoadWatermark.描述图片 , DownLoadWatermark.SKU主图});
                bool? batTem = window.ShowDialog();
                // ShowDialog returns bool?, and true.Equals treats both null and false as "not
                // confirmed".
                if (true.Equals(batTem))
                { 
                    // The delegate type fixes the argument order. The chosen image kinds, the
                    // selected items and the chosen template are passed to ProductBLL.BatchAdd in
                    // that order when the task runs.
                    TaskEngine.AddTask(new GTATask("添加水印", new System.Action<DownLoadWatermark[],AliProductItem[], JSON.GTA.WatermarkTemplate.WatermarlTemplat, GTATask>(_viewModel.ProductBLL.BatchAdd), true, true
                    , window.SelectedItem, _viewModel.GetSelectedItems(),window.SelectTemplat));
                }
            }
           
        }
        private void TaobaoGlobalLogin_Click(object sender, RoutedEventArgs e)
        {
            TaobaoGlobalShopManager window = new TaobaoGlobalShopManager();
            window.ShowDialog();
        }
        /// <summary>
        /// Converts the prices of selected products whose currency differs from the shop's
        /// currency, at a rate the user enters.
        /// </summary>
        private void BatchUpdateCurrencyUnit_Click(object sender, RoutedEventArgs e)
        {
            // This query is deferred, so it is evaluated again against the selection each time it
            // is used below.
            var productArray = _viewModel.GetSelectedItems().Where(o => o.Currency != _shop.Currency);
            if(productArray.IsEmptyAndGreaterThanZero())
            { 
                // The dialog converts from the first mismatched product's currency, even when the
                // selection mixes several foreign currencies.
                var window = new UpdateCurrencyUnit(productArray.First().Currency, _viewModel.CurrentShop.Currency);
                bool? result = window.ShowDialog();
                if (true.Equals(result))
                { 
                    // Queues ProductBLL.UpdateCurrencyUnit with the rate from the dialog and the
                    // mismatched products.
                    TaskEngine.AddTask(new GTATask("批量更新币种单位", new System.Action<double, AliProductItem[], GTATask>(_viewModel.ProductBLL.UpdateCurrencyUnit), true, true, window.Rate, productArray.ToArray()));
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("选择的产品中没有货币与店铺货币不一致的产品");
            }
        }
        /// <summary>
        /// Hands the whole view model to the download-by-conditions dialog.
        /// </summary>
        private void DownloadByConditions_Click(object sender, RoutedEventArgs e)
        {
            DownloadProductByConditions window = new DownloadProductByConditions(_viewModel);
            window.ShowDialog();
        }

        /// <summary>
        /// Whitens product images in three stages. The user picks a type and image, then the
        /// products are loaded in the background. A gallery window shows the SKU images, and OK
        /// uploads the results.
        /// </summary>
        private void BatchImageWhite_Click(object sender, RoutedEventArgs e)
        {
            
            if (_viewModel.CheckIsSelected())
            {
                BatchImageWhite whiteWindow = new BatchImageWhite();
                if (true.Equals(whiteWindow.ShowDialog()))
                { 
                    var type = whiteWindow.SelectType;
                    var img = whiteWindow.SelectImg;
                    // Shows the wait message until the background load's callback clears
                    // IsLoadingData.
                    _viewModel.ProductBLL.IsLoadingData = true;
                    _viewModel.ProductBLL.WaitMessage = "正在加载图片，请稍后...";
                    // ThreadProxy.Execute runs the first delegate and passes its outcome to the
                    // second delegate. That outcome exposes IsSucceeded and Result.
                    ThreadProxy.Execute(() =>
                    {
                        var selectedItems = _viewModel.GetSelectedItems();//选择到的数据
                        // Loads the full entity for each selected item through ProductId.Value, so
                        // every selected item needs a ProductId here.
                        var items = selectedItems.Select(p => _viewModel.ProductBLL.ProductLogic.GetEntity(p.ProductId.Value)).ToList();
                        List<ImagesData> imgs = new List<ImagesData>();
                        for(int i = 0; i < items.Count; i++)
                        {
                            if (type == MarketImageType.WhiteImage)
                            {
                                for (int j = 0; j < imgs.Count; j++)
                                {
                                    imgs[j].Img = (header, body, footer) => img;
                                }
                            }                                
                            else
                                imgs.Add(new ImagesData { Tag = i, Title = items[i].SubjectTrans, Img = (header,body,footer) => img });
                        }
                        // Returns both lists together so the callback can read the loaded products
                        // as Item1.
                        return Tuple.Create(items,imgs);
                    }, result => 
                    {
                        // Clears the loading flag before checking the outcome, so the wait message
                        // also ends on failure.
                        _viewModel.ProductBLL.IsLoadingData = false;
                        if (result.IsSucceeded)
                        {
                            WindowBase window = new WindowBase();
                            var gallery_sku = new ImageGallery_SKU();
                            // Hides the gallery's progress display and disables the gallery, so
                            // the pages are shown without being edited.
                            gallery_sku.TaskProgress.Visibility = System.Windows.Visibility.Collapsed;
                            gallery_sku.IsEnabled = false;
                            // Page setup, window configuration and ShowDialog all run inside the
                            // gallery's Loaded handler, in that order.
                            gallery_sku.Loaded += delegate
                            {
                                // LoadWhiteBack turns the loaded products into one SKU group each,
                                // and these become the gallery pages.
                                gallery_sku.InitializePages(LoadWhiteBack(result.Result.Item1), 0, 0);

                                if (window != null)
                                {
                                    window.SetBodyContent(gallery_sku);
                                    window.WindowTitleContent = "图片白底";
                                    window.WindowTitleVisibility = Visibility.Visible;
                                    window.OkButtonIsVisibility = true;
                                    window.CancelButtonIsVisibility = true;
                                    window.MinButtonIsVisibility = true;
                                    window.MaxButtonIsVisibility = true;
                                    window.CloseButtonIsVisibility = true;
                                    // OK does not close the window itself. It only closes after an
                                    // upload callback succeeds, so a failed upload leaves the
                                    // gallery open.
                                    window.OkClick += delegate
                                        {
                                            // SaveImage is given a callback that receives the
                                            // gallery together with the shop id.
                                            new UploadImageSKU().SaveImage((ImageGallery_SKU skuGal) =>
                                            {
                                                _viewModel.ProductBLL.IsLoadingData = true;
                                                _viewModel.ProductBLL.WaitMessage = "正在上传图片，请稍后...";
                                                ThreadProxy.Execute(() =>
                                                {
                                                    List<string> errorMessages = new List<string>();
                                                    // IsBack gates the upload. Without it, the job
                                                    // returns an empty string and a single error, which
                                                    // the callback reports as a partial failure.
                                                    if (skuGal.IsBack)
                                                    {
                                                        // ChangeImgFromTaobaoSKU returns a pair, and its
                                                        // Item2 holds the error messages.
                                                        return skuGal.ChangeImgFromTaobaoSKU();
                                                    }
                                                    else
                                                    {
                                                        errorMessages.Add("没有生成白底图片");
                                                        return new Tuple<string, List<string>>("", errorMessages);
                                                    }                                                        
                                                }, (uploadResult) =>
                                                {
                                                    _viewModel.ProductBLL.IsLoadingData = false;
                                                    if (uploadResult.IsSucceeded)
                                                    {
                                                        // An empty error list means every image was
                                                        // replaced. Otherwise the window closes and only the
                                                        // first error is shown.
                                                        if (uploadResult.Result.Item2.Count == 0)
                                                        {
                                                            window.Close();
                                                            MessageBoxHelper.ShowMessage("全部图片替换成功");
                                                        }
                                                        else
                                                        {
                                                            string message = uploadResult.Result.Item2.FirstOrDefault();
                                                            window.Close();
                                                            MessageBoxHelper.ShowMessage(string.Format("部分图片替换失败，{0}", message));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A failed job leaves the window open so the user
                                                        // can retry.
                                                        MessageBoxHelper.ShowMessage("图片替换失败", MessageType.Error);
                                                    }
                                                });
                                            }, _viewModel.CurrentShop.ShopId);
                                        };
                                    // Redraws the window once it has loaded.
                                    window.Loaded += delegate
                                    {
                                        window.ReDrawing();
                                    };
                                    window.ShowDialog();
                                }
                            };
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage("图片白底失败");
                        }
                    });
                }              
            }           
        }

        #region 白底图片
        /// <summary>
        /// Maps each product to one SKU_Group, with one SKU_Item per entry in its SKUInfo. An empty
        /// product list gives an empty result.
        /// </summary>
        public List<SKU_Group> LoadWhiteBack(List<AliProduct> products)
        {
            return products.Select(productInfo =>
            {
                var skugroup = new SKU_Group
                {
                    OfferNumber = productInfo.AlibabaProductId.HasValue?productInfo.AlibabaProductId.Value:0,
                    ListingSite = ListingSite.Taobao,
                    SubjectTrans = productInfo.SubjectTrans,
                    UserID = _viewModel.AuthInfo.AliId,
                    DetailUrlAlibaba = productInfo.DetailUrl,
                    ProductExtendInfoList = new List<SKU_Item>()
                };
                // SKUInfo is enumerated directly, so every product must carry a SKU list, even an
                // empty one.
                foreach (var skuitem in productInfo.SKUInfo)
                {
                    skugroup.ProductExtendInfoList.Add(new SKU_Item
                    {
                        MainImageInfo = skuitem.Img,
                        ImageList = skuitem.PropImg == null ? "" : skuitem.PropImg.url,
                        ShowWhiteSku = true
                    });
                }
                return skugroup;
            }).ToList();
        }
        #endregion

        #region 本地查询
        /// <summary>
        /// Reloads the data with whatever search text ProductBLL currently holds.
        /// </summary>
        private void OfflineSearch_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ProductBLL.RefreshData();
        }

        /// <summary>
        /// Stores each keystroke as the search text, but reloads only when the box becomes blank.
        /// Clearing the box restores the full list at once, while typing waits for Enter.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txt = (TextBox)sender;
            _viewModel.ProductBLL.Search = txt.Text;
            if(string.IsNullOrWhiteSpace(_viewModel.ProductBLL.Search))
            {
                _viewModel.ProductBLL.RefreshData();
            }
            
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // A blank search already reloaded in TextBox_TextChanged, so Enter only reloads
                // non-blank text.
                if(!string.IsNullOrWhiteSpace(_viewModel.ProductBLL.Search))
                { 
                    _viewModel.ProductBLL.RefreshData();
                }
            }
        }
        #endregion
        #region 搜索出来是空的，重置按钮显示
        /// <summary>
        /// Shows the reset button only when the list is empty and at least one search condition is
        /// selected.
        /// </summary>
        private void productList_ItemsCurrentChanged(object sender, System.EventArgs e)
        {
            // If productList, its ListView or its Items is null, the left side is null. Null is
            // not equal to 0, so the button stays collapsed.
            if(productList?.ListView?.Items?.Count==0
                && _viewModel?.SelectedSearchItem?.Count > 0 )
            {
                bdReset.Visibility = Visibility.Visible;
            }
            else
            {
                bdReset.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
