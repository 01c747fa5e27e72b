/*
 * Runs a five-step WPF wizard that turns one captured product into a draft listing: main images
 * and basic info, product attributes, SKU attributes, detail images, and the detail description.
 * The int field currentVisibilityLayer tracks the step, and NextStep_Click and PrviousStep_Click
 * switch on it to show or hide the matching panels and buttons. Each forward step first starts a
 * background job through ThreadProxy. Its callback then moves the layer on, so a failed or null
 * result leaves the wizard on the same step. Every step reads and writes the one
 * CaptureDataViewModels instance, which is also the window's DataContext.
 */
using JSON.GTA.ComponentModel;
using JSON.GTA.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary;
using System.Text.RegularExpressions;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Utilities;
using JSON.GTA.CaptureData;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.ConverterCaptureData;
using JSON.GTA.Ali.Controls;
using System.Windows.Controls.Primitives;
using JSON.GTA.Plugins.Translate;



namespace JSON.GTA.Ali.ConverterCaptureData
{
    public partial class MatchingProduct : BaseWindow
    {
        /// <summary>
        /// Shared state for every step; the bindings, all background jobs and all callbacks read
        /// and write this one instance.
        /// </summary>
        CaptureDataViewModels _captureViewModels;

        /// <summary>
        /// Builds the view model from the captured product and the target shop. It passes the
        /// detail-template callback on to the view model, so later template loading can use it.
        /// </summary>
        public MatchingProduct(CaptureProduct capturePro, ONLINE_SHOP toShop
            , CaptureDelegate.CallBackDetailTemplates detailTemplates)
        {
            InitializeComponent();
            if (capturePro == null)
            {
                new ArgumentNullException("capturePro");
            }
            // Assigned to both the field and the DataContext at once, so code and bindings see the
            // same object.
            this.DataContext = _captureViewModels = new CaptureDataViewModels(capturePro, toShop) { DetailTemplateCallBack = detailTemplates };
            currentVisibilityLayer = 1;
        }

        /// <summary>
        /// Current wizard step, 1 to 5. Forward moves happen only in success callbacks, and
        /// backward moves only in PrviousStep_Click, one step at a time.
        /// </summary>
        int currentVisibilityLayer;
        /// <summary>
        /// Undoes one forward move by reversing the visibility changes of the matching callback. At
        /// step 1 there is no case, so nothing happens.
        /// </summary>
        private void PrviousStep_Click(object sender, RoutedEventArgs e)
        {
            switch (currentVisibilityLayer)
            {
                // Back to step 1: brings back the basis grid and main-image buttons, and hides the
                // attribute panel and the Previous button.
                case 2:
                    this.isPlusWaterImage.Visibility = System.Windows.Visibility.Visible;
                    this.btnClearImage.Visibility = System.Windows.Visibility.Visible;
                    this.grBasis.Visibility = System.Windows.Visibility.Visible;
                    this.btnDeleteImg.Visibility = System.Windows.Visibility.Visible;
                    this.btnTranslation.Visibility = System.Windows.Visibility.Visible;
                    this.spProductAttr.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnPreviousStep.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnAddImage.Visibility = System.Windows.Visibility.Visible;
                    currentVisibilityLayer--;
                    break;
                // Back from SKU attributes to product attributes; the view model data is left as
                // it is.
                case 3://sku属性
                    this.spProductAttr.Visibility = System.Windows.Visibility.Visible;
                    this.spSkuAttr.Visibility = System.Windows.Visibility.Collapsed;
                    currentVisibilityLayer--;
                    break;
                // Back from detail images to SKU attributes: hides the detail-image panel and its
                // toolbar, and brings Next back.
                case 4://详描述
                    this.spSkuAttr.Visibility = System.Windows.Visibility.Visible;
                    this.spDescribe.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnNextStep.Visibility = System.Windows.Visibility.Visible;
                    this.btnSave.Visibility = System.Windows.Visibility.Collapsed;
                    CloseDetailStyle();
                    this.spSkuAttr.Visibility = System.Windows.Visibility.Visible;
                    this.spChooseImage.Visibility = System.Windows.Visibility.Collapsed;
                    currentVisibilityLayer--;
                    break;
                // Back from the description to detail images: shows the image panel and its
                // toolbar again. It also swaps Save for Next, because Save is only shown at step
                // 5.
                case 5://详图片
                    this.btnNextStep.Visibility = System.Windows.Visibility.Visible;
                    this.btnSave.Visibility = System.Windows.Visibility.Collapsed;
                    ShowDetailStyle();
                    this.spDescribe.Visibility = System.Windows.Visibility.Collapsed;
                    this.spChooseImage.Visibility = System.Windows.Visibility.Visible;
                    currentVisibilityLayer--;
                    break;
            }
        }

