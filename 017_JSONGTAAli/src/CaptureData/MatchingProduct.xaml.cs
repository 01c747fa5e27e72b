/*
 * Drives a step-by-step dialog that turns one captured product into an Ali product draft, using a
 * CaptureDataViewModels instance that is both the data context and the shared state. The field
 * currentVisibilityLayer records the current step, and each step shows or hides panels and
 * buttons. The next, previous and save handlers switch on that step. Slow work runs through
 * ThreadProxy.Execute, and each callback clears the wait indicator, reports errors, and then
 * advances the step. Other handlers add, remove, translate, watermark, drag and export images, and
 * manage product templates. A persisted setting picks which image source the add-picture button
 * opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using GTA.Collect.Model.CollectBox;
using JSON.Translators;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.IO;
using System.Windows.Input;
using JSON.GTA.Controls;
using System.Net;
using Image = JSON.GTA.Controls.Image;
using SelectImageUriEventArgs = JSON.GTA.ControlLibrary.SelectImageUriEventArgs;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// MatchingProduct.xaml 的交互逻辑
    /// </summary>
    public partial class MatchingProduct : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// The view model set as DataContext in the constructor, so XAML bindings and these
        /// handlers read and change the same object.
        /// </summary>
        CaptureDataViewModels _captureViewModels;

        /// <summary>
        /// Current wizard step. The constructor sets it to 1. NextStep raises it to 2,
        /// OpenSkuAttrMatch to 3, and GotoDetailHtml to 4. PrviousStep_Click lowers it only from 2
        /// or 3.
        /// </summary>
        private int currentVisibilityLayer = 0;

        /// <summary>
        /// Detail-image chooser. The delete, select-all and invert-selection buttons forward their
        /// clicks to it.
        /// </summary>
        ChooseDetailImage chooseDetailImage = null;

        /// <summary>
        /// True only while ListBox_IsVisibleChanged puts the saved selection back. It stops
        /// ListBox_SelectionChanged from writing partial selections into the model during that
        /// loop.
        /// </summary>
        bool IsSelectionChanged = false;

        /// <summary>
        /// The toShops and capturePro arguments go straight into the view model. The
        /// detailTemplates delegate is stored for BtAddHtml_Click.
        /// </summary>
        public MatchingProduct(global::GTA.Collect.Model.CollectBox.CaptureProduct capturePro,
            OnlineShop[] toShops, JSON.GTA.CaptureData.CaptureDelegate.CallBackDetailTemplates detailTemplates)
        {
            InitializeComponent();
            if (capturePro == null)
                new ArgumentNullException("capturePro");
            this.DataContext = _captureViewModels = new CaptureDataViewModels(capturePro, toShops);
            _captureViewModels.DetailTemplateCallBack = detailTemplates;
            currentVisibilityLayer = 1;
            // Reads the persisted image-source choice so the settings menu opens with the matching
            // item checked. A blank value is treated as "1", the same default AddPicture_Click
            // uses.
            string str = SettingBLL.CreateInstance().GetSetting(SettingKeys.Ali_ImageOperation);
            if (!string.IsNullOrWhiteSpace(str))
            {
                setMenuCheck(str);
            }
            else
            {
                setMenuCheck("1");
            }
        }
        #region 方法
        /// <summary>
        /// Steps back one layer. From 2, it shows the image, template and combo controls of step 1
        /// again and selects CaptureDatas[0]. From 3, it shows the product-attribute panel and
        /// selects CaptureDatas[1]. Any other layer does nothing.
        /// </summary>
        private void PrviousStep_Click(object sender, RoutedEventArgs e)
        {
            switch (currentVisibilityLayer)
            {
                case 2:
                    isPlusWaterImage.Visibility = Visibility.Visible;
                    btnClearImage.Visibility = Visibility.Visible;
                    grBasis.Visibility = Visibility.Visible;
                    _comboBox.Visibility = Visibility.Visible;
                    _comboBox1.Visibility = Visibility.Visible;
                    _comboBox2.Visibility = Visibility.Visible;
                    btnDeleteImg.Visibility = Visibility.Visible;

                    btnTranslation.Visibility = Visibility.Visible;

                    spProductAttr.Visibility = Visibility.Collapsed;
                    btnPreviousStep.Visibility = Visibility.Collapsed; //隐藏上一步按钮
                    Add_picture.Visibility = Visibility.Visible;
                    Add_pictureSet.Visibility = Visibility.Visible;
                    basicInfo.Visibility = Visibility.Visible;
                    currentVisibilityLayer--;
                    // The CaptureDatas index moves with the step (layer 1 to index 0, layer 2 to
                    // 1, layer 3 to 2), so the side list stays on the visible step.
                    _captureViewModels.CaptureDataSelect = _captureViewModels.CaptureDatas[0];
                    break;
                case 3:
                    spProductAttr.Visibility = Visibility.Visible;
                    spSkuAttr.Visibility = Visibility.Collapsed; //隐藏sku配置
                    btnNextStep.Visibility = Visibility.Visible;
                    btnSave.Visibility = Visibility.Collapsed;
                    // Decrementing here returns the layer to 2. The Next button is shown again
                    // because step 3 replaced it with Save.
                    currentVisibilityLayer--;
                    _captureViewModels.CaptureDataSelect = _captureViewModels.CaptureDatas[1];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 设置按钮样式 --编辑详情
        /// </summary>
        private void SetFourStepStyle()
        {
            // Shows the SKU panel with Next, hides Save, Save-images and the detail-image tools
            // (through CloseDetailStyle), and hides the image chooser panel. The layer counter is
            // left unchanged.
            spSkuAttr.Visibility = Visibility.Visible;
            btnNextStep.Visibility = Visibility.Visible;
            btnSave.Visibility = Visibility.Collapsed;
            btnOtherSaveImage.Visibility = Visibility.Collapsed;
            CloseDetailStyle();

            spSkuAttr.Visibility = Visibility.Visible;
            spChooseImage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// sku属性下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextStep_Click(object sender, RoutedEventArgs e)
        {
            // Only layers 1 and 2 do work here. At layer 3 this button is hidden and Save takes
            // over. Exceptions thrown while starting the work are shown in a message box. Failures
            // inside the worker reach the callbacks instead.
            try
            {
                switch (currentVisibilityLayer)
                {
                    case 1:
                        // Step 1 needs a chosen product template. Basic info is saved on the UI
                        // thread first, and then the main images are processed on a worker with
                        // the current watermark flag. NextResult moves on only if that processing
                        // succeeds.
                        if (ValidationMainImg())
                        {
                            _captureViewModels.IsWaiting = true;
                            _captureViewModels.SaveBasicInfo();//基础属性保存
                            ThreadProxy.Execute(new Action(() =>
                            {
                                _captureViewModels.MainImageOperation(_captureViewModels.MainImages.ToArray(), _captureViewModels.IsPlusWaterImage);
                            }), NextResult);
                        }
                        break;
                    case 2:
                        //保存：对SKU属性检验
                        _captureViewModels.WaitMessage = CaptureLang.MatchPropertyExecuting;
                        // The view model's execute method matches product properties on a worker.
                        // matchProperCallBack then opens the SKU step.
                        ThreadProxy.Execute(_captureViewModels.execute, matchProperCallBack);
                        break;
                }
            }
            catch (Exception ex)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Hides the seven detail-image editing controls. ShowDetailStyle reverses exactly the same
        /// set.
        /// </summary>
        public void CloseDetailStyle()
        {
            isPlusWaterImageDetail.Visibility = Visibility.Collapsed;
            TBChooseImageWidth.Visibility = Visibility.Collapsed;
            TxtWidth.Visibility = Visibility.Collapsed;
            BtRemoveSelectImage.Visibility = Visibility.Collapsed;
            BtAllSelect.Visibility = Visibility.Collapsed;
            BtReverseSelection.Visibility = Visibility.Collapsed;
            BtAddImage.Visibility = Visibility.Collapsed;
        }

        public void ShowDetailStyle()
        {
            isPlusWaterImageDetail.Visibility = Visibility.Visible;
            TBChooseImageWidth.Visibility = Visibility.Visible;
            TxtWidth.Visibility = Visibility.Visible;
            BtRemoveSelectImage.Visibility = Visibility.Visible;
            BtAllSelect.Visibility = Visibility.Visible;
            BtReverseSelection.Visibility = Visibility.Visible;
            BtAddImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shared callback shape: clear the wait state, show the error if there is one, otherwise
        /// continue to the detail step. A null result does nothing beyond clearing the wait state.
        /// </summary>
        private void setSkuAttrCallBack(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                    ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                    GotoDetailHtml();
            }
        }
        /// <summary>
        /// When property matching succeeds, selects CaptureDatas[2] and opens the SKU panel, which
        /// raises the layer to 3.
        /// </summary>
        private void matchProperCallBack(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                    ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                {
                    //选项跳转
                    _captureViewModels.CaptureDataSelect = _captureViewModels.CaptureDatas[2];
                    //打开下一步按钮
                    OpenSkuAttrMatch();
                }
            }
        }
        /// <summary>
        /// 打开SKu属性匹配控件
        /// </summary>
        private void OpenSkuAttrMatch()
        {
            spProductAttr.Visibility = Visibility.Collapsed;//隐藏产品属性界面控件
            spSkuAttr.Visibility = Visibility.Visible;//显示Sku属性界面控件
            btnSave.Visibility = Visibility.Visible;//显示保存
            btnNextStep.Visibility = Visibility.Collapsed;//隐藏下一歩
            //sku属性初始化
            if (_captureViewModels.IsChangeCategory)
            {
                _captureViewModels.InidSkuData();
                _captureViewModels.IsChangeCategory = false;
            }
            currentVisibilityLayer++;
        }

        /// <summary>
        /// Same flow as setSkuAttrCallBack. On success it moves to the detail step.
        /// </summary>
        private void chooseDetailImageCallback(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                    ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                    GotoDetailHtml();
            }
        }

        /// <summary>
        /// Goes the detailt HTML.
        /// </summary>
        private void GotoDetailHtml()
        {
            // Hides the editing panels, shows Save and Save-images, raises the layer, and turns on
            // the wait indicator with a loading message. This method does not clear the indicator
            // itself.
            CloseDetailStyle();
            spSkuAttr.Visibility = Visibility.Collapsed;
            btnNextStep.Visibility = Visibility.Collapsed;
            spChooseImage.Visibility = Visibility.Collapsed;
            btnSave.Visibility = Visibility.Visible;
            btnOtherSaveImage.Visibility = Visibility.Visible;
            _captureViewModels.IsWaiting = true;
            _captureViewModels.WaitMessage = "加载详情.....";
            currentVisibilityLayer++;
        }

        /// <summary>
        /// Called after step 1's image processing. On success it selects CaptureDatas[1] and runs
        /// NextStep, which moves to layer 2.
        /// </summary>
        private void NextResult(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            if (result != null)
            {
                if (result.HasError)
                    ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                {
                    _captureViewModels.CaptureDataSelect = _captureViewModels.CaptureDatas[1];//选项跳转;
                    NextStep();
                }
            }
        }


        /// <summary>
        /// 加载描述
        /// </summary>
        private void LoadDetailInfo(int SelectedIndex)
        {
            // Details are loaded and the extra images are moved only when the editor HTML is still
            // blank, so a second save does not add the images again. Example: with 9 images and
            // SelectedIndex 0, the 7th to 9th become three img tags in front of the HTML, and
            // Images keeps the first 6. With any other index the extra 3 are dropped.
            if (string.IsNullOrWhiteSpace(_captureViewModels.EditorHtml))
            {
                _captureViewModels.LoadDetails();//加载描述

                //把前6张图片添加到描述之前
                if (_captureViewModels.AliProductConvert.Images?.Length > 6)
                {
                    if (SelectedIndex == 0)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        foreach (var item in _captureViewModels.AliProductConvert.Images.Skip(6))
                        {
                            stringBuilder.AppendFormat(@"<img class=""detail-desc-decorate-image"" src=""{0}"" />", item.ImageUri);
                        }
                        _captureViewModels.EditorHtml = stringBuilder.ToString() + _captureViewModels.EditorHtml;
                    }
                    // Trimming to 6 also happens when SelectedIndex is not 0. The extra images
                    // then appear nowhere.
                    _captureViewModels.AliProductConvert.Images = _captureViewModels.AliProductConvert.Images.Take(6).ToArray();
                }
            }
            // Always refreshes the description from the selected template, even when the HTML was
            // already filled.
            _captureViewModels.SelectTemplateChange(); //刷新描述模板
        }

        /// <summary>
        /// Rebuilds the product's image list from the current MainImages, after the main-image
        /// processing, so step 2 and later use the processed URIs. It then hides the step-1
        /// controls, shows step 2, calls InitDatas, and moves from layer 1 to 2.
        /// </summary>
        private void NextStep()
        {
            var imageUrls = _captureViewModels.MainImages.Select(m => m.ImageUri).ToArray();
            _captureViewModels.AliProductConvert.Images = AliProductImage.Create(imageUrls);
            grBasis.Visibility = Visibility.Collapsed;
            btnDeleteImg.Visibility = Visibility.Collapsed;
            isPlusWaterImage.Visibility = Visibility.Collapsed;
            btnClearImage.Visibility = Visibility.Collapsed;
            btnTranslation.Visibility = Visibility.Collapsed;
            spProductAttr.Visibility = Visibility.Visible;
            btnPreviousStep.Visibility = Visibility.Visible;
            Add_picture.Visibility = Visibility.Collapsed;
            Add_pictureSet.Visibility = Visibility.Collapsed;
            basicInfo.Visibility = Visibility.Collapsed;
            btnOtherSaveImage.Visibility = Visibility.Collapsed;
            //生成图片和sku添加颜色按钮
            _comboBox.Visibility = Visibility.Collapsed;
            _comboBox1.Visibility = Visibility.Collapsed;
            _comboBox2.Visibility = Visibility.Collapsed;

            _captureViewModels.InitDatas();
            currentVisibilityLayer++;
        }

        /// <summary>
        /// Watermarks are allowed only for local file images. A URI that parses as absolute but is
        /// not a file, or that does not parse, unchecks the box with a message.
        /// </summary>
        private void waterMark_Checked(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            var productImage = (cb.Tag as CaptureValues).CustomImage;
            try
            {
                if (cb.IsChecked == true && productImage != null)
                {
                    Uri imageUri;
                    if (Uri.TryCreate(productImage.ImageUri.CompletionUri(), UriKind.Absolute, out imageUri))
                    {
                        if (!imageUri.IsFile)
                        {
                            ControlLibrary.MessageBoxHelper.ShowMessage("网络图片不能添加水印");
                            cb.IsChecked = false;
                            return;
                        }
                    }
                    else
                    {
                        ControlLibrary.MessageBoxHelper.ShowMessage("无效的图片地址，不能加水印");
                        cb.IsChecked = false;
                    }
                }
            }
            finally
            {
                // Runs on every path, including the early return, so IsWatermark always matches
                // the box's final checked state. Example: an http image ends with the box
                // unchecked and IsWatermark false.
                if (productImage != null)
                    productImage.IsWatermark = cb.IsChecked == true;
            }
        }

        /// <summary>
        /// Step 1 can continue only after a product template is selected through SelectBasisInfo,
        /// for example by UseTemplate_Click.
        /// </summary>
        private bool ValidationMainImg()
        {
            if (_captureViewModels.SelectBasisInfo == null)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("请选择产品模板！");
                return false;
            }
            return true;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Opens the template editor as a modal dialog with no existing template, which creates
            // a new one. Editor_Click passes the template bound to the clicked link instead.
            AddProductBasisDataInteractive addbasis = new AddProductBasisDataInteractive(_captureViewModels.CurrentShop, null);
            addbasis.ShowDialog();
        }

        private void Editor_Click(object sender, RoutedEventArgs e)
        {
            var editorInfo = (sender as System.Windows.Documents.Hyperlink).Tag as BasisProductConfigInfo;
            AddProductBasisDataInteractive addbasis = new AddProductBasisDataInteractive(_captureViewModels.CurrentShop, editorInfo);
            addbasis.ShowDialog();
        }

        public void EditorHtml_Click(object sender, RoutedEventArgs e)
        {
            var temp = (sender as Hyperlink).Tag as JSON.GTA.Entity.DetailTemplateEntity;
            // Passes the template bound to the clicked link to the view model. UpdateTemplate
            // decides what changes.
            _captureViewModels.UpdateTemplate(temp);
        }

        private void SelectChanged_Click(object sender, SelectionChangedEventArgs e)
        {
            _captureViewModels.SelectTemplateChange();
        }

        private void Deletedescribe_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.Entity.DetailTemplateEntity detailTemplate = (sender as Hyperlink).Tag as JSON.GTA.Entity.DetailTemplateEntity;

            // Deletes the detail template on a worker. The callback reloads the template list
            // whether or not the delete failed, and then shows any error.
            ThreadProxy.Execute(new Action(new JSON.GTA.CaptureData.TemplateViewModel(false, null, detailTemplate).Delete), (ThreadProxyCallbackResult relust) =>
             {
                 _captureViewModels.LoadTemplatesList(false);
                 if (relust.HasError)
                 {
                     ControlLibrary.MessageBoxHelper.ShowMessage(relust.Error.Message);
                 }
             });
        }

        /// <summary>
        /// Appends the template.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        public void BtAddHtml_Click(object sender, RoutedEventArgs e)
        {
            // Calls the template delegate given to the constructor with true and a copy of the
            // current template names (or null if there is no list). It then reloads the list with
            // false.
            _captureViewModels.DetailTemplateCallBack(true, _captureViewModels.DetailMoudlNameList == null ? null : _captureViewModels.DetailMoudlNameList.ToList(), null);
            _captureViewModels.LoadTemplatesList(false);
        }

        private void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            // The button sits directly in a Popup whose PlacementTarget is the TextBox to
            // translate. The popup is closed before the asynchronous call starts.
            var popup = (sender as Button).Parent as Popup;
            if (popup.IsOpen)
                popup.IsOpen = false;

            var text = popup.PlacementTarget as TextBox;
            // On success the translated text replaces the box contents. UpdateSource pushes it
            // into the bound property at once, whatever the binding's update trigger is. The box
            // is re-enabled whether or not translation succeeded.
            new JSON.GTA.BLL.TranslatorBLL(_captureViewModels.CurrentShop).AsyncTranslate(text.Text, false, (isSuccess, result) =>
              {
                  if (isSuccess)
                  {
                      text.Text = result;
                      text.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                  }
                  text.IsEnabled = true;
              });
        }


        /// <summary>
        /// Generic callback: clears only IsWaiting (not WaitMessage) and shows any error. A null
        /// result is ignored.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            if (result != null && result.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }


        /// <summary>
        /// The combo index is read on the UI thread before the worker starts, because the worker
        /// cannot touch controls. The worker then loads the detail info with that index and saves
        /// the draft. SaveAliProductDraft's return value becomes result.Result.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _captureViewModels.IsWaiting = true;
            _captureViewModels.WaitMessage = "正在保存...";
            var index = _comboBox.SelectedIndex;
            ThreadProxy.Execute(() =>
            {
                LoadDetailInfo(index);
                return _captureViewModels.SaveAliProductDraft();
            }, SaveCallBack);


        }

        /// <summary>
        /// A true result reports the import into the current shop, deletes the temporary images,
        /// and sets DialogResult, which closes this modal window. A false result with no error
        /// shows nothing.
        /// </summary>
        private void SaveCallBack(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                    ControlLibrary.MessageBoxHelper.ShowMessage("保存失败！" + Environment.NewLine + result.Error.Message);
                else if (Convert.ToBoolean(result.Result))
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage(string.Format("已成功导入1个产品到{0}店铺，请至该店铺进行查看", _captureViewModels.CurrentShop.Nickname));
                    _captureViewModels.DeleteImageTempporary();
                    this.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// 验证详情HTML中的字段
        /// 如果全部为英文和数字则提示是否继续发布
        /// </summary>
        /// <param name="html"></param>
        public bool ValiDetailHtml(string html)
        {
            // Matches any run of characters above code point 0xFF, so the result is true if the
            // HTML contains at least one such character. Example: "Size 10cm" gives false, and
            // text with Chinese characters gives true.
            Regex reg = new Regex(@"[^\x00-\xFF]+", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (reg.IsMatch(html))
                return true;
            return false;
        }

        private void ClearImage_Click(object sender, RoutedEventArgs e)
        {
            // Removes every main image at once, whether selected or not. Delete_Click removes only
            // the selected ones.
            _captureViewModels.MainImages.Clear();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The query is lazy, so the guard and ToArray both read the IsSelect flags as they are
            // at click time. Image_MouseLeftButtonDown toggles those flags.
            var selects = (from item in _captureViewModels.MainImages where item.IsSelect == true select item);
            if (selects.IsEmptyAndGreaterThanZero())
            {
                _captureViewModels.IsWaiting = true;
                ThreadProxy.Execute(_captureViewModels.RemoveImage, selects.ToArray<ImageInfo>(), DefaultCallBack);
            }
        }

        /// <summary>
        /// DeleteDetail_Click, BtAllSelect_Click and BtReverseSelection_Click only forward to the
        /// chooseDetailImage field.
        /// </summary>
        private void DeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            chooseDetailImage.Delete_Click();
        }

        /// <summary>
        /// Adds the images picked in the editor to DetailsImages, skipping any whose ImageUri
        /// already exists there. Example: picking A, B and an existing C adds A and B and shows one
        /// duplicate message.
        /// </summary>
        private void BtAddImage_Click(object sender, RoutedEventArgs e)
        {
            var optionImage = new ImageOperationEditor(_captureViewModels);
            if (optionImage.ShowDialog() == true)
            {
                var isrepeat = false;
                foreach (var item in optionImage.SelectImage)
                {
                    var isfirt = _captureViewModels.DetailsImages.FirstOrDefault(p => p.ImageUri == item.ImageUri);
                    if (isfirt == null)
                    {
                        _captureViewModels.DetailsImages.Add(item);
                    }
                    else
                    {
                        isrepeat = true;
                    }
                }

                if (isrepeat)
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage("添加的图片有重复");
                }
            }
        }

        private void BtAllSelect_Click(object sender, RoutedEventArgs e)
        {
            chooseDetailImage.SelectAll_Click();
        }

        private void BtReverseSelection_Click(object sender, RoutedEventArgs e)
        {
            chooseDetailImage.Inverse_Click();
        }

        private void Translate_Click(object sender, RoutedEventArgs e)
        {
            MatchSkuPropertyData propertyBeforeTranslate = (sender as Button).Tag as MatchSkuPropertyData;
            _captureViewModels.Translate(propertyBeforeTranslate);
        }

        private void TranslateAli_Click(object sender, RoutedEventArgs e)
        {
            _captureViewModels.TranslateAli();
        }

        /// <summary>
        /// Fills the event's image list from the chosen source. Local and Online set Cancel from
        /// the helper's return value. Any other type opens the image editor and leaves Cancel
        /// untouched, so closing the editor without OK just leaves Images unset.
        /// </summary>
        private void productImages_SelectImage(object sender, SelectImageEventArgs e)
        {
            if (e.Type == SelectImageType.Local)
            {
                IEnumerable<Uri> uris;
                e.Cancel = !SelectImageHelper.SelectLocalImages(out uris, true, true, true);
                if (!e.Cancel)
                    e.Images = uris.Select(item => item.AbsoluteUri);
            }
            else if (e.Type == SelectImageType.Online)
            {
                IEnumerable<Uri> uris;
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out uris, true);
                if (!e.Cancel)
                {
                    e.Images = uris.Select(item => item.AbsoluteUri);
                }
            }
            else
            {
                var optionImage = new ImageOperationEditor(_captureViewModels);
                if (optionImage.ShowDialog() == true)
                {
                    e.Images = optionImage.SelectImage.Select(i => i.ImageUri);
                }
            }
        }

        /// <summary>
        /// Opens the local picker and makes the first chosen, non-blank URI the CustomImage of the
        /// CaptureValues bound to the button.
        /// </summary>
        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            var args = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.Local);
            productImages_SelectImage(this, args);
            string uri = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                uri = args.Images.FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(uri))
                {
                    (((ControlLibrary.ImageButton)sender).Tag as CaptureValues).CustomImage = AliProductImage.Create(uri);
                }
            }
        }

        /// <summary>
        /// Same as selectLocalImage_Click with the online picker. The image stays empty when the
        /// picker is cancelled, so nothing is assigned.
        /// </summary>
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            var args = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.Online);
            productImages_SelectImage(this, args);
            var image = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                image = args.Images.FirstOrDefault();
            }
            if (!string.IsNullOrWhiteSpace(image))
            {
                (((ControlLibrary.ImageButton)sender).Tag as CaptureValues).CustomImage = AliProductImage.Create(image);
            }
        }

        /// <summary>
        /// Image-bank variant. It uses the Capture type, which productImages_SelectImage sends to
        /// the image editor branch.
        /// </summary>
        private void selectImageBank_Click(object sender, RoutedEventArgs e)
        {
            var args = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.Capture);
            productImages_SelectImage(this, args);
            var image = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                image = args.Images.FirstOrDefault();
            }
            if (image != null)
            {
                (((ControlLibrary.ImageButton)sender).Tag as CaptureValues).CustomImage = AliProductImage.Create(image);
            }
        }

        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            (((ControlLibrary.ImageButton)sender).Tag as CaptureValues).CustomImage = null;
        }

        /// <summary>
        /// The URL must be absolute, because it is passed to new Uri(string), which throws on a
        /// relative string. AddForThread adds the item through MainImages rather than directly.
        /// </summary>
        private void AddMainImagesImg(string imageurl)
        {
            ImageInfo vmimage = new ImageInfo
            {
                ImageUri = imageurl,
                ImageName = _captureViewModels.GetImageName(new Uri(imageurl))
            };
            _captureViewModels.MainImages.AddForThread(vmimage);
        }

        private void AddImages(SelectImageType type)
        {
            // The local SelectImageType is cast by its underlying value to the control library's
            // enum of the same name.
            var args = new SelectImageUriEventArgs(AppContext.CurrentShop, (JSON.GTA.ControlLibrary.SelectImageType)type);
            // The image bank returns plain strings that are added one by one here. This branch
            // does not assign args.Images, so the loop below adds images only for the Local and
            // Online branches.
            if (type == SelectImageType.ImageBank)
            {
                string[] uri;
                args.Cancel = !JSON.GTA.Ali.Views.ImageManage.SelectOnlineImages(args.CurrentShop, out uri, false);
                if (!args.Cancel)
                {
                    for (int i = 0; i < uri.Length; i++)
                    {
                        AddMainImagesImg(uri[i]);
                    }
                }
            }
            else
            {
                IEnumerable<Uri> uris;
                if (type == SelectImageType.Local)
                {
                    args.Cancel = !SelectImageHelper.SelectLocalImages(out uris, true, true, true);
                }
                else
                {
                    args.Cancel = !SelectImageHelper.SelectOnlineImages(out uris, true);
                }
                args.Images = uris;
            }
            if (!args.Cancel && args.Images != null)
            {
                foreach (var item in args.Images)
                {
                    AddMainImagesImg(item.AbsoluteUri);
                }
            }

        }

        /// <summary>
        /// The link Tag picks the source: "0" opens the image editor and sets the main images on a
        /// worker, "1" local files, "2" online URLs, "3" the image bank. Any other tag does
        /// nothing.
        /// </summary>
        private void Add_picture_Click(object sender, RoutedEventArgs e)
        {
            string value = (sender as Hyperlink).Tag.ToString();
            try
            {
                switch (value)
                {
                    case "0":
                        ImageOperationEditor optionImage = new ImageOperationEditor(_captureViewModels);
                        if (optionImage.ShowDialog() == true)
                        {
                            _captureViewModels.IsWaiting = true;
                            ThreadProxy.Execute(_captureViewModels.SetMianImage, optionImage.SelectImage.ToArray(), DefaultCallBack);
                        }
                        break;
                    case "1":
                        AddImages(SelectImageType.Local);
                        break;
                    case "2":
                        AddImages(SelectImageType.Online);
                        break;
                    case "3":
                        AddImages(SelectImageType.ImageBank);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends an 8-character random string from StringUtility to the prefix, and tries again
        /// until no file with that name exists. Example: prefix "3" and ".png" give a name like "3"
        /// plus eight random characters plus ".png" inside imagePath.
        /// </summary>
        private static string GetNewFileName(string imagePath, string prefixName, string extensionName)
        {
            string newFileName;
            do
            {
                newFileName = Path.Combine(imagePath, string.Concat(prefixName, StringUtility.BuildRandomString(8), extensionName));
            }
            while (File.Exists(newFileName));
            return newFileName;
        }


        private void btnOtherSaveImage_Click(object sender, RoutedEventArgs e)
        {
            // The folder dialog starts from the last folder used, and the new choice is saved
            // before the export starts. The export runs on a worker, and SaveError reports the
            // outcome.
            var settingBll = JSON.GTA.BLL.SettingBLL.CreateInstance();
            var fb = new System.Windows.Forms.FolderBrowserDialog();
            fb.SelectedPath = settingBll.GetSetting(SettingKeys.SaveAsProductImages);
            if (fb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _captureViewModels.IsWaiting = true;
                _captureViewModels.WaitMessage = "正在保存所有图片....";
                settingBll.SaveSetting(SettingKeys.SaveAsProductImages, fb.SelectedPath);
                ThreadProxy.Execute(SaveImage, fb.SelectedPath, SaveError);
            }
        }

        /// <summary>
        /// Collects main image URIs first. It adds the detail images if there are any, and
        /// otherwise pulls every src="..." value out of the old product's detail HTML. Files are
        /// numbered by list position starting at 1, so main images come first.
        /// </summary>
        public void SaveImage(string SelectedPath)
        {
            using (WebClient client = new WebClient())
            {
                List<string> images = new List<string>();
                foreach (var image in _captureViewModels.MainImages)
                {
                    images.Add(image.ImageUri);
                }
                if (_captureViewModels.DetailsImages != null && _captureViewModels.DetailsImages.Any())
                {
                    foreach (var image in _captureViewModels.DetailsImages)
                    {
                        images.Add(image.ImageUri);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(_captureViewModels.OldProduct?.ProductDeteil))
                {
                    // Each match is the whole src="..." text. The two Replace calls below remove
                    // src= and the quotes so only the URL remains.
                    var mc = Regex.Matches(_captureViewModels.OldProduct.ProductDeteil, "src=\"[^\"]+\"");
                    if (mc.Count > 0)
                    {
                        foreach (var item in mc)
                        {
                            if (!string.IsNullOrWhiteSpace(item?.ToString()))
                            {
                                images.Add(item?.ToString().Replace("src=", "")?.Replace("\"", ""));
                            }
                        }
                    }
                }
                for (int i = 0; i < images.Count; i++)
                {
                    string extension = string.Empty;
                    // The extension is chosen by the first of .jpg, .jpeg, .png or .gif found
                    // anywhere in the URL, and stays empty if none is found. Example:
                    // ".../a.png?x=1" gives ".png".
                    if (images[i].Contains(".jpg"))
                    {
                        extension = ".jpg";
                    }
                    else if (images[i].Contains(".jpeg"))
                    {
                        extension = ".jpeg";
                    }
                    else if (images[i].Contains(".png"))
                    {
                        extension = ".png";
                    }
                    else if (images[i].Contains(".gif"))
                    {
                        extension = ".gif";
                    }
                    try
                    {
                        // Each image is downloaded, converted by ConvertToJPG and written under a
                        // fresh name. The try block is per image, so a failed download or write
                        // skips only that image and the loop continues.
                        File.WriteAllBytes(GetNewFileName(SelectedPath, (i + 1).ToString(), extension), ImageUtility.ConvertToJPG(ImageUtility.DownloadImage(images[i])));
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// The message depends only on result.Error. Failures of single images are caught inside
        /// SaveImage and never reach here.
        /// </summary>
        public void SaveError(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            if (result.Error != null)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("图片保存失败!" + Environment.NewLine + result.Error.Message);
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("图片保存成功!");
            }
        }


        /// <summary>
        /// 属性批量操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BulkChanges_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The clicked menu item's Tag is an index into AttributeOptions. That option is
            // applied to every PropertyOption. Example: Tag "2" sets all of them to
            // AttributeOptions[2].
            int index = Convert.ToInt32(((MenuItem)e.OriginalSource).Tag);
            foreach (CaptureDataViewModels.PropertyOption item in _captureViewModels.PropertyOptions)
            {
                item.SelectedAttributeOption = _captureViewModels.AttributeOptions[index];
            }
        }

        private void ListBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only clicks that come from a Hyperlink inside the list act here. The link's Tag must
            // be the ImageInfo to translate, and the feature works only while the Ali translator
            // is selected.
            if (e.OriginalSource is System.Windows.Documents.Hyperlink)
            {
                if (GTASetting.Current.SelectedTranslator == TranslatorType.Ali)
                {
                    var temp = (ImageInfo)(e.OriginalSource as System.Windows.Documents.Hyperlink).Tag;
                    _captureViewModels.IsWaiting = true;
                    ThreadProxy.Execute(AlitranslateImage, temp, _captureViewModels.MainImages, CallbackMethod);
                }
                else
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage("请在系统配置选择阿里翻译才能使用");
                }
            }
        }

        /// <summary>
        /// Unlike DefaultCallBack, this method dereferences the result without a null check.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            _captureViewModels.IsWaiting = false;
            if (obj.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        /// <summary>
        /// Runs on a worker. It uploads the image as a temporary Ali image, and then opens the
        /// translation dialog on the UI thread through the dispatcher, because windows cannot be
        /// created off that thread. The request asks for Russian only.
        /// </summary>
        public void AlitranslateImage(ImageInfo url, ObservableCollection<ImageInfo> Images)
        {
            if (url != null && !string.IsNullOrWhiteSpace(url.ImageUri))
            {
                var uploadimagequrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(url.ImageUri);

                Dictionary<LanguagesEnum, string[]> keyValuePairs = new Dictionary<LanguagesEnum, string[]>();
                keyValuePairs.Add(LanguagesEnum.Russian, new string[] { uploadimagequrl });
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Images o = new Images(keyValuePairs, ShopType.Ali);
                    if (o.ShowDialog() == true)
                    {
                        var imgdatas = o.datas;
                        // The image is replaced only when the dialog returns a non-blank URL for a
                        // Translate-type entry. The ImageInfo passed in is updated in place, so
                        // bindings on MainImages see the new URI.
                        if (!string.IsNullOrWhiteSpace(imgdatas?.FirstOrDefault()?.SelectChecked?.FirstOrDefault(p => p.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                        {
                            Images.FirstOrDefault(p => p == url).ImageUri = o.datas.FirstOrDefault().SelectChecked.FirstOrDefault(p => p.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                        }
                    }
                }));
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("所选的图片为空");
            }
        }

        public void AlitranslateImages(ImageInfo[] mobileDetailForImageItems, ObservableCollection<ImageInfo> Images)
        {

        }

        private void TranslatesImages_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same selection rule as Delete_Click. It passes the selected images and the main
            // image collection to AlitranslateImages on a worker.
            var selects = (from item in _captureViewModels.MainImages where item.IsSelect == true select item);
            if (selects.IsEmptyAndGreaterThanZero())
            {
                ThreadProxy.Execute(AlitranslateImages, selects.ToArray<ImageInfo>(), _captureViewModels.MainImages, CallbackMethod);
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("所选图片为空");
            }
        }

        #region 属性功能添加翻译  触发翻译 全部 清除
        /// <summary>
        /// Copies each captured attribute value into its custom name for the property bound to the
        /// button. Empty_Click blanks the same custom names.
        /// </summary>
        private void Fill_Click(object sender, RoutedEventArgs e)
        {
            MatchSkuPropertyData propertyBeforeTranslate = (sender as Button).Tag as MatchSkuPropertyData;
            if (propertyBeforeTranslate != null && propertyBeforeTranslate.MatchAttributeValue.IsEmptyAndGreaterThanZero())
            {
                foreach (CaptureValues item in propertyBeforeTranslate.MatchAttributeValue)
                {
                    item.CustomAttrValName = item.CaptureAttributeValue;
                }
            }
        }

        private void Empty_Click(object sender, RoutedEventArgs e)
        {
            MatchSkuPropertyData propertyBeforeTranslate = (sender as Button).Tag as MatchSkuPropertyData;
            if (propertyBeforeTranslate != null && propertyBeforeTranslate.MatchAttributeValue.IsEmptyAndGreaterThanZero())
            {
                foreach (CaptureValues item in propertyBeforeTranslate.MatchAttributeValue)
                {
                    item.CustomAttrValName = "";
                }
            }
        }
        #endregion

        #region 模板表头文字点击事件 删除 引用 编辑
        /// <summary>
        /// Confirms, then deletes the template file by ID on a worker. It uses this window's own
        /// progress bar properties instead of the view model's wait indicator, which
        /// DelProTemplate_Click uses.
        /// </summary>
        private void DeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            var basisProduct = (sender as System.Windows.Documents.Hyperlink).Tag as BasisProductConfigInfo;
            if (ControlLibrary.MessageBoxHelper.ConfirmYesNo(string.Format("确认删除{0}模版！", basisProduct.FileName)))
            {
                IsShowProgressBar = true;
                ProgressMessage = string.Format("正在删除{0}模板....", basisProduct.FileName);
                ThreadProxy.Execute(ProductBasisInfoBLL.CreateInstances().DeleteFilterFile, basisProduct.ID,
                    (ThreadProxyCallbackResult relust) =>
                    {
                        IsShowProgressBar = false;
                        ProgressMessage = "";
                        if (relust.HasError)
                        {
                            ControlLibrary.MessageBoxHelper.ShowMessage(relust.Error.Message);
                        }
                    });
            }
        }
        /// <summary>
        /// Starts a move drag that carries the image's Tag as its data. Image_Drop reads that data
        /// as an AliProductSkuProperty.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                Image vmimage = (Image)sender;
                if (vmimage.Tag != null)
                {
                    DragDrop.DoDragDrop(vmimage, vmimage.Tag, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Swaps CustomImage between the dragged property (target here) and the property bound to
        /// the image dropped on (source here). Nothing happens if either is missing or both are the
        /// same object. Each drop is recorded as use of the image-order function.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            //GtaFunction功能注册批量修改主图、详情图、SKU图排列顺序
            FunctionRecord.Current.Record(GtaFunctions.Ali_TitleImageOperation);
            AliProductSkuProperty source = null;
            AliProductSkuProperty target = e.Data.GetData(typeof(AliProductSkuProperty)) as AliProductSkuProperty;
            Image image = (Image)sender;
            if (image.DataContext is AliProductSkuProperty)
            {
                source = image.DataContext as AliProductSkuProperty;
            }

            if (target != null && source != null && target != source)
            {
                var temp = source.CustomImage;
                source.CustomImage = target.CustomImage;
                target.CustomImage = temp;
            }
        }
        /// <summary>
        /// Saving the current settings as a template needs a category ID above zero. An empty name
        /// is passed.
        /// </summary>
        private void SaveAsOption_Click(object sender, RoutedEventArgs e)
        {
            if (_captureViewModels.SelectBasisInfo.CategoryID > 0)
                _captureViewModels.SaveAsProductBasisData(string.Empty);
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("请选择一个类目");
            }
        }

        //使用模板   teg值为BasisProductConfigInfo 
        private void UseTemplate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // After confirmation, the clicked template becomes SelectBasisInfo, which satisfies
            // ValidationMainImg for step 1.
            var basisProduct = (sender as System.Windows.Documents.Hyperlink).Tag as BasisProductConfigInfo;
            if (ControlLibrary.MessageBoxHelper.ConfirmYesNo(string.Format("确认引用{0}模版！", basisProduct.FileName)))
            {
                _captureViewModels.SelectBasisInfo = basisProduct;
            }
        }

        //编辑模板   teg值为BasisProductConfigInfo 
        private void EditTemplate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var editorInfo = (sender as System.Windows.Documents.Hyperlink).Tag as BasisProductConfigInfo;
            if (editorInfo != null)
            {
                // Editing opens AddProductBasisData as a modal dialog, unlike Editor_Click, which
                // opens AddProductBasisDataInteractive.
                AddProductBasisData addbasis = new AddProductBasisData(_captureViewModels.CurrentShop, editorInfo);
                addbasis.ShowDialog();
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("请选择要编辑的产品模版！");
            }
        }

        //删除模板   teg值为BasisProductConfigInfo 
        private void DelProTemplate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A null Tag gets a prompt. Otherwise, after confirmation, the view model deletes the
            // file on a worker, and DefaultCallBack clears the wait indicator.
            var basisProduct = (sender as System.Windows.Documents.Hyperlink).Tag as BasisProductConfigInfo;
            if (basisProduct != null)
            {
                if (ControlLibrary.MessageBoxHelper.ConfirmYesNo(string.Format("确认删除{0}模版！", basisProduct.FileName)))
                {
                    _captureViewModels.IsWaiting = true;
                    ThreadProxy.Execute(_captureViewModels.DeleteFilterFile, basisProduct.ID, DefaultCallBack);
                }
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("请选择要删除的产品模版！");
            }
        }

        #endregion

        #region 模板快捷键
        private void optionNew_Executed(object sender, RoutedEventArgs e)
        {
            AddProductBasisData addbasis = new AddProductBasisData(_captureViewModels.CurrentShop, null);
            addbasis.ShowDialog();
        }
        #endregion 模板快捷键

        private void RefreshFreight_Click(object sender, RoutedEventArgs e)
        {
            // Passing true to AsyncLoadDatas reloads the freight list. RefreshPromise_Click does
            // the same for the promise list.
            _captureViewModels.FreightBLL.AsyncLoadDatas(true);
        }


        private void RefreshPromise_Click(object sender, RoutedEventArgs e)
        {
            _captureViewModels.PromiseBLL.AsyncLoadDatas(true);
        }

        private void AddPicture_Click(object sender, RoutedEventArgs e)
        {
            // Read on every click, so a change made through MenuItem_Click takes effect at once.
            // Here the values run from "1" to "4" for editor, local, online and image bank, one
            // higher than the Tags in Add_picture_Click.
            string value = SettingBLL.CreateInstance().GetSetting(SettingKeys.Ali_ImageOperation);
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "1";
            }
            try
            {
                switch (value)
                {
                    case "1":
                        ImageOperationEditor optionImage = new ImageOperationEditor(_captureViewModels);
                        if (optionImage.ShowDialog() == true)
                        {
                            _captureViewModels.IsWaiting = true;
                            ThreadProxy.Execute(_captureViewModels.SetMianImage, optionImage.SelectImage.ToArray(), DefaultCallBack);
                        }
                        break;
                    case "2":
                        AddImages(SelectImageType.Local);
                        break;
                    case "3":
                        AddImages(SelectImageType.Online);
                        break;
                    case "4":
                        AddImages(SelectImageType.ImageBank);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // The menu's items call MenuItem_Click, which saves the choice that AddPicture_Click
            // reads.
            menu.IsOpen = true;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The item's Tag string is both the value shown as checked and the value persisted
            // under Ali_ImageOperation.
            var menuitem = sender as MenuItem;
            var val = menuitem.Tag as string;
            setMenuCheck(val);
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.Ali_ImageOperation, val);
        }

        /// <summary>
        /// Checks exactly one of the four items for tags "1" to "4". Any other tag leaves the
        /// current check states as they are.
        /// </summary>
        private void setMenuCheck(string tag)
        {
            if (tag == "1")
            {
                menuItem1.IsChecked = true;
                menuItem2.IsChecked = false;
                menuItem3.IsChecked = false;
                menuItem4.IsChecked = false;
            }
            else if (tag == "2")
            {
                menuItem1.IsChecked = false;
                menuItem2.IsChecked = true;
                menuItem3.IsChecked = false;
                menuItem4.IsChecked = false;
            }
            else if (tag == "3")
            {
                menuItem1.IsChecked = false;
                menuItem2.IsChecked = false;
                menuItem3.IsChecked = true;
                menuItem4.IsChecked = false;
            }
            else if (tag == "4")
            {
                menuItem1.IsChecked = false;
                menuItem2.IsChecked = false;
                menuItem3.IsChecked = false;
                menuItem4.IsChecked = true;
            }
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking a main image toggles its IsSelect flag, which Delete_Click and
            // TranslatesImages_Click filter on.
            var image = ((Image)sender).Tag as ImageInfo;
            if (image != null)
            {
                image.IsSelect = !image.IsSelect;
            }
        }
        private void RemoveMainImage_Click(object sender, RoutedEventArgs e)
        {
            var image = ((Hyperlink)sender).Tag as ImageInfo;
            if (image != null)
            {
                // Removes only the ImageInfo bound to the clicked link, through RemoveForThread.
                _captureViewModels.MainImages.RemoveForThread(image);
            }
        }

        /// <summary>
        /// Shows a 260 by 260 preview of the clicked image, scaled uniformly inside a bordered box,
        /// centred over Root. Because StaysOpen is false, a click outside closes it.
        /// </summary>
        private void LockImage_Click(object sender, RoutedEventArgs e)
        {
            var image = ((Hyperlink)sender).Tag as ImageInfo;

            var color = (Color)ColorConverter.ConvertFromString("#F1F2F7");
            Border border = new Border
            {
                BorderBrush = Brushes.Silver,
                Background = new SolidColorBrush(color),
                BorderThickness = new Thickness(1)

            };
            Image img = new Image
            {
                Stretch = Stretch.Uniform,
                UriSource = image.ImageUri,
                Width = 260,
                Height = 260
            };
            border.Child = img;
            Popup popup = new Popup();
            popup.StaysOpen = false;
            popup.PlacementTarget = Root;
            popup.Placement = PlacementMode.Center;
            popup.Child = border;
            popup.IsOpen = true;
        }
        #endregion

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Writes the list box's current selection back into the model's SelectProperty as
            // ProductProperty items. This is skipped while the selection is being restored.
            if (IsSelectionChanged == false)
            {
                ListBox listBox = sender as ListBox;
                var model = listBox.DataContext as MatchSkuPropertyData;
                model.SelectProperty = listBox.SelectedItems.OfType<ProductProperty>().ToArray();
            }
        }

        /// <summary>
        /// Puts the model's saved selection back into the list box when its visibility changes. The
        /// flag is set for the duration so that each Add does not overwrite SelectProperty with a
        /// partial selection midway through the loop.
        /// </summary>
        private void ListBox_IsVisibleChanged(object sender, RoutedEventArgs e)
        {
            IsSelectionChanged = true;
            ListBox listBox = sender as ListBox;
            MatchSkuPropertyData model = listBox.DataContext as MatchSkuPropertyData;
            if (model.SelectProperty.IsEmptyAndGreaterThanZero())
            {
                foreach (ProductProperty item in model.SelectProperty)
                {
                    listBox.SelectedItems.Add(item);
                }
            }
            IsSelectionChanged = false;
        }
    }
}
