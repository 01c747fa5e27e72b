/*
 * Code-behind for a WPF product editing control that hosts a ProductViewModel and connects the
 * editor's buttons, commands and popups to view model calls, business-layer objects and modal
 * dialogs. Every public constructor builds a view model and chains to the private constructor,
 * which makes that view model the control's Content and subscribes to its progress events so they
 * drive ProgressBarHelper on this control. Most handlers record a usage entry through
 * FunctionRecord, then call the view model or open a dialog owned by this control's window.
 * Rich-text insert handlers fill InsetHtml on their event args or set IsCancel. Translation
 * handlers disable the target editor or TextBox until the async translator calls back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using System.Drawing;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary.MarketingModuleNew;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity.OfflineProduct;
using JSON.GTA.Ali.Views;
using JSON.GTA.API.Contract;
using SelectImageType = JSON.GTA.Entity.SelectImageType;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;
using MarketingModuleNew = JSON.GTA.ControlLibrary.MarketingModuleNew.MarketingModuleNew;

namespace JSON.GTA.Ali.Controls
{
	/// <summary>
	/// Product.xaml 的交互逻辑
	/// </summary>
	public partial class Product : UserControl, IDisposable
	{
        /// <summary>
        /// Assigned once in the private constructor; it is both the displayed Content and the
        /// backing store for the pass-through properties below.
        /// </summary>
        private readonly ProductViewModel _viewModel;

        /// <summary>
        /// Equivalent to Product(false).
        /// </summary>
        public Product() : this(false)
        {
        }

        /// <summary>
        /// Builds the view model for the shop held in AppContext at construction time.
        /// </summary>
        public Product(bool isNew) : this(new ProductViewModel(isNew, AppContext.CurrentShop))
        {}

        /// <summary>
        /// Builds the view model from an offline product, passing the owner window through to it.
        /// </summary>
        public Product(OfflineProduct product, Window owner) : this(new ProductViewModel(product, AppContext.CurrentShop, owner))
        {

        }

        /// <summary>
        /// Reloads all view model data through LoadData.
        /// </summary>
        public void ResetSelectItem()
        {            
            this._viewModel.LoadData();
        }

        /// <summary>
        /// When Return is held down, the auto-repeated key presses are marked handled, so only the
        /// first press reaches the child controls and the bubbling KeyDown handlers.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
            //过滤连续按键
            if (e.Key == Key.Return && e.IsRepeat)
            {
                e.Handled = true;
            }
            // The base call still runs for handled repeats; marking Handled is what stops later
            // routing.
            base.OnPreviewKeyDown(e);
		}

        protected override void OnKeyDown(KeyEventArgs e)
        {
			base.OnKeyDown(e);
        }

        private Product(ProductViewModel viewModel)
        {
            // InitializeComponent must run first so the XAML-named elements and the handlers wired
            // to them exist before the view model is attached.
            InitializeComponent();
            // Assigning Content replaces any content set by the XAML, so the view model object
            // itself is what the control displays.
            this.Content = this._viewModel = viewModel;
            this._viewModel.ProgressMessage += _viewModel_ProgressMessage;
            this._viewModel.IsShowProgressBar += _viewModel_IsShowProgressBar;
            this.SizeChanged += Product_SizeChanged;
            // Each new control starts with no product error state.
            this.productErrorType = ProductErrorType.None;
            // Left clicks on the control close the error display; clicks that a child control
            // already marked handled do not bubble up to this handler.
            this.MouseLeftButtonDown += Product_MouseLeftButtonDown;
        }

        private void Product_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._viewModel.IsOpenError = false;
        }

        private void Product_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 1100 device-independent pixels is the cut-off: a width of 1099.5 hides the info
            // area, while 1100 or more shows it.
            if (this.ActualWidth < 1100)
            {
                // SetCurrentValue changes the value without replacing a binding or style setter on
                // IsDisplayInfo, which SetValue would overwrite.
                this.SetCurrentValue(IsDisplayInfoProperty, false);
            }
            else
            {
                this.SetCurrentValue(IsDisplayInfoProperty, true);
            }
        }

        /// <summary>
        /// Wrapper over IsDisplayInfoProperty; the SizeChanged handler keeps it in step with the
        /// control's width.
        /// </summary>
        public bool IsDisplayInfo
        {
            get { return (bool)GetValue(IsDisplayInfoProperty); }
            set { SetValue(IsDisplayInfoProperty, value); }
        }

        /// <summary>
        /// Wrapper over productErrorTypeProperty; set to None in the constructor.
        /// </summary>
        public ProductErrorType productErrorType
        {
            get { return (ProductErrorType)GetValue(productErrorTypeProperty); }
            set { SetValue(productErrorTypeProperty, value); }
        }

        /// <summary>
        /// Shows or hides the progress bar on this control whenever the view model raises
        /// IsShowProgressBar.
        /// </summary>
        public void _viewModel_IsShowProgressBar(object sender, IsShowProgressBarEventArgs e)
        {
            ControlLibrary.ProgressBarHelper.SetIsShowProgressBar(e.IsShow, this);
        }

        /// <summary>
        /// Forwards the view model's progress text to the progress bar on this control.
        /// </summary>
        public void _viewModel_ProgressMessage(object sender, ProgressMessageEventArgs e)
        {
            ControlLibrary.ProgressBarHelper.SetProgressMessage(e.Message, this);
        }
        #region 公共属性

        /// <summary>
        /// The handlers in this control read the shop from the view model or from AppContext, not
        /// from this dependency property.
        /// </summary>
        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        /// <summary>
        /// IsUpdate, UpdateTime and LocalId keep no state of their own; reads and writes go
        /// straight to the view model.
        /// </summary>
        public bool IsUpdate
        {
            get { return this._viewModel.IsUpdate; }
            set { this._viewModel.IsUpdate = value; }
        }

        public DateTime UpdateTime
        {
            get { return this._viewModel.UpdateTime; }
            set { this._viewModel.UpdateTime = value; }
        }

        public int LocalId
        {
            get { return this._viewModel.LocalId; }
            set { this._viewModel.LocalId = value; }
        }

        private void productImages_SelectImage(object sender, SelectImageEventArgs e)
        {

            // Local and Online types open a picker here; every other type is passed to the host
            // through SelectOnlineBankImage.
            if (e.Type == SelectImageType.Local)
            {
                IEnumerable<Uri> imagePaths;
                // The picker returns false when nothing is chosen, which becomes Cancel so the
                // caller keeps its current images.
                e.Cancel = !SelectImageHelper.SelectLocalImages(out imagePaths, true, true, true);

                if (!e.Cancel)
                {
                    // The picked Uris are exposed as absolute URI strings through a lazy
                    // projection, evaluated when the caller enumerates Images.
                    e.Images = imagePaths.Select(item => item.AbsoluteUri);
                }
            }
            else if (e.Type == SelectImageType.Online)
            {
                IEnumerable<Uri> imagePaths;
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out imagePaths, true);

                if (!e.Cancel)
                {
                    e.Images = imagePaths.Select(item => item.AbsoluteUri);
                }
            }
            else
            {
                OnSelectOnlineBankImage(e);
            }
        }

        /// <summary>
        /// Raised for image types this control cannot pick itself; the subscriber is expected to
        /// fill Images or set Cancel on the args.
        /// </summary>
        public event EventHandler<SelectImageEventArgs> SelectOnlineBankImage;

        private void OnSelectOnlineBankImage(SelectImageEventArgs e)
        {
            // With no subscriber the args come back unchanged.
            if (SelectOnlineBankImage != null)
            {
                SelectOnlineBankImage(this, e);
            }
        }

        /// <summary>
        /// Adapts the HTML editor's Uri-based request to the string-based SelectOnlineBankImage
        /// event and converts the answer back to Uris.
        /// </summary>
        private void HtmlEditor_SelectOnlineBankImage(object sender, SelectImageUriEventArgs e)
        {
            // The editor's image type is cast to SelectImageType, so the two enums must keep
            // matching values.
            SelectImageEventArgs arg = new SelectImageEventArgs(e.CurrentShop, (SelectImageType)e.Type);
            OnSelectOnlineBankImage(arg);
            // Cancel is copied back before the images so the editor sees a cancelled request even
            // when no images are set.
            e.Cancel = arg.Cancel;

            if (!arg.Cancel)
            {
                List<Uri> uris = new List<Uri>();
                Uri uri;
                foreach (string s in arg.Images)
                {
                    // Each string is completed by StringUtility.CompletionUri and kept only if it
                    // then parses as an absolute Uri; with three strings of which one fails to
                    // parse, the editor receives two Uris.
                    if (Uri.TryCreate(StringUtility.CompletionUri(s), UriKind.Absolute, out uri))
                    {
                        uris.Add(uri);
                    }
                }
                e.Images = uris.AsEnumerable();
            }
        }

        #endregion

		#region 详情主图规划番茄

		private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            // A null parameter leaves the clipboard untouched; any other value is copied as its
            // ToString text.
            if (e.Parameter != null)
            {
                ClipboardUtility.SetText(e.Parameter.ToString());
            }
		}

		#endregion

		#region 富文本编辑器
        /// <summary>
        /// 在线营销模块
        /// </summary>
        void editor_InsertWedget(object sender, ControlLibrary.Editor.InsetHtmlEventArgs e)
        {
            // Setting Owner keeps the marketing dialog modal above the window that contains this
            // control.
            InsertWedget module = new InsertWedget();
            module.Owner = Window.GetWindow(this);
            if (module.ShowDialog() == true)
            {
                // The HTML of every selected item is concatenated with no separator in selection
                // order.
                e.InsetHtml = string.Join("", module.GetSelectionItems().Select(item => item.ToHtml()));
            }
            else
            {
                // ShowDialog returning false or null cancels the insertion in the editor.
                e.IsCancel = true;
            }
            module = null;
        }

        /// <summary>
        /// 离线营销模块
        /// </summary>
        void editor_InsertLocalWedget(object sender, ControlLibrary.Editor.InsetHtmlEventArgs e)
        {
            #region  权限判断,判断时候未授权
            // Authorisation is checked against the shop in AppContext, not the view model's shop;
            // an unauthorised shop only gets a message and the method returns without opening the
            // dialog.
            if (!AppContext.CurrentShop.Authrized)
            {
                MessageBoxHelper.ShowMessage("您未授权使用当前店铺，请授权之后再操作！");
                return;
            }
            #endregion
            MarketingModule module = new MarketingModule(false);
            module.Owner = Window.GetWindow(this);
            // Only a true dialog result produces HTML; false cancels the insert.
            if (module.ShowDialog().Value)
            {
                e.InsetHtml = module.ResultHtml;
            }
            else
            {
                e.IsCancel = true;
            }

            module = null;

        }

        private void editor_InsertLocalWedgetNew(object sender, ControlLibrary.Editor.InsetHtmlEventArgs e)
        {
            #region  权限判断,判断时候未授权
            if (!AppContext.CurrentShop.Authrized)
            {
                MessageBoxHelper.ShowMessage("您未授权使用当前店铺，请授权之后再操作！");
                return;
            }
            #endregion
            // The static helper builds the new-style module dialog for the view model's shop with
            // a fresh MarketingModuleBLL; this method then sets its owner and shows it.
            MarketingModuleNew module = ProductsManageViewModel.MarketingModuleNewShowDialog(_viewModel.CurrentShop,  MarketingModuleBLL.CreateInstances(_viewModel.CurrentShop), true);
            module.Owner = Window.GetWindow(this);
            if (module.ShowDialog() == true)
            {
                e.InsetHtml = module.ResultHtml;
            }
            else
            {
                e.IsCancel = true;
            }

            module = null;

        }

        void editor_InsertLocalProduct(object sender, ControlLibrary.Editor.InsetHtmlEventArgs e)
        {
            // The same count of 5 is passed to the product picker here and to CreateProductHtml
            // below.
            RelatedProduct relatedProduct = new RelatedProduct(5, (MarketingProductNew[])null);
            if (relatedProduct.ShowDialog().Value)
            {
                MarketingModuleBLL moduleBll = MarketingModuleBLL.CreateInstances(AppContext.CurrentShop);

                // When the dialog is accepted but no products are returned, neither InsetHtml nor
                // IsCancel is set.
                if (relatedProduct.Products != null)
                {
                    JSON.GTA.API.Contract.MarketingProduct[] array = moduleBll.ConvterToMarketingProduct(relatedProduct.Products, 0);
                    // The appended div with clear: both makes editor content after the inserted
                    // block start below any floated elements it contains.
                    e.InsetHtml = moduleBll.CreateProductHtml(array, 5) + "<div style='clear: both;'></div>";
                }
            }
            else
            {
                e.IsCancel = true;
            }

            relatedProduct = null;
        }
		#endregion

		#region 翻译功能

		void editor_Translate(object sender, EventArgs e)
		{
			// The sender must be the KindEditor that raised Translate; the cast throws for any
			// other sender.
			var editor = (ControlLibrary.KindEditor) sender;
            // The editor is disabled while the async translation runs, so the user cannot edit
            // text that is about to be replaced.
            editor.IsEnabled = false;
            var translator = new JSON.GTA.BLL.TranslatorBLL(this._viewModel.CurrentShop, this._viewModel.Value.ProductId);
            // The current editor HTML is translated for the product held in the view model.
            translator.AsyncTranslate(editor.Html, true, new Action<bool, string>((isSuccess, result) =>
			{
                if (isSuccess)
                {
                    editor.Html = result;
                    // UpdateSource pushes the translated HTML into the bound view model property
                    // at once, instead of waiting for the binding's own update trigger.
                    editor.GetBindingExpression(ControlLibrary.KindEditor.HtmlProperty).UpdateSource();
                }

                // The editor is re-enabled whether or not the translation succeeded.
                editor.IsEnabled = true;
            }));
		}

        private void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is expected to sit directly inside the Popup; the popup is closed before
            // translation starts.
            var popup = ((Button)sender).Parent as Popup;
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
            // The TextBox to translate is the popup's PlacementTarget, and its Tag may carry the
            // AliProduct it belongs to.
            var textBox = popup.PlacementTarget as TextBox;
            var aliProduct = textBox.Tag == null ? null : textBox.Tag as AliProduct;
            // Blank or whitespace-only text is not sent for translation.
            if (textBox != null && !string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.IsEnabled = false;
                LanguagesEnum selectLang = LanguagesEnum.Chinese;
                if (aliProduct != null)//说明是根据语言选择的翻译
                {
                    LocaleTransitionMethod.Convert(selectLang, aliProduct.SelectSubjectLang);
                }
                // With no AliProduct in the Tag, the null-conditional operator passes a null
                // product id to the translator.
                var translator = new JSON.GTA.BLL.TranslatorBLL(this._viewModel.CurrentShop, aliProduct?.ProductId);
                // The text is passed with English and selectLang to the async translator; on
                // success the result replaces the text and is pushed to the binding source, and
                // the box is re-enabled in every case.
                translator.AsyncTranslate(textBox.Text, JSON.GTA.BasicLibrary.LanguagesEnum.English, selectLang, new Action<bool, string>((isSuccess, result) =>
                {
                    if (isSuccess)
                    {
                        textBox.Text = result;
                        textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    }
                    textBox.IsEnabled = true;
                }));
            }
        }

        private void TranslateHyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var hyperlink = (Hyperlink)sender;
                // A null Tag throws here, and like any other exception in this handler it ends in
                // the error message box below.
                var translatorType = hyperlink.Tag.ToString();
                var parent = hyperlink.Parent;
                // Walks up from the hyperlink until it reaches the enclosing Popup, stepping past
                // TranslateControl, a Border that sits inside a TranslateControl, and
                // PopupContentControl to their parents; any other element moves up through
                // GetParent.
                while (true)
                {
                    if (parent is Popup)
                    {
                        break;
                    }
                    else if (parent != null)
                    {
                        if (parent is TranslateControl)
                        {
                            parent = (parent as TranslateControl).Parent;
                        }
                        else
                        {
                            parent = parent.GetParent();
                        }
                        if (parent is Border)
                        {
                            var temp = (Border)parent;
                            if (temp.Parent is TranslateControl)
                            {
                                parent = (temp.Parent as TranslateControl).Parent;
                            }
                        }
                        if (parent is PopupContentControl)
                        {
                            parent = ((PopupContentControl)parent).Parent;
                        }
                    }
                }
                // At this point the loop has found a Popup, so the cast holds.
                var popup = (Popup)parent;
                if (popup.IsOpen)
                {
                    popup.IsOpen = false;
                }
                var textBox = popup.PlacementTarget as TextBox;
                var aliProduct = textBox.Tag == null ? null : textBox.Tag as AliProduct;
                if (textBox != null && !string.IsNullOrWhiteSpace(textBox.Text))
                {
                    textBox.IsEnabled = false;
                    LanguagesEnum selectLang = LanguagesEnum.Chinese;
                    if (aliProduct != null)//说明是根据语言选择的翻译
                    {
                        LocaleTransitionMethod.Convert(selectLang, aliProduct.SelectSubjectLang);
                    }
                    var translator = new JSON.GTA.BLL.TranslatorBLL(this._viewModel.CurrentShop, aliProduct?.ProductId);

                    // A Tag of "High" passes true as the translator's last argument; any other Tag
                    // value passes false. Otherwise both branches behave the same.
                    if (translatorType == "High")
                    {
                        translator.AsyncTranslate(textBox.Text, JSON.GTA.BasicLibrary.LanguagesEnum.English, selectLang, new Action<bool, string>((isSuccess, result) =>
                        {
                            if (isSuccess)
                            {
                                textBox.Text = result;
                                textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            }
                            textBox.IsEnabled = true;
                        }), true);
                    }
                    else if (translatorType != "High")
                    {
                        translator.AsyncTranslate(textBox.Text, LanguagesEnum.English, selectLang, new Action<bool, string>((isSuccess, result) =>
                        {
                            if (isSuccess)
                            {
                                textBox.Text = result;
                                textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            }
                            textBox.IsEnabled = true;
                        }), false);
                    }
                }

                //刷新当前店铺剩余的可用字符量
                AppContext.ReadData();
                if (this._viewModel.ShowTranslateShopViewModel != null)
                {
                    this._viewModel.ShowTranslateShopViewModel.CharactersRemaining = AppContext.CharactersRemaining;
                }
            }
            catch (Exception error)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("操作错误！",error.Message, false);
            }
        }

        /// <summary>
        /// Refreshes AppContext, then writes the remaining character count as text into the
        /// TranslateControl hosted by the popup; the casts throw if the popup's child has any other
        /// shape.
        /// </summary>
        private static void ChangeCharater(Popup popup)
        {
            AppContext.ReadData();
            ((TranslateControl)((PopupContentControl)popup.Child).Content).CharactersRemaining = AppContext.CharactersRemaining.ToString();
        }

		#endregion

        #region 详情--右上角工具栏，刷新和编辑

        private void RefreshGroup_Click(object sender, EventArgs e)
        {
            // Passing true forces the product group list to reload.
            this._viewModel.GroupBLL.AsyncLoadDatas(true);
        }

        private void RefreshFreight_Click(object sender, RoutedEventArgs e)
        {
            // Records the use, forces a freight template reload, then clears the product's
            // RefreshFreight flag.
            FunctionRecord.Current.Record(GtaFunctions.FreightRefresh);
            this._viewModel.FreightBLL.AsyncLoadDatas(true);
            this._viewModel.Value.RefreshFreight = false;
        }

        private void RefreshPromise_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as freight: record the use, force a reload of promise data, then clear
            // RefreshPromise on the product.
            FunctionRecord.Current.Record(GtaFunctions.PromiseRefresh);
            this._viewModel.PromiseBLL.AsyncLoadDatas(true);
            this._viewModel.Value.RefreshPromise = false;
        }

        #endregion

        #region 详情--自定义信息的上传保存下载自动填充按钮的函数

        /// <summary>
        /// 上传产品自定义信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UploadCustomInfo_Click(object sender, RoutedEventArgs e)
        {
            // Each custom-info button records its own usage entry before delegating the actual
            // work to the matching view model method.
            FunctionRecord.Current.Record(GtaFunctions.AliInformation);
            this._viewModel.UploadCustomInfo();

        }
        /// <summary>
        /// 下载到自定义信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadCustomInfo_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliInformationDownload);
            this._viewModel.DownloadCustomInfo();
        }

        /// <summary>
        /// 保存产品自定义信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveCustomInfo_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliInformationSave);
            this._viewModel.SaveCustomInfo();
        }

        /// <summary>
        /// 自动填充自定义信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoFillCustomInfo_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliInformationAutoFill);
            this._viewModel.AutoFillCustomInfo();

        }
        #endregion

        #region 详情--修改sku价格界面的操作

        /// <summary>
        /// 弹出修改sku价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetSkuPrice_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliPriceModification);
            // Opens the per-SKU price dialog on the current product; unlike the batch dialog it is
            // shown without an owner window.
            var value = new AmendSpecificationPrice(this._viewModel.Value);
            value.ShowDialog();
        }

        /// <summary>
        /// 批量修改sku价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchSkuPrice_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliPriceBatch);
            // The batch dialog edits the same product object held in the view model and is owned
            // by this control's window.
            var batch = new BatchSkuPrice(this._viewModel.Value) { Owner = Window.GetWindow(this) };
            batch.ShowDialog();
        }

        /// <summary>
        /// 批量设置SKU的库存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetIpmSkuStock_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliInventoryBatch);
            // The dialog fills val by reference and returns true on confirm; entering 25 stores
            // "25" in IpmSkuStock and then applies it to the SKUs.
            double val = 0;
            if (InputDialog.ShowInputDialog("批量设置sku的库存", ref val))
            {

                this._viewModel.IpmSkuStock = val.ToString();
                this._viewModel.SetIpmSkuStock();
            }
        }

        #endregion

        #region 库存信息,编辑同步inventory字段的模块
        /// <summary>
        /// Each read calls InventoryBLL.EnsureInstance; no instance is cached in this control.
        /// </summary>
        public JSON.GTA.BLL.InventoryBLL InverntoryBll
        {
            get { return JSON.GTA.BLL.InventoryBLL.EnsureInstance(); }
        }

        /// <summary>
        /// 打开库存管理工具添加
        /// </summary>
        private void OpenInventory_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliInventoryManagement);
            // The command parameter is either an AliProductSkuPrice or, in every other case,
            // treated as an AliProduct; a null parameter stops with a prompt for a merchant code.
            if (e.Parameter == null)
            {
                MessageBoxHelper.ShowMessage("请选输入商家编码");
                return;
            }

            string bzm = string.Empty;
            string img = string.Empty;
            string skuMsg = string.Empty;
            if (e.Parameter is AliProductSkuPrice)
            {
                var skuPrice = e.Parameter as AliProductSkuPrice;
                bzm = skuPrice.SkuCode;

                if (skuPrice.SkuPropertyList != null)
                {
                    foreach (var property in skuPrice.SkuPropertyList)
                    {
                        // The image check keeps replacing img until a value starting with "http"
                        // is taken: with values "a.jpg", "http..." and another "http...", img ends
                        // as the first "http..." value.
                        if (property.CustomImage != null && !string.IsNullOrWhiteSpace(property.CustomImage.ImageUri) && !img.StartsWith("http"))
                        {
                            img = property.CustomImage.ImageUri;
                        }
                        try
                        {
                            // Chinese attribute value names are joined with "-"; the first
                            // property that throws stops collecting, leaving the names gathered so
                            // far.
                            skuMsg += property.AttrValue.Names.NameCn + "-";

                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(skuMsg))
                    {
                        // Drops the trailing dash, so "Red-XL-" becomes "Red-XL".
                        skuMsg = skuMsg.Remove(skuMsg.Length - 1, 1);
                    }
                }
            }
            else
            {
                var product = e.Parameter as AliProduct;
                bzm = product.SkuCode;
                if (!string.IsNullOrWhiteSpace(product.Image))
                    img = product.Image;
            }

            // Only one of skuP and pro is non-null, and it decides whether Number or
            // InventoryNumber is written below.
            var skuP = e.Parameter as AliProductSkuPrice;
            var pro = e.Parameter as AliProduct;
            if (!string.IsNullOrWhiteSpace(bzm))
            {
                // If the merchant code is already in inventory, its quantity is copied into the
                // SKU or product as text and no dialog opens.
                if (this.InverntoryBll.IsExistSku(bzm))
                {
                    var dpro = this.InverntoryBll.GetDeclareProduct(bzm);
                    if (skuP != null)
                        skuP.Number = dpro.Quantity.ToString();
                    else
                        pro.InventoryNumber = dpro.Quantity.ToString();
                }
                else
                {
                    // If the code is missing and the user confirms, the shown quantity is cleared
                    // and AddInventory opens pre-filled from the product.
                    if (MessageBoxHelper.ConfirmYesNo("库存信息不存在此商家编码,现在是否编辑添加?"))
                    {
                        if (skuP != null)
                            skuP.Number = "";
                        else
                            pro.InventoryNumber = "";

                        string website = string.Empty;
                        string subject = _viewModel.Value.Subject;
                        string enName = string.Empty;
                        string cnName = string.Empty;
                        double price = 0;
                        double weight = 0;
                        decimal costprice = 0;
                        if (_viewModel.Value.ProductRefrence != null)
                        {
                            enName = _viewModel.Value.ProductRefrence.TradeName;
                            cnName = _viewModel.Value.ProductRefrence.TradeNameCN;
                            // Null declared price, declared weight or cost price on the product
                            // reference fall back to 0.
                            price = _viewModel.Value.ProductRefrence.DeclarePrice ?? 0;
                            weight = _viewModel.Value.ProductRefrence.DeclareWeight ?? 0;
                            costprice = _viewModel.Value.ProductRefrence.CostPrice ?? 0;
                        }
                        // The online flag is true only for products in the onSelling state.
                        var online = _viewModel.Value.OnlineState == ProductOnlineState.onSelling ? true : false;
                        if (_viewModel.Value.SourceList != null && _viewModel.Value.SourceList.Count() != 0)
                        {
                            foreach (var item in _viewModel.Value.SourceList)
                            {
                                // Source URIs are joined one per line with CRLF, and TrimEnd
                                // removes the final line break.
                                website += item.Uri + "\r\n";
                            }
                            website = website.TrimEnd();
                        }
                        var dialg = new AddInventory(bzm, subject, img, enName, cnName, skuMsg, website, online, price, weight, costprice)
                        {
                            Owner = Window.GetWindow(this)
                        };
                        dialg.ShowDialog();
                    }
                }
            }
            else
            {
                // An empty merchant code clears the shown quantity before prompting for a code.
                if (skuP != null)
                    skuP.Number = "";
                else
                    pro.InventoryNumber = "";
                MessageBoxHelper.ShowMessage("请选输入商家编码");
                return;
            }

        }

        #endregion




        /// <summary>
        /// 报错刷新详细库存
        /// </summary>
        /// <param name="result"></param>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // Completion callback for background template operations; a null result shows nothing,
            // otherwise the error message or a success notice is shown.
            if (result != null)
            {
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                    MessageBoxHelper.ShowMessage("操作成功");
            }
        }


        #region 单个模版的新增修改删除操作
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optionDel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BasisProductConfigDelete);
            string fileName = e.Parameter as string;
            // Templates are matched by FileName and the first match is taken; no match, including
            // a null parameter, leads to the message below.
            BasisProductConfigInfo fiConfig = this._viewModel.productBasis.BasisItems.Where(m => m.FileName == fileName).FirstOrDefault();
            if (fiConfig != null)
            {
                if (MessageBoxHelper.ConfirmYesNo(string.Format("确认删除{0}模版！", fiConfig.FileName)))
                {
                    // After confirmation the deletion runs through ThreadProxy with
                    // DefaultCallBack reporting the outcome.
                    ThreadProxy.Execute<BasisProductConfigInfo>(this._viewModel.DeleteFile, fiConfig, DefaultCallBack, null);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要删除的产品模版！");
            }
        }

        /// <summary>
        /// 删除字段为string类型的单个模版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AttrNameDel_Executed(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AttrNameDel);
            // The template name is the hyperlink's DataContext, which must be a string for this
            // cast to succeed.
            string strTemplate = (string)((Hyperlink)sender).DataContext;
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确认删除模版{0}", strTemplate)))
            {
                // The name is deleted from the CustomProperties template list.
                this._viewModel.DeleteTemplate(strTemplate, TemplateType.CustomProperties);
            }
        }

        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optionUpdate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BasisProductConfigEdit);
            string fileName = e.Parameter as string;
            // Same FileName lookup as deletion; the match is handed to the edit dialog.
            BasisProductConfigInfo fiConfig = this._viewModel.productBasis.BasisItems.Where(m => m.FileName == fileName).FirstOrDefault();
            if (fiConfig != null)
            {

                var editDialog = new AddProductBasisData(this._viewModel.CurrentShop, fiConfig);
                editDialog.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要编辑的产品模版！");
            }
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optionNew_Executed(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BasisProductConfigNew);
            // Passing null as the config opens the dialog for a new template instead of an
            // existing one.
            var addDialog = new AddProductBasisData(this._viewModel.CurrentShop, null);
            addDialog.ShowDialog();
        }
        #endregion

    }
}