        /// <summary>
        /// Moves forward by starting the work for the current step in the background. The step
        /// counter is not touched here; the callback advances it only on success. Step 5 has no
        /// case, since Next is hidden there and Save takes over.
        /// </summary>
        private void NextStep_Click(object sender, RoutedEventArgs e)
        {
            switch (currentVisibilityLayer)
            {
                // Runs the checks first, so no background job starts while the title, keywords or
                // image count are invalid.
                case 1://选择主图
                    if (ValidationMainImg())
                    {
                        _captureViewModels.IsWaiting = true;
                        // Processes the main images together with the watermark flag. NextResult
                        // then calls NextStep, which stores the images and opens step 2.
                        ThreadProxy.Execute<ImageInfo[], bool>(_captureViewModels.MainImageOperation,
                            _captureViewModels.MainImages.ToArray(),
                            _captureViewModels.IsPlusWaterImage, NextResult);
                    }
                    break;
                // Runs the property match; matchProperCallBack opens the SKU panel when it
                // succeeds.
                case 2:
                    _captureViewModels.IsWaiting = true;
                    _captureViewModels.WaitMessage = CaptureLang.MatchPropertyExecuting;
                    ThreadProxy.Execute(_captureViewModels.execute, matchProperCallBack);
                    break;
                // Stores the SKU attribute choices; setSkuAttrCallBack opens the detail-image
                // panel.
                case 3://sku属性
                    _captureViewModels.IsWaiting = true;
                    _captureViewModels.WaitMessage = "正在保存数据...";
                    ThreadProxy.Execute(_captureViewModels.SetAliProductSkuProper, setSkuAttrCallBack);
                    break;
                // Hands the chosen detail images to the view model; chooseDetailImageCallback
                // opens the description editor.
                case 4://详描述
                    _captureViewModels.IsWaiting = true;
                    ThreadProxy.Execute(chooseDetailImage.SetDetailImage, chooseDetailImageCallback);
                    break;
            }
        }

        /// <summary>
        /// Hides the detail-image toolbar, which belongs only to step 4.
        /// </summary>
        public void CloseDetailStyle()
        {
            this.isPlusWaterImageDetail.Visibility = System.Windows.Visibility.Collapsed;
            this.TBChooseImageWidth.Visibility = System.Windows.Visibility.Collapsed;
            this.TxtWidth.Visibility = System.Windows.Visibility.Collapsed;
            this.BtRemoveSelectImage.Visibility = System.Windows.Visibility.Collapsed;
            this.BtAllSelect.Visibility = System.Windows.Visibility.Collapsed;
            this.BtReverseSelection.Visibility = System.Windows.Visibility.Collapsed;
            this.BtAddImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the detail-image toolbar for step 4; ShowDetailStyle and CloseDetailStyle must
        /// cover the same controls.
        /// </summary>
        public void ShowDetailStyle()
        {
            this.isPlusWaterImageDetail.Visibility = System.Windows.Visibility.Visible;
            this.TBChooseImageWidth.Visibility = System.Windows.Visibility.Visible;
            this.TxtWidth.Visibility = System.Windows.Visibility.Visible;
            this.BtRemoveSelectImage.Visibility = System.Windows.Visibility.Visible;
            this.BtAllSelect.Visibility = System.Windows.Visibility.Visible;
            this.BtReverseSelection.Visibility = System.Windows.Visibility.Visible;
            this.BtAddImage.Visibility = System.Windows.Visibility.Visible;
        }

        #region 回掉
        /// <summary>
        /// Step 3 to 4 after the SKU attributes are saved. It clears the wait state first, whatever
        /// the outcome, so the busy display never stays on after a failure.
        /// </summary>
        private void setSkuAttrCallBack(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            // A null result clears the wait state and nothing else, so the wizard stays on step 3.
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    ShowDetailStyle();
                    // Created once and reused, so selections in the detail-image control survive
                    // going back and forth.
                    if (chooseDetailImage == null)
                    {
                        chooseDetailImage = new ChooseDetailImage(_captureViewModels);
                    }
                    this.spSkuAttr.Visibility = System.Windows.Visibility.Collapsed; //表示隐藏
                    //显示
                    this.spChooseImage.Children.Clear();
                    this.spChooseImage.Children.Add(chooseDetailImage);
                    this.spChooseImage.Visibility = System.Windows.Visibility.Visible;
                    // The only place that moves from step 3 to 4.
                    currentVisibilityLayer++;
                }
            }
        }
        /// <summary>
        /// Step 2 to 3 after the background property match. It shows the error message when the
        /// match failed, and otherwise opens the SKU panel.
        /// </summary>
        private void matchProperCallBack(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    OpenSkuAttrMatch();
                }
            }
        }
        /// <summary>
        /// Swaps the attribute panel for the SKU panel and advances to step 3.
        /// </summary>
        private void OpenSkuAttrMatch()
        {
            this.spProductAttr.Visibility = System.Windows.Visibility.Collapsed; //表示隐藏
                                             //显示
            this.spSkuAttr.Visibility = System.Windows.Visibility.Visible;
            // Rebuilds the SKU data only when the category was changed, then resets the flag.
            // Coming back to step 3 without a category change keeps the earlier SKU entries.
            if (_captureViewModels.IsChangeCategory)
            {
                _captureViewModels.InidSkuData();
                _captureViewModels.IsChangeCategory = false;
            }
            currentVisibilityLayer++;
        }
        /// <summary>
        /// Step 4 to 5. It switches to the description panel, replaces Next with Save, and starts
        /// loading the editor content.
        /// </summary>
        private void chooseDetailImageCallback(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    this.CloseDetailStyle();
                    this.spSkuAttr.Visibility = System.Windows.Visibility.Collapsed; //表示隐藏
                    this.spDescribe.Visibility = System.Windows.Visibility.Visible;
                    this.btnNextStep.Visibility = System.Windows.Visibility.Collapsed;
                    this.spChooseImage.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnSave.Visibility = System.Windows.Visibility.Visible;
                    // The editor is created once and reused, like chooseDetailImage.
                    if (editorCon == null)
                    {
                        editorCon = new DetailsEditor(_captureViewModels);
                    }
                    // Raised again right after being cleared above, because LoadDetailInfo runs as
                    // a separate background job.
                    _captureViewModels.IsWaiting = true;
                    _captureViewModels.WaitMessage = "加载详情.....";
                    // Started without a callback; LoadDetailInfo clears the wait state itself. The
                    // editor is added to the panel before the load finishes.
                    ThreadProxy.Execute(LoadDetailInfo);
                    this.spDescribe.Children.Clear();
                    this.spDescribe.Children.Add(editorCon);
                    currentVisibilityLayer++;
                }
            }
        }
        /// <summary>
        /// Callback for the main-image job at step 1. It calls NextStep only when the result is
        /// non-null and has no error.
        /// </summary>
        private void NextResult(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    NextStep();
                }
            }
        }
        #endregion

        /// <summary>
        /// Description editor for step 5. It is set only in chooseDetailImageCallback and then
        /// reused.
        /// </summary>
        DetailsEditor editorCon;
        /// <summary>
        /// Loads the templates, then the details, and only afterwards clears the busy display, so
        /// the wait message covers both loads.
        /// </summary>
        private void LoadDetailInfo()
        {
            _captureViewModels.LoadTemplatesList(true);
            _captureViewModels.LoadDetails();
            // Clearing the wait state here matters, because nothing else does it for this job.
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
        }

        /// <summary>
        /// Detail-image picker for step 4. It is set only in setSkuAttrCallBack, so the toolbar
        /// handlers that use it depend on step 4 having been reached.
        /// </summary>
        ChooseDetailImage chooseDetailImage;
        /// <summary>
        /// Finishes step 1 and opens step 2. It takes the ImageUri of each main image as it stands
        /// once MainImageOperation has finished.
        /// </summary>
        private void NextStep()
        {
            //保存图片
            var urls = _captureViewModels.MainImages.Select(m => m.ImageUri).ToArray();
            // Replaces the product's image list with one entry per main image, in the same order.
            _captureViewModels.AliProductConvert.Images = AliProductImage.Create(urls.ToList());
            this.grBasis.Visibility = System.Windows.Visibility.Collapsed;
            this.btnDeleteImg.Visibility = System.Windows.Visibility.Collapsed;
            isPlusWaterImage.Visibility = System.Windows.Visibility.Collapsed;
            this.btnClearImage.Visibility = System.Windows.Visibility.Collapsed;
            this.btnTranslation.Visibility = System.Windows.Visibility.Collapsed;
            this.spProductAttr.Visibility = System.Windows.Visibility.Visible;
            this.btnPreviousStep.Visibility = System.Windows.Visibility.Visible;
            this.btnAddImage.Visibility = System.Windows.Visibility.Collapsed;
            // Fills the step-2 data only after the images are stored, and only when coming forward
            // from step 1.
            _captureViewModels.InitDatas();
            currentVisibilityLayer++;
        }

        /// <summary>
        /// Allows a watermark only on a local file image. For a non-file absolute URI, or one that
        /// does not parse, it shows a message and unchecks the box again.
        /// </summary>
        private void waterMark_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = (CheckBox)sender;
            CaptureValues model = checkbox.Tag as CaptureValues;
            var img = model.CustomImage;
            try
            {
                Uri uri;
                // Only the checking path is validated. Unchecking, or a row with no custom image,
                // skips straight to the finally block.
                if (checkbox.IsChecked == true && img != null)
                {
                    if (Uri.TryCreate(img.ImageUri, UriKind.Absolute, out uri))
                    {
                        if (!uri.IsFile)
                        {
                            MessageBoxHelper.ShowMessage("网络图片不能添加水印");
                            checkbox.IsChecked = false;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("无效的图片地址，不能加水印");
                        checkbox.IsChecked = false;
                    }
                }
            }
            finally
            {
                // Runs on every path, so IsWatermark always ends up matching the final box state,
                // including false after a rejected check.
                if (img != null)
                {
                    img.IsWatermark = checkbox.IsChecked == true;
                }
            }
        }

        /// <summary>
        /// Checks the step-1 inputs in a fixed order and reports only the first failure. It returns
        /// true only when every check passes.
        /// </summary>
        bool ValidationMainImg()
        {
            if (_captureViewModels.SelectBasisInfo == null)
            {
                MessageBoxHelper.ShowMessage("请选择产品信息！");
                return false;
            }
            // The pattern accepts only characters from U+0000 to U+00FF. Any CJK character fails
            // it, while Latin-1 letters such as é pass.
            if (Regex.IsMatch(txtSubject.Text, @"^[\x00-\xff]*$") == false)
            {
                MessageBoxHelper.ShowMessage("标题只能输入英文！");
                return false;
            }
            // For example, a title of 8 characters passes, but an empty title or one of 129
            // characters fails.
            if (txtSubject.Text.Length < 1 || txtSubject.Text.Length > 128)
            {
                MessageBoxHelper.ShowMessage("标题字符长度在1-128之间！");
                return false;
            }
            if (Regex.IsMatch(txtKeyword.Text, @"^[\x00-\xff]*$") == false)
            {
                MessageBoxHelper.ShowMessage("关键字只能输入英文！");
                return false;
            }
            if (txtKeyword.Text.Length < 1 || txtKeyword.Text.Length > 128)
            {
                MessageBoxHelper.ShowMessage("关键字字符长度在1-128之间！");
                return false;
            }

            // Both extra keyword boxes may be empty, because the pattern allows zero characters
            // and there is no minimum length.
            if (Regex.IsMatch(txtProMoreKey1.Text, @"^[\x00-\xff]*$") == false
                || Regex.IsMatch(txtProMoreKey2.Text, @"^[\x00-\xff]*$") == false)
            {
                MessageBoxHelper.ShowMessage("商品更多关键字不能有中文！");
                return false;
            }
            if (txtProMoreKey1.Text.Length > 50)
            {
                MessageBoxHelper.ShowMessage("更多关键字1长度不能超过50！");
                return false;
            }
            if (txtProMoreKey2.Text.Length > 50)
            {
                MessageBoxHelper.ShowMessage("更多关键字2长度不能超过50！");
                return false;
            }
            // The image count comes from listBox.Items, so between 1 and 6 items must be shown
            // there.
            if (listBox.Items.Count <= 0 || listBox.Items.Count > 6)
            {
                MessageBoxHelper.ShowMessage("产品主图只能选择1-6张！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the dialog for a new product-basis entry; passing null means there is no existing
        /// entry to edit.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            AddProductBasisData productBasisData = new AddProductBasisData(null);
            productBasisData.ShowDialog();
        }

        /// <summary>
        /// Opens the same dialog for the entry carried in the clicked hyperlink's Tag.
        /// </summary>
        private void Editor_Click(object sender, RoutedEventArgs e)
        {
            BasisProductConfigInfo model = ((System.Windows.Documents.Hyperlink)sender).Tag as BasisProductConfigInfo;
            AddProductBasisData productBasisData = new AddProductBasisData(model);
            productBasisData.ShowDialog();
        }

        /// <summary>
        /// Translates the text of the TextBox that the button's popup is attached to. It closes the
        /// popup first, then locks the box until the translation result comes back.
        /// </summary>
        private void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The button must sit directly in a Popup, and the popup's PlacementTarget must be the
            // TextBox to translate.
            Popup popup = button.Parent as Popup;
            if (popup.IsOpen) popup.IsOpen = false;
            var text = popup.PlacementTarget as TextBox;
            if (text != null && string.IsNullOrWhiteSpace(text.Text) == false)
            {
                text.IsEnabled = false;
                var content = text.Text;
                ContentType type = ContentType.Text;
                // The callback gets the translation result. Blank text never reaches this point,
                // so no request is sent for an empty box.
                var info = new ProductViewModel.TranslateInfo(content, type
                    , val => 
                    {
                        if (val.IsSucceed == true)
                        {
                            text.Text = val.Text;
                            // Pushes the new text to the bound source right away, without waiting
                            // for the binding's normal update trigger.
                            text.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        }
                        // Re-enables the box on both success and failure, so a failed translation
                        // does not leave it locked.
                        text.IsEnabled = true;
                    });
                text.IsEnabled = false;
                _captureViewModels.TranslateSingle(info);
            }
        }

        /// <summary>
        /// Lets the user pick images in the image editor dialog. Only when the dialog returns true
        /// does it set them as main images in the background.
        /// </summary>
        private void SelectMainImages_Click(object sender, RoutedEventArgs e)
        {
            ImageOperationEditor imgEditor = new ImageOperationEditor(_captureViewModels);
            var result = imgEditor.ShowDialog();
            if (result == true && result.HasValue)
            {
                _captureViewModels.IsWaiting = true;
                ThreadProxy.Execute<ImageInfo[]>(_captureViewModels.SetMianImage, imgEditor.SelectImage.ToArray(), DefaultCallBack);
            }
        }

        /// <summary>
        /// Shared callback for jobs that do not change the step. It clears IsWaiting but leaves
        /// WaitMessage as it is.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            if (result != null && result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// Saves the converted product as a draft in the background; SaveCallBack gets the boolean
        /// result.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _captureViewModels.IsWaiting = true;
            _captureViewModels.WaitMessage = "正在保存...";
            ThreadProxy.Execute<bool>(_captureViewModels.SaveAliProductDraft, SaveCallBack);
        }

        /// <summary>
        /// Handles the save result, opening the import dialog on success or showing the failure
        /// message otherwise.
        /// </summary>
        private void SaveCallBack(ThreadProxyCallbackResult result)
        {
            _captureViewModels.IsWaiting = false;
            _captureViewModels.WaitMessage = string.Empty;
            if (result != null)
            {
                // Convert.ToBoolean turns a null Result into false, so a job that returned nothing
                // counts as a failed save.
                bool SaveResult = Convert.ToBoolean(result.Result);
                if (SaveResult == true)
                {
                    // Built before DialogResult is set, from the converted product and the current
                    // shop.
                    ImportProduct imp = new ImportProduct(_captureViewModels.AliProductConvert, _captureViewModels.CurrentShop);
                    // In WPF, setting DialogResult on a window opened with ShowDialog closes it.
                    this.DialogResult = true;
                    MessageBoxHelper.ShowMessage("已成功保存到草稿！");
                    imp.ShowDialog();
                    // Temporary images are deleted only after the import dialog has been closed.
                    _captureViewModels.DeleteImageTempporary();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("保存失败！" + Environment.NewLine + (result.Error != null ? result.Error.Message : string.Empty));
                }
            }
        }

        /// <summary>
        /// Returns true when the HTML has at least one character above U+00FF. For example,
        /// "&lt;p&gt;abc&lt;/p&gt;" returns false and text with a CJK character returns true.
        /// </summary>
        public bool ValiDetailHtml(string html)
        {
            // The pattern has no anchors and no dot, so the Multiline and Singleline options do
            // not change what it matches.
            Regex CheckRegex = new Regex(@"[^\x00-\xFF]+", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (CheckRegex.IsMatch(html))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empties the main-image list directly here, unlike Delete_Click, which removes images
        /// through a background job.
        /// </summary>
        private void ClearImage_Click(object sender, RoutedEventArgs e)
        {
            _captureViewModels.MainImages.Clear();
        }

        /// <summary>
        /// Does nothing when no image is selected. Otherwise it copies the selection to an array,
        /// so the background removal does not enumerate the live selection.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                _captureViewModels.IsWaiting = true;
                ThreadProxy.Execute(_captureViewModels.RemoveImage, listBox.SelectedItems.Cast<ImageInfo>().ToArray(), DefaultCallBack);
            }
        }

        /// <summary>
        /// Forwards to the step-4 picker.
        /// </summary>
        private void DeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            chooseDetailImage.Delete_Click();
        }

        /// <summary>
        /// Adds images picked in the editor to the detail images, skipping any whose ImageUri is
        /// already there, and reports duplicates once at the end.
        /// </summary>
        private void BtAddImage_Click(object sender, RoutedEventArgs e)
        {
            ImageOperationEditor imgEditor = new ImageOperationEditor(_captureViewModels);
            var result = imgEditor.ShowDialog();
            if (result == true && result.HasValue)
            {
                var reu = false;
                foreach (var temp in imgEditor.SelectImage)
                {
                    // New images are compared against the growing list. For example, with {a}
                    // already present and {a, b, b} picked, b is added once and the message is
                    // shown.
                    var img = _captureViewModels.DetailsImages.FirstOrDefault(p => p.ImageUri == temp.ImageUri);
                    if (img == null)
                    {
                        _captureViewModels.DetailsImages.Add(temp);
                    }
                    else
                    {
                        reu = true;
                    }
                }
                // One message covers any number of skipped images.
                if (reu)
                {
                    MessageBoxHelper.ShowMessage("添加的图片有重复");
                }
            }
        }

        /// <summary>
        /// Forwards to the step-4 picker, which must already have been created.
        /// </summary>
        private void BtAllSelect_Click(object sender, RoutedEventArgs e)
        {
            chooseDetailImage.SelectAll_Click();
        }

        private void BtReverseSelection_Click(object sender, RoutedEventArgs e)
        {
            chooseDetailImage.Inverse_Click();
        }

        /// <summary>
        /// Both translate handlers hand the work to the view model and change nothing in this
        /// window.
        /// </summary>
        private void Translate_Click(object sender, RoutedEventArgs e)
        {
            _captureViewModels.Translate();
        }

        private void TranslateAli_Click(object sender, RoutedEventArgs e)
        {
            _captureViewModels.TranslateAli();
        }

        /// <summary>
        /// Fills the event args with the picked image URLs as strings. It uses a file picker for
        /// LocalImages, an online-URL picker for OnlineImages, and the image editor dialog for any
        /// other type.
        /// </summary>
        private void productImages_SelectImage(object sender, SelectImageEventArgs e)
        {
            // For local and online picks, Cancel is set to the inverse of the helper's success
            // flag. Images is set only when the pick succeeded.
            if (e.Type == SelectImageType.LocalImages)
            {
                IEnumerable<Uri> urls;
                e.Cancel = SelectImageHelper.SelectLocalImages(out urls) == false;
                if (e.Cancel == false)
                {
                    e.Images = urls.Select(item => item.AbsoluteUri);
                }
            }
            else if (e.Type == SelectImageType.OnlineImages)
            {
                IEnumerable<Uri> urls;
                e.Cancel = SelectImageHelper.SelectOnlineImages(out urls) == false;
                if (e.Cancel == false)
                {
                    e.Images = urls.Select(item => item.AbsoluteUri);
                }
            }
            else
            {
                // On this path Cancel is never set. Images stays unset when the dialog is not
                // confirmed, which is why callers also check it for null.
                ImageOperationEditor imgEditor = new ImageOperationEditor(_captureViewModels);
                var result = imgEditor.ShowDialog();
                if (result == true && result.HasValue)
                {
                    // Lazy projection; it is enumerated later by the caller's FirstOrDefault.
                    e.Images = imgEditor.SelectImage.Select(i => i.ImageUri);
                }
            }
        }

        /// <summary>
        /// Sets the custom image of one row from a local file. The row's CaptureValues is the
        /// clicked button's Tag.
        /// </summary>
        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            SelectImageEventArgs ev = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.LocalImages);
            productImages_SelectImage(this, ev);
            string url = string.Empty;
            if (ev.Cancel == false && ev.Images != null)
            {
                // Only the first picked URL is used, even if more were picked.
                url = ev.Images.FirstOrDefault();
            }
            if (string.IsNullOrWhiteSpace(url) == false)
            {
                ImageButton img = (ImageButton)sender;
                CaptureValues temp = (CaptureValues)img.Tag;
                // Replaces any earlier custom image with a new image object, so a watermark set on
                // the old one is not carried over.
                temp.CustomImage = AliProductImage.Create(url);
            }
        }

        /// <summary>
        /// Same flow as selectLocalImage_Click, but using the online-URL picker.
        /// </summary>
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            SelectImageEventArgs ev = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.OnlineImages);
            productImages_SelectImage(this, ev);
            string url = string.Empty;
            if (ev.Cancel == false && ev.Images != null)
            {
                url = ev.Images.FirstOrDefault();
            }
            if (string.IsNullOrWhiteSpace(url) == false)
            {
                ImageButton img = (ImageButton)sender;
                CaptureValues temp = (CaptureValues)img.Tag;
                temp.CustomImage = AliProductImage.Create(url);
            }
        }

        /// <summary>
        /// Same flow again, but using the image editor dialog.
        /// </summary>
        private void selectImageBank_Click(object sender, RoutedEventArgs e)
        {
            SelectImageEventArgs ev = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.ImageBank);
            productImages_SelectImage(this, ev);
            string url = string.Empty;
            if (ev.Cancel == false && ev.Images != null)
            {
                url = ev.Images.FirstOrDefault();
            }
            if (string.IsNullOrWhiteSpace(url) == false)
            {
                ImageButton img = (ImageButton)sender;
                CaptureValues temp = (CaptureValues)img.Tag;
                temp.CustomImage = AliProductImage.Create(url);
            }
        }

        /// <summary>
        /// Clears the row's custom image; waterMark_Checked then does nothing for that row until a
        /// new image is chosen.
        /// </summary>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            ImageButton btnImg = (ImageButton)sender;
            CaptureValues model = (CaptureValues)btnImg.Tag;
            model.CustomImage = null;
        }
    }
}
