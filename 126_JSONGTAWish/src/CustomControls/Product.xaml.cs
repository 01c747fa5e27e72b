/*
 * Hosts the editing surface for one Wish product. A new SelectedProduct value does not bind at
 * once: RefactoringViewModel starts a 200 ms DispatcherTimer, and only the last product chosen
 * inside that window is wrapped in a ProductViewModel and set as mainGrid's DataContext. Nearly
 * every handler then reads or changes that shared proViewModel, so none of them should run before
 * the first tick has built it. Save, publish, sync and reset calls go through ThreadProxy, with
 * callbacks that clear the waiting flag or rebind the result. Shipping templates are JSON files in
 * one settings folder, and variants can be regenerated as every combination of a template's
 * attribute values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using JSON.GTA;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.Views;
using System.IO;
using System.Windows.Threading;
using System.Collections;
using JSON.GTA.Wish.ViewModels;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SearchOption = System.IO.SearchOption;
using SelectImageType = JSON.GTA.Entity.SelectImageType;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : UserControl
    {

        /// <summary>
        /// The debounce timer that RefactoringViewModel replaces on every selection. timer_Tick
        /// sets it to null, so the next selection only calls Stop on a timer that is still pending.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Static, so every instance shares it, and each new Product control overwrites it with the
        /// current USD rate from RateHelper.
        /// </summary>
        private static decimal rateUS;
        /// <summary>
        /// Stays null until the first tick that receives a non-null product. Handlers that
        /// dereference it assume that tick has already happened.
        /// </summary>
        private ProductViewModel proViewModel;

        public Product()
        {
            InitializeComponent();
            rateUS = RateHelper.Current.GetRate("USD").Value;
            // The control starts disabled. It is enabled only by SelectedCount becoming exactly 1
            // or by a tick that binds a product.
            this.IsEnabled = false;
        }


        #region 依赖属性

        /// <summary>
        /// Setting this does not rebuild the view in the same call. OnSelectedProductChanged passes
        /// the value to RefactoringViewModel, which delays the rebuild by the timer.
        /// </summary>
        public WishProduct SelectedProduct
        {
            get { return (WishProduct)GetValue(SelectedProductProperty); }
            set { SetValue(SelectedProductProperty, value); }
        }

        /// <summary>
        /// 产品资料列表选中改变时发生，给产品属性赋值
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSelectedProductChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Product)d).RefactoringViewModel(e.NewValue as WishProduct);
        }

        /// <summary>
        /// WPF calls OnSelectedProductChanged only when the value actually changes. Assigning the
        /// same WishProduct again does not rebind, which is why UseTemplate_Click calls
        /// RefactoringViewModel itself.
        /// </summary>
        public static readonly DependencyProperty SelectedProductProperty = DependencyProperty.Register("SelectedProduct", typeof(WishProduct), typeof(Product), new PropertyMetadata(OnSelectedProductChanged));

        public bool IsUpper
        {
            get { return (bool)GetValue(IsUpperProperty); }
            set { SetValue(IsUpperProperty, value); }
        }

        /// <summary>
        /// Read only by IsWaiting. When true, the waiting flag goes on the view model; otherwise it
        /// goes on the view model's ProductBLL.
        /// </summary>
        public static readonly DependencyProperty IsUpperProperty = DependencyProperty.Register("IsUpper", typeof(bool), typeof(Product), new PropertyMetadata(false));


        public int SelectedCount
        {
            get { return (int)GetValue(SelectedCountProperty); }
            set { SetValue(SelectedCountProperty, value); }
        }

        private static void OnSelectedCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Product _Product = ((Product)d);

            // Editing is allowed only when exactly one row is selected. A count of 0, 2 or more
            // disables the whole control, even if a product is still bound.
            if ((int)e.NewValue == 1)
            {
                _Product.IsEnabled = true;
            }
            else
            {
                _Product.IsEnabled = false;
            }

        }

        /// <summary>
        /// An int property whose metadata gives only a callback defaults to 0, and WPF raises no
        /// callback for that initial default.
        /// </summary>
        public static readonly DependencyProperty SelectedCountProperty = DependencyProperty.Register("SelectedCount", typeof(int), typeof(Product), new PropertyMetadata(OnSelectedCountChanged));





        #endregion



        /// <summary>
        /// 将产品资料绑定到界面上
        /// </summary>
        /// <param name="product"></param>
        private void RefactoringViewModel(WishProduct product)
        {
            // Stopping the pending timer discards the product it carries. If selections change
            // quickly (A, then B within 200 ms), only B is ever bound.
            if (timer != null)
            {
                timer.Stop();
            }
            // A fresh timer is created every time, so the product can ride in its Tag. The tick
            // reads the product from the timer that fired, not from the field.
            timer = new DispatcherTimer();
            timer.Tag = product;
            timer.Tick += timer_Tick;
            // The delay is 200 ms.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopping makes each timer fire once. Nulling the field marks that no rebuild is
            // pending.
            timer.Stop();
            WishProduct product = ((DispatcherTimer)sender).Tag as WishProduct;
            this.timer = null;
            if (product != null)
            {
                this.IsEnabled = true;
                // The tab index is carried over from the previous view model, so switching
                // products keeps the user on the same tab. The very first product starts at tab 0.
                int selectedTabItem = 0;
                if (proViewModel != null)
                    selectedTabItem = proViewModel.SelectedTabItem;
                // The shop passed in is the first associated shop whose ShopId equals
                // WishLocalParentId. It is null when no associated shop matches.
                mainGrid.DataContext = (proViewModel = new ProductViewModel(product, AppContext.AssociatedShops.FirstOrDefault(p => p.ShopId == AppContext.WishLocalParentId)));
                // This must follow the assignment above, because SelectTemplateList writes its
                // result into proViewModel.Template.
                SelectTemplateList();
                proViewModel.SelectedTabItem = selectedTabItem;
            }
            // A null product leaves the previous view model bound. The control is disabled only
            // when no view model exists or the bound one has no Product.
            if (proViewModel is null || proViewModel.Product is null)
            {
                this.IsEnabled = false;
            }

        }


        #region 成员

        public bool IsShowSelectedAttr
        {
            get { return (bool)GetValue(IsShowSelectedAttrProperty); }
            set { SetValue(IsShowSelectedAttrProperty, value); }
        }

        public static readonly DependencyProperty IsShowSelectedAttrProperty = DependencyProperty.Register("IsShowSelectedAttr", typeof(bool), typeof(Product), new PropertyMetadata(false));

        #endregion

        /// <summary>
        /// 选择本地图片或网络图片链接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void productImages_SelectImage(object sender, SelectImageEventArgs e)
        {
            // Local selection and network dialogs fill the event arguments here. Any other image
            // type is passed on to the host through the SelectOnlineBankImage event.
            if (e.Type == SelectImageType.Local)
            {
                IEnumerable<Uri> strImages;
                // The picker's boolean result becomes the cancel flag, so a false result marks the
                // event cancelled. The URIs are stored both as Uri objects and as strings.
                e.Cancel = !SelectImageHelper.SelectLocalImages(out strImages, false, true, true);
                e.ImagesUrl = strImages;
                e.Images = ConvertToEbayImage(e.CurrentShop, strImages);
            }
            else if ((e.Type == SelectImageType.Network))
            {
                var dialog = new SelectLocalOrNetworkImage();
                // Cancelled unless the dialog returns exactly true; null from ShowDialog also
                // counts as cancel. Images is taken from the dialog's Value either way.
                e.Cancel = dialog.ShowDialog() != true;
                e.Images = dialog.Value;
            }
            else
            {
                OnSelectOnlineBankImage(e);
            }
        }


        /// <summary>
        /// Raised for image types other than Local and Network. With no subscriber, the event
        /// arguments are left untouched.
        /// </summary>
        public event EventHandler<SelectImageEventArgs> SelectOnlineBankImage;
        private void OnSelectOnlineBankImage(SelectImageEventArgs e)
        {
            if (SelectOnlineBankImage != null)
            {
                SelectOnlineBankImage.Invoke(this, e);
            }
        }


        /// <summary>
        /// Rebuilds the list of saved shipping template names. It creates the folder if needed,
        /// takes each top-level *.json file, and strips ".json" from the name. Replace removes
        /// every occurrence, so "a.json.json" is listed as "a". Any exception shows a message, and
        /// the names gathered so far (possibly none) are still assigned.
        /// </summary>
        private void SelectTemplateList()
        {
            List<string> template = new List<string>();
            try
            {
                string path = Path.Combine(AppUtility.ExecPath, "Platforms", "Wish", "Settings", "NewInternationalShipping");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                DirectoryInfo folder = new DirectoryInfo(path);
                foreach (FileInfo fileInfo in folder.GetFiles("*.json", SearchOption.TopDirectoryOnly))
                {

                    template.Add(fileInfo.Name.Replace(".json", ""));
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.Confirm("查询模板错误," + ex.Message);
            }
            // Runs even after an exception, so Template is always replaced with a fresh list. This
            // throws if proViewModel is still null.
            proViewModel.Template = template;

        }


        /// <summary>
        /// 将imagebank的图片转换成产品编辑器所需的图片格式
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="strImages"></param>
        /// <returns></returns>
        private static IEnumerable<string> ConvertToEbayImage(OnlineShop currentShop, IEnumerable<Uri> strImages)
        {
            // A null input gives null rather than an empty list, so e.Images is null when the
            // local picker produced nothing.
            if (strImages == null)
                return null;
            List<string> images = new List<string>();
            bool isAutoWatermark = ImageWaterMark.EnsureInstance(currentShop).AutoWatermark;

            // Each Uri is kept in its ToString form, in the order the picker returned them.
            foreach (Uri item in strImages)
            {
                images.Add(item.ToString());
            }
            return images;
        }

        /// <summary>
        /// 保存产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The waiting flag is raised before handing off. DefaultCallback lowers it again, on
            // success or error.
            IsWaiting(isWaiting: true);
            ThreadProxy.Execute<WishProduct>(proViewModel.SaveProduct, proViewModel.Product, DefaultCallback);
        }

        /// <summary>
        /// Routes the waiting flag by IsUpper: to the view model itself, or to its ProductBLL. Both
        /// paths require proViewModel to exist.
        /// </summary>
        public void IsWaiting(bool isWaiting)
        {
            if (IsUpper)
            {
                proViewModel.IsWaiting = isWaiting;
            }
            else
            {
                proViewModel.ProductBLL.IsWaiting = isWaiting;
            }
        }

        private void BtnSaveAndPublish_Click(object sender, RoutedEventArgs e)
        {
            IsWaiting(isWaiting: true);
            ThreadProxy.Execute<WishProduct>(proViewModel.SaveAndPublishProduct, proViewModel.Product, DefaultCallback);
        }

        /// <summary>
        /// The shared completion for save, publish, save-as, sync and draft. It always clears
        /// waiting first, then shows only the error message if the call failed.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting(isWaiting: false);
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);

            }
        }

        private void BtnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // No waiting flag is raised here, though DefaultCallback still clears one when it
            // completes.
            ThreadProxy.Execute<WishProduct>(proViewModel.SaveAs, proViewModel.Product, DefaultCallback);
        }

        private void BtnSynchronous_Click(object sender, RoutedEventArgs e)
        {
            IsWaiting(isWaiting: true);
            // Sync is the one action given the whole view model, not just the product.
            ThreadProxy.Execute<ProductViewModel>(proViewModel.Synchronous, proViewModel, DefaultCallback);
            return;
        }

        private void BtnDraft_Click(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute<WishProduct>(proViewModel.SaveDraft, proViewModel.Product, DefaultCallback);
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // Resetting asks for confirmation against the owning window. If the user declines,
            // nothing is queued.
            if (MessageBoxHelper.ConfirmYesNo(JSON.GTA.Wish.lang.DetermineReset, Window.GetWindow(this)))
            {
                ThreadProxy.Execute<WishProduct, WishProduct>(proViewModel.Reset, proViewModel.Product, ResetCallback);
            }

        }

        /// <summary>
        /// On success the returned product goes back through RefactoringViewModel, so the rebuilt
        /// view appears after the usual 200 ms delay. A Result that is not a WishProduct arrives as
        /// null, and the old view stays bound.
        /// </summary>
        private void ResetCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                RefactoringViewModel(result.Result as WishProduct);
            }
        }

    

        private void ImgBtnSelectOnlineImg_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            var tag = hyperlink.Tag as WishProductVariants;
            // The network image dialog opens only when the hyperlink's Tag is a variant.
            if (tag != null)
            {
                SelectImageEventArgs selectEvent = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.Network);
                productImages_SelectImage(this, selectEvent);
            }
        }

        private void ImgBtnDelete_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            var tag = hyperlink.Tag as WishProductVariants;


        }

        /// <summary>
        /// Applies the header checkbox state to every listed variant, with an indeterminate (null)
        /// state treated as false. The Cast throws if any row is not a WishProductVariants.
        /// </summary>
        private void SelectAllVariant_Click(object sender, RoutedEventArgs e)
        {
            if (variantsItems.Items != null && variantsItems.Items.Count > 0)
            {
                bool b = (((sender as CheckBox).IsChecked.GetValueOrDefault()) == true);
                foreach (WishProductVariants item in variantsItems.Items.Cast<WishProductVariants>())
                {
                    item.IsSelected = b;
                }
            }
        }

        private void AttrSetUp_Click(object sender, RoutedEventArgs e)
        {
            new UsedAttributes().ShowDialog();
        }

        private void GenerateSKUCode_Click(object sender, RoutedEventArgs e)
        {
            // The SKU builder dialog edits proViewModel.Product directly. Nothing is copied back
            // afterwards.
            AutoBuildSkuCode view = new AutoBuildSkuCode(proViewModel.Product);
            view.ShowDialog();
        }

        private void BtnAddVar_Click(object sender, RoutedEventArgs e)
        {
            AddVariant s = new AddVariant(proViewModel.Product);
            var flag = s.ShowDialog();
        }

        /// <summary>
        /// Only a variant with a blank VariantsID may be deleted; a variant that has one is refused
        /// with a message before any confirmation is shown. The list always holds at most this one
        /// variant.
        /// </summary>
        private void BtnDelVar_Click(object sender, RoutedEventArgs e)
        {
            ImageButton hb = (ImageButton)sender;
            WishProductVariants variant = hb.Tag as WishProductVariants;
            List<WishProductVariants> variants = new List<WishProductVariants>();
            if (string.IsNullOrWhiteSpace(variant.VariantsID))
            {
                variants.Add(variant);
            }
            else
            {
                MessageBoxHelper.ShowMessage(JSON.GTA.Wish.lang.PublishedAttrNotDeleted);
                return;
            }
            if (MessageBoxHelper.ConfirmYesNo(JSON.GTA.Wish.lang.SureDelete, null))
                proViewModel.DelVariants(variants);
        }

        /// <summary>
        /// Hides disabled variants from the view. The cast to WishProductVariants assumes every
        /// item is one.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {//篩選不可用的規格
            WishProductVariants variant = e.Item as WishProductVariants;
            e.Accepted = variant.Enabled;
        }

        private void ColorAttr_Filter(object sender, FilterEventArgs e)
        {
            // The match is exact and case-sensitive, so only attributes named "Color" pass.
            ProductAttribute pa = (ProductAttribute)e.Item;

            e.Accepted = pa.AttrName == "Color";
        }

        /// <summary>
        /// Any keystroke opens the dropdown whenever Text is non-null, which includes an empty
        /// string.
        /// </summary>
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            if (cb.Text != null)
            {
                cb.IsDropDownOpen = true;
            }
        }

        private void TxtSuggestedPrice_LostFocus(object sender, RoutedEventArgs e)
        {
            proViewModel.SuggestedPriceSet();
        }

        /// <summary>
        /// 产品主图是否启用水印，只有为本地图片，并且为全路径时才能启用水印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void waterMark_Checked(object sender, RoutedEventArgs e)
        {
            // Watermarking is allowed only for images whose completed URI is an absolute file URI.
            // Network URIs and strings that cannot form a URI untick the box with a message. The
            // finally block always writes the final checkbox state into IsWatermark, so unticking
            // also clears it. It requires the Tag to be a WishProductImage.
            var cb = (CheckBox)sender;
            WishProductImage image = cb.Tag as WishProductImage;
            try
            {
                if (cb.IsChecked == true && image is not null)
                {
                    if (Uri.TryCreate(StringUtility.CompletionUri(image.ImageUri), UriKind.Absolute, out Uri uri))
                    {
                        if (!uri.IsFile)
                        {
                            MessageBoxHelper.ShowMessage("网络图片不能加水印！");
                            cb.IsChecked = false;
                            // Returning here still runs the finally block, which stores false.
                            return;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("无效的图片地址，不能加水印");
                        cb.IsChecked = false;
                    }
                }
            }
            finally
            {
                image.IsWatermark = cb.IsChecked == true;
            }
        }

        private void HandleButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens only when this check on the variants passes. Otherwise a message is
            // shown and no variant is touched.
            if (proViewModel.Product.Variants.IsEmptyAndGreaterThanZero())
            {
                HandleVersion newClass = new HandleVersion(proViewModel.Product.IsEnabledUnit);

                if (newClass.ShowDialog() == true)
                {
                    foreach (WishProductVariants v in proViewModel.Product.Variants)
                    {
                        // Only fields the dialog filled in are applied. A value left empty keeps
                        // each variant's own value, so a price-only edit changes price and nothing
                        // else.
                        if (newClass.HandleData.Price.HasValue)
                        {
                            v.Price = newClass.HandleData.Price;
                        }

                        if (newClass.HandleData.Inventory.HasValue)
                        {
                            // The inventory goes into the first Inventories entry of each variant,
                            // so every variant needs at least one entry.
                            v.Inventories.FirstOrDefault().Inventory = newClass.HandleData.Inventory.GetValueOrDefault();
                        }

                        if (newClass.HandleData.QuantityValue.HasValue)
                        {
                            v.QuantityValue = newClass.HandleData.QuantityValue;
                        }

                        // The flag is a nullable bool: null leaves Enabled unchanged, and true or
                        // false overwrites it on every variant.
                        if (newClass.HandleData.Enabled != null)
                        {
                            v.Enabled = newClass.HandleData.Enabled == true;
                        }

                    }


                }
            }
            else
            {
                JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("可修改规格为空");
            }



        }

        /// <summary>
        /// 获取全部变体
        /// </summary>
        /// <returns></returns>
        private WishProductVariants[] GetSeletedVars()
        {
            // Returns every listed variant, whether selected or not, or null when the list is
            // empty.
            if (variantsItems.Items != null && variantsItems.Items.Count > 0)
            {
                return variantsItems.Items.Cast<WishProductVariants>().ToArray();
            }
            return null;
        }

        /// <summary>
        /// Returns only rows whose IsSelected is true. It gives null, not an empty array, when
        /// there are no rows, and an empty array when rows exist but none is selected.
        /// </summary>
        private WishProductVariants[] ALLGetSeletedVars()
        {
            if (variantsItems.Items != null && variantsItems.Items.Count > 0)
            {
                return variantsItems.Items.Cast<WishProductVariants>().Where(v => v.IsSelected).ToArray();
            }
            return null;
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            WishProductVariants targetVariant = null;
            WishProductVariants sourceVariant = e.Data.GetData(typeof(WishProductVariants)) as WishProductVariants;
            JSON.GTA.Controls.Image img = (JSON.GTA.Controls.Image)sender;
            if (img.DataContext is WishProductVariants)
            {
                targetVariant = img.DataContext as WishProductVariants;
            }
            if (sourceVariant != null && targetVariant != null)
            {
            }
        }

        /// <summary>
        /// 开始拖动产品显示图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a move drag that carries the image's Tag. Image_Drop looks for a
            // WishProductVariants in the data, so the Tag must be a variant for a drop to find its
            // source.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                JSON.GTA.Controls.Image img = (JSON.GTA.Controls.Image)sender;
                DragDrop.DoDragDrop(img, img.Tag, DragDropEffects.Move);
            }
        }
        /// <summary>
        /// 商品编码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Patch_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user edit SKUs in bulk, but only for unpublished variants (blank
            // VariantsID). records lists the SKUs of unpublished variants that have one, one per
            // line. count counts every variant, published or not.
            if ((proViewModel.Product.Variants is not null))
            {
                string records = string.Empty;
                bool isAll = false;
                int count = 0;
                foreach (WishProductVariants variants in proViewModel.Product.Variants)
                {
                    if (string.IsNullOrWhiteSpace(variants.VariantsID) && !string.IsNullOrWhiteSpace(variants.SKU))
                    {
                        records += variants.SKU + "\r\n";
                        isAll = true;
                    }
                    count++;
                }
                if (isAll)
                {
                    BatchModifying modifying = new BatchModifying(count, records, true);
                    if (modifying.ShowDialog() == true)
                    {


                        // Edits apply only when the dialog returns one entry per variant in total,
                        // matched by index. Example: three variants with the middle one published.
                        // records has 2 lines, but contentText must have 3 entries; variant 0 gets
                        // entry 0, variant 2 gets entry 2, and entry 1 is ignored.
                        if (count == modifying.contentText.Length)
                        {
                            for (int i = 0; i < proViewModel.Product.Variants.Length; i++)
                            {
                                if (string.IsNullOrWhiteSpace(proViewModel.Product.Variants[i].VariantsID))
                                {
                                    proViewModel.Product.Variants[i].SKU = modifying.contentText[i];
                                }
                            }
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage("录入数据与实际修改数据条数不对，修改失败！");
                        }
                    }

                }
                else
                {
                    MessageBoxHelper.ShowMessage("没有未发布的属性可修改,已发布的属性不能修改！");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("修改错误！");
            }

        }

        /// <summary>
        /// Saves the first warehouse's ShippingDetails under the name the user types, then
        /// refreshes the template list. Cancelling the input does nothing. Any exception, such as
        /// an empty WarehouseToShippings, shows only the failure message.
        /// </summary>
        private void SaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string name = string.Empty;
                FunctionRecord.Current.Record(GtaFunctions.Wish_SaveTransport);
                if (InputDialog.ShowInputDialog("请输入产品模板名称", ref name))
                {
                    SaveTheTemplate(name, proViewModel.Product.WarehouseToShippings.FirstOrDefault().ShippingDetails);
                    MessageBoxHelper.ShowMessage("保存成功");
                    SelectTemplateList();
                }
            }
            catch (Exception)
            {
                MessageBoxHelper.ShowMessage("保存失败");
            }
        }

        /// <summary>
        /// WriteAllText overwrites an existing template of the same name without asking.
        /// </summary>
        private void SaveTheTemplate(string name, List<CountryShipping> configuration)
        {
            string path = Path.Combine(AppUtility.ExecPath, "Platforms", "Wish", "Settings", "NewInternationalShipping");
            File.WriteAllText(SelectPath(path, name), JsonConvert.SerializeObject(configuration));

        }

        /// <summary>
        /// Makes sure the folder exists before building "&lt;name&gt;.json" in it. Every caller can
        /// therefore write or read without checking the folder itself.
        /// </summary>
        private string SelectPath(string path, string name)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return Path.Combine(path, name + ".json");
        }

        /// <summary>
        /// After confirmation, replaces the first warehouse's ShippingDetails with the saved list.
        /// If the file is gone, nothing changes and no message appears. Read or parse errors show
        /// the exception message.
        /// </summary>
        private void UploadTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (proViewModel.SelectTemplate != null)
            {
                if (MessageBoxHelper.Confirm("确定加载所选的 【" + proViewModel.SelectTemplate + "】 国际运费模板，将覆盖当前值？"))
                {
                    try
                    {
                        string path = Path.Combine(AppUtility.ExecPath, "Platforms", "Wish", "Settings", "NewInternationalShipping");
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        if (File.Exists(SelectPath(path, proViewModel.SelectTemplate)))
                        {
                            string jsonString = File.ReadAllText(SelectPath(path, proViewModel.SelectTemplate));
                            proViewModel.Product.WarehouseToShippings.FirstOrDefault().ShippingDetails = JsonConvert.DeserializeObject<List<CountryShipping>>(jsonString);
                            SelectTemplateList();
                            MessageBoxHelper.ShowMessage("加载成功");
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }

                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需要加载的模板！");
            }
        }
        private void DelTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The template name comes from the command parameter, and the file removed is
                // "<name>.json" in the templates folder. File.Delete does not throw when that file
                // is already gone, so success is reported either way.
                string templateName = e.Parameter as string;
                if (MessageBoxHelper.Confirm("是否删除 " + templateName + " 模板？"))
                {

                    string path = Path.Combine(AppUtility.ExecPath, "Platforms", "Wish", "Settings", "NewInternationalShipping");

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    File.Delete(Path.Combine(path, templateName + ".json"));
                    MessageBoxHelper.ShowMessage("删除成功");
                    SelectTemplateList();
                }
            }
            catch
            {
                throw;
            }
        }

        public CountryShipping[] Configuration(string jsonString)
        {
            List<CountryShipping> CS = new List<CountryShipping>();
            JArray ja = JArray.Parse(jsonString);
            return CS.ToArray();
        }


        private void ConverPriceButton_Click(object sender, RoutedEventArgs e)
        {
            if (ALLGetSeletedVars().Length == 0)
            {
                MessageBoxHelper.ShowMessage(Wish.lang.WishDeleteSelectedVariant);
                return;
            }
            else
            {
                MessageBoxHelper.ShowMessage("转换成功,价格和本地化价格都为美元则，本地化价格=价格,如若不是，则按照文本框的汇率来;");
            }
        }


        private void emptyID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ConverShipping_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxHelper.ShowMessage("转换成功,配送价和本地化运输价格都为美元则，本地化运输价格=配送价,如若不是，则按照文本框的汇率来;");
        }
        #region 右键
        /// <summary>
        /// Copies the product's error text to the clipboard.
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(proViewModel.Product.ProductErrorMessage);
        }


        /// <summary>
        /// Removes the first tag equal to the button's Tag text. TagList and the comma-joined Tags
        /// string are then rebuilt together so they stay in step. If no tag matches, neither is
        /// changed.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            ImageButton bt = (ImageButton)sender;
            List<string> list = proViewModel.TagList.ToList();
            if (list.Remove((bt.Tag).ToString()))
            {
                proViewModel.TagList = new ReadOnlyCollection<string>(list.ToArray());
                proViewModel.Product.Tags = string.Join(",", proViewModel.TagList);
            }
        }
        #endregion


        /// <summary>
        /// On Enter or an ASCII comma key, the text is split on CRLF, then on ",", then on the
        /// full-width "，". Each piece is offered as a tag. Example: "a,b，c" gives a, b and c.
        /// Pieces are not trimmed, so " b" keeps its leading space.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.OemComma)
            {
                string[] texts = txtTag.Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
                if (texts.Length > 0 && texts != null)
                {
                    for (int i = 0; i < texts.Length; i++)
                    {
                        string[] text = texts[i].Split(',');
                        for (int j = 0; j < text.Length; j++)
                        {
                            if (text[j].Contains("，"))
                            {
                                foreach (string item in text[j].Split('，'))
                                {
                                    ConvertStringToTag(item);
                                }
                            }
                            else
                            {
                                string s = text[j];
                                ConvertStringToTag(s);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Blank or whitespace-only pieces are skipped. A missing TagList is replaced with an empty
        /// one before the tag is added.
        /// </summary>
        private void ConvertStringToTag(string tag)
        {
            if (!String.IsNullOrWhiteSpace(tag) && proViewModel != null)
            {
                if (proViewModel.TagList != null)
                {
                    HaveTageList(tag);
                }
                else
                {
                    proViewModel.TagList = new ReadOnlyCollection<string>(new List<string>());
                    HaveTageList(tag);
                }
            }
        }

        /// <summary>
        /// Adds at most ten tags and rejects exact duplicates. The new tag is appended to the Tags
        /// string with a comma, and TagList is rebuilt by splitting that string. Example: Tags
        /// "a,b" plus "c" gives "a,b,c" and a list of three. Clearing the textbox does not stop the
        /// remaining pieces, which were already split out.
        /// </summary>
        private void HaveTageList(string tag)
        {
            if (proViewModel.TagList.Count < 10)
            {
                if (proViewModel.TagList == null || !proViewModel.TagList.Contains(p => p == tag))
                {
                    if (!string.IsNullOrWhiteSpace(proViewModel.Product.Tags))
                    {
                        proViewModel.Product.Tags += "," + tag;
                    }
                    else
                    {
                        proViewModel.Product.Tags += tag;
                    }
                    proViewModel.TagList = new ReadOnlyCollection<string>(proViewModel.Product?.Tags.Split(','));
                    txtTag.Text = null;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("已存在相同的标记(" + tag + ")");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("无法添加(" + tag + ")，最多十个标签");
            }
        }

        private void AddWebClick(object sender, ImageUrisEventArgs e)
        {
            // The dialog is given a function that returns the current non-blank picture URIs, so
            // it can work with the images already on the product.
            var imageDialog = new NewAddImages(() =>
            {
                if (proViewModel.BindingPictureControl.IsEmptyAndGreaterThanZero())
                {
                    return proViewModel.BindingPictureControl.Where(o => !string.IsNullOrWhiteSpace(o.ImageUri)).Select(o => o.ImageUri).ToArray();
                }
                return new string[] { };
            }, proViewModel.ProductBLL.CurrentShop, 0, SelectImageType.Network, isImmobilization: true);
            if (imageDialog.ShowDialog() == true)
            {
                e.Images = imageDialog.ImageUrls;
            }
        }

        /// <summary>
        /// The Tag is an object array: the existing picture models first, then a string array of
        /// new URLs. Only URLs from index 1 onward are used. Each one fills the first blank slot,
        /// named "主图" at slot 0 and "附图{j}" elsewhere; if there is none, it is appended while fewer
        /// than 100 models exist. The existing models are reused, so filling them changes the old
        /// objects.
        /// </summary>
        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            var tag = (((Hyperlink)sender).Tag) as object[];
            var oldImages = tag[0] as IEnumerable<ProductImageModel>;
            var addImages = tag[1] as string[];

            List<ProductImageModel> productImageModels = new List<ProductImageModel>();
            if (oldImages is not null)
            {
                productImageModels.AddRange(oldImages);
            }

            if (addImages.Length > 1)
            {
                for (int i = 1; i < addImages.Length; i++)
                {
                    bool isFill = false;
                    for (int j = 0; j < productImageModels.Count; j++)
                    {
                        if (string.IsNullOrWhiteSpace(productImageModels[j].ImageUri))
                        {
                            isFill = true;
                            productImageModels[j].ImageUri = addImages[i];
                            if (j == 0)
                            {
                                productImageModels[j].Name = "主图";
                                break;
                            }
                            productImageModels[j].Name = string.Format("附图{0}", j);
                            break;
                        }
                    }
                    if (!isFill && productImageModels.Count < 100)
                    {
                        string name = "主图";
                        if (productImageModels.Any())
                        {
                            name = string.Format("附图{0}", productImageModels.Count);
                        }
                        productImageModels.Add(new ProductImageModel() { ImageUri = addImages[i], Name = name, UrlEditorChage = proViewModel.UrlEditorChage });
                    }
                }
            }

            // Example: old slots [u1, blank] and new ["x", u2, u3]. u2 fills slot 1 as 附图1, and u3
            // is appended as 附图2. No trailing blanks are removed, and a blank 附图3 is appended,
            // giving four slots.
            proViewModel.BindingPictureControl = new ObservableCollection<ProductImageModel>(productImageModels);

            if (proViewModel.BindingPictureControl.Count > 1)
            {
                // Walks back from the end and drops blank slots until a filled one is found. Slot
                // 0 is never removed, so a single trailing blank placeholder can then be added.
                for (int i = proViewModel.BindingPictureControl.Count() - 1; i > 0; i--)
                {
                    var item = proViewModel.BindingPictureControl[i];
                    if (!string.IsNullOrEmpty(item.ImageUri)) break;
                    proViewModel.BindingPictureControl.RemoveForThread(item);
                }

                if (proViewModel.BindingPictureControl.Count < 100)
                    proViewModel.BindingPictureControl.AddForThread(new ProductImageModel() { Name = string.Format("附图{0}", proViewModel.BindingPictureControl.Count), UrlEditorChage = proViewModel.UrlEditorChage });
            }
            // Called after every change to the picture list in this control.
            proViewModel.BindingPictureControlCount1();
        }

        private void AddSkuImage_Click(object sender, RoutedEventArgs e)
        {
            var tag = (((Hyperlink)sender).Tag) as object[];
            var oldImages = tag[0] as IEnumerable<WishProductImage>;
            var addImages = tag[1] as string[];
            List<WishProductImage> wishPro = new List<WishProductImage>();
            if (addImages.Any())
            {
                for (int i = 1; i < addImages.Length; i++)
                {

                    for (int j = 0; j < wishPro.Count; j++)
                    {
                        if (string.IsNullOrWhiteSpace(wishPro[j]?.ImageUri))
                        {
                            wishPro[j] = WishProductImage.Create(addImages[i]);
                            break;
                        }
                    }
                }
            }
        }

        private void Translation_Click(object sender, RoutedEventArgs e)
        {
            proViewModel.Translate();
        }

        private void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the button sits directly inside a Popup whose PlacementTarget is the
            // TextBox. The popup is closed before translating.
            var popup = ((sender as Button).Parent) as Popup;
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
            var textBox = popup.PlacementTarget as TextBox;
            if (textBox is not null && !string.IsNullOrWhiteSpace(textBox.Text))
            {
                // The box stays disabled while the English-to-Chinese translation runs. It is
                // re-enabled in the callback whether or not translation succeeded.
                textBox.IsEnabled = false;

                TranslatorBLL dataTranslator = new TranslatorBLL();
                dataTranslator.AsyncTranslate(textBox.Text, LanguagesEnum.English, LanguagesEnum.Chinese, (isSuccess, result) =>
                {
                    if (isSuccess)
                    {
                        textBox.Text = result;
                        // Assigning Text does not push the value to the binding, so UpdateSource
                        // writes the translated text into the bound source right away.
                        textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    }
                    textBox.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Each chosen online URL fills the first blank picture slot. j counts the slots scanned,
        /// so it equals n whenever the scan reaches the end: either the last slot was the blank
        /// one, or none was blank. In that case a blank "附图{n}" slot is appended, unless 100 slots
        /// already exist, which stops the loop.
        /// </summary>
        private void BatchAddMainImage_Click(object sender, RoutedEventArgs e)
        {
            SelectImageHelper.SelectOnlineImages(out IEnumerable<Uri> strImages, false);
            if (strImages.IsEmptyAndGreaterThanZero())
            {
                foreach (string url in strImages.Select(item => (item.AbsoluteUri)))
                {
                    var n = proViewModel.BindingPictureControl.Count();
                    var j = 0;
                    foreach (ProductImageModel imagemodel in proViewModel.BindingPictureControl)
                    {
                        j++;
                        if (string.IsNullOrWhiteSpace(imagemodel.ImageUri))
                        {
                            imagemodel.ImageUri = url;
                            break;
                        }
                    }
                    if (j == n)
                    {
                        if (n >= 100) break;
                        proViewModel.BindingPictureControl.AddForThread(new ProductImageModel { Name = string.Format("附图{0}", n++) });
                    }
                }
            }
            proViewModel.BindingPictureControlCount1();
        }

        /// <summary>
        /// Clears the URI and watermark of every slot but keeps the slots themselves.
        /// </summary>
        private void BatchDeleteMainImage_Click(object sender, RoutedEventArgs e)
        {
            foreach (ProductImageModel imagemodel in proViewModel.BindingPictureControl)
            {
                imagemodel.ImageUri = null;
                imagemodel.IsWatermark = false;
            }
            proViewModel.BindingPictureControlCount1();
        }

        /// <summary>
        /// Needs at least one variant and at least one non-blank main or extra picture. The dialog
        /// is limited to one pick per variant.
        /// </summary>
        private void BatchAddSkuImage_Click(object sender, RoutedEventArgs e)
        {
            if (proViewModel.Product.Variants.Count() == 0)
            {
                JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("规格为空");
                return;
            }
            if (!proViewModel.BindingPictureControl.Where(o => !string.IsNullOrWhiteSpace(o.ImageUri)).IsEmptyAndGreaterThanZero())
            {
                JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("主图和附图为空,sku图需来自主图和附图");
                return;
            }
            var imageDialog = new NewAddImages(() =>
            {
                if (proViewModel.BindingPictureControl.IsEmptyAndGreaterThanZero())
                {
                    return proViewModel.BindingPictureControl.Where(o => !string.IsNullOrWhiteSpace(o.ImageUri)).Select(o => o.ImageUri).ToArray();
                }
                return new string[] { };
            }, proViewModel.ProductBLL.CurrentShop, proViewModel.Product.Variants.Count(), isImmobilization: true);
            if (imageDialog.ShowDialog() == true)
            {
                if (imageDialog.ImageUrls.IsEmptyAndGreaterThanZero())
                {
                    // The i-th chosen URL goes to the i-th variant. Example: four variants and two
                    // picks update variants 0 and 1 only. Each variant gets a copy of the matching
                    // picture model, or null when none matches.
                    for (int i = 0; i < proViewModel.Product.Variants.Count(); i++)
                    {
                        if (imageDialog.ImageUrls.Length >= i + 1)
                        {
                            proViewModel.Product.Variants[i].MainImage = imageFirst(proViewModel.BindingPictureControl, imageDialog.ImageUrls[i])?.Copy();
                        }
                    }
                }
            }
        }

        public ProductImageModel imageFirst(ObservableCollection<ProductImageModel> imageModels, string imagesUrl)
        {
            if (imageModels.FirstOrDefault(o => o.ImageUri == imagesUrl) is not null)
            {
               return imageModels.FirstOrDefault(o => o.ImageUri == imagesUrl);
            }
             return imageModels.FirstOrDefault(o => o.ImageUri == (new Uri(imagesUrl).IsFile ? new Uri(imagesUrl).LocalPath : imagesUrl));
        }

        /// <summary>
        /// Each variant's image is replaced with a new empty model, not set to null.
        /// </summary>
        private void BatchDeleteSkuImage_Click(object sender, RoutedEventArgs e)
        {
            if (proViewModel.Product.Variants.IsEmptyAndGreaterThanZero())
            {
                foreach (WishProductVariants wishProductVariants in proViewModel.Product.Variants)
                {
                    wishProductVariants.MainImage = new ProductImageModel();
                }
            }
        }

        private void SelectOnlineImg_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            var tag = hyperlink.Tag as WishProductVariants;
            if (tag != null)
            {
                SelectImageEventArgs selectEvent = new SelectImageEventArgs(AppContext.CurrentShop, SelectImageType.Network);
                productImages_SelectImage(this, selectEvent);
            }
        }

        private void SelectLocalImg_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            var tag = hyperlink.Tag as WishProductVariants;
            if (tag != null)
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "图像文件(*.jpg;*.jpg;*.jpeg;*.gif;*.png)|*.jpg;*.jpeg;*.gif;*.png";
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                dialog.ReadOnlyChecked = true;
                dialog.Multiselect = false;
            }
        }

        private void cmbSelectShippingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var countryShipping = (sender as ComboBox).Tag as CountryShipping;
            SetShippingCalcValue(countryShipping);
        }

        private void SetShippingCalcValue(CountryShipping countryShipping)
        {
        }

        private void txtShippingPrice1_TextChanged(object sender, TextChangedEventArgs e)
        {
            var countryShipping = (sender as TextBox).Tag as CountryShipping;
            SetShippingCalcValue(countryShipping);
        }

        /// <summary>
        /// Toggles the expander glyph: "&gt;" becomes "V", and any other text becomes "&gt;".
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (tb.Text == ">")
            {
                tb.Text = "V";
            }
            else
            {
                tb.Text = ">";
            }
        }


        #region 规格模板

        private void optionNew_Executed(object sender, RoutedEventArgs e)
        {
            // Passing null opens the template editor without an existing template, whereas
            // optionUpdate_Executed passes the chosen one.
            new EditVariantTemplate(null).ShowDialog();
        }

        private void optionDel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The template comes from the command parameter. After the user confirms, deletion is
            // left to ProAttrBLL.
            WishProAttrTemplate template = e.Parameter as WishProAttrTemplate;
            if (MessageBoxHelper.ConfirmYesNo("确定删除" + template.TemplateName))
            {
                proViewModel.ProAttrBLL.DeleteTemplate(template);
            }
        }

        private void optionUpdate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new EditVariantTemplate(e.Parameter as WishProAttrTemplate).ShowDialog();
        }

        /// <summary>
        /// Replaces SelectedProduct's variants with every combination of the template's attributes.
        /// It then forces a rebind, because SelectedProduct itself has not changed and its
        /// changed-callback will not fire.
        /// </summary>
        private void UseTemplate_Click(object sender, ExecutedRoutedEventArgs e)
        {
            WishProAttrTemplate template = e.Parameter as WishProAttrTemplate;
            if (MessageBoxHelper.ConfirmYesNo("确认引用" + template.TemplateName + "模板"))
            {
                VariationsComputing(template.Attrs, this.SelectedProduct);
                RefactoringViewModel(this.SelectedProduct);
            }
        }

        /// <summary>
        /// Builds one new variant (isNew) per attribute combination and replaces all existing
        /// variants with them. An attribute named "Color" sets Color, and any other name sets Size;
        /// with two non-Color attributes, the later one wins. Example: Color {Red, Blue} × Size {S,
        /// M, L} gives 6 variants. Null attrs leaves the product unchanged.
        /// </summary>
        public static void VariationsComputing(WishVariantsAttr[] attrs, WishProduct product)
        {
            if (attrs is not null)
            {
                List<WishVariantsAttr[]> variantsAttrs = GenerateVariants(attrs);
                List<WishProductVariants> variants = new List<WishProductVariants>();
                foreach (WishVariantsAttr[] attr in variantsAttrs)
                {
                    WishProductVariants variant = new WishProductVariants(product) { isNew = true };
                    foreach (WishVariantsAttr attribute in attr)
                    {
                        if (attribute.AttrName == "Color")
                        {
                            variant.Color = attribute.AttrValues[0];
                        }
                        else
                        {
                            variant.Size = attribute.AttrValues[0];
                        }
                    }
                    variants.Add(variant);
                }
                product.Variants = variants.ToArray();
            }
        }

        /// <summary>
        /// Collects the combinations in order with the first attribute outermost. Example: [Color
        /// {Red, Blue}, Size {S, M}] gives Red/S, Red/M, Blue/S, Blue/M.
        /// </summary>
        private static List<WishVariantsAttr[]> GenerateVariants(WishVariantsAttr[] attrs)
        {
            List<WishVariantsAttr[]> variantsAttr = new List<WishVariantsAttr[]>();
            StartGenerating(new List<WishVariantsAttr>(), attrs, 0, variantsAttr);
            return variantsAttr;
        }
        /// <summary>
        /// lsAttr is the prefix chosen so far, and attrN is a snapshot of it taken before this
        /// level adds anything. Before the last attribute, each value is appended and the next
        /// level is called. At the last attribute, each value completes a combination that goes
        /// into ss. An empty attrs array, or any attribute with no values, produces no combinations
        /// from that branch.
        /// </summary>
        private static void StartGenerating(List<WishVariantsAttr> lsAttr, WishVariantsAttr[] attrs, int index, List<WishVariantsAttr[]> ss)
        {
            if (lsAttr is not null && (attrs is not null && attrs.Length > 0))
            {
                List<WishVariantsAttr> attrN = new List<WishVariantsAttr>();
                foreach (WishVariantsAttr item in lsAttr)
                {
                    attrN.Add(item);
                }

                if (index < attrs.Length - 1)
                {
                    for (int j = 0; j < attrs[index].AttrValues.Length; j++)
                    {
                        lsAttr.Add(new WishVariantsAttr { AttrName = attrs[index].AttrName, AttrValues = new string[] { attrs[index].AttrValues[j] } });
                        int c = index;
                        c++;
                        StartGenerating(lsAttr, attrs, c, ss);
                        // The deeper calls add to this same list, so it is reset to the snapshot
                        // before the next value is tried.
                        lsAttr.Clear();
                        lsAttr.AddRange(attrN);
                    }
                }
                else if (index == attrs.Length - 1)
                {
                    for (int j = 0; j < attrs[index].AttrValues.Length; j++)
                    {
                        lsAttr.Add(new WishVariantsAttr { AttrName = attrs[index].AttrName, AttrValues = new string[] { attrs[index].AttrValues[j] } });
                        // ToArray takes a copy. Without it, every stored combination would share
                        // the list that is cleared just below.
                        ss.Add(lsAttr.ToArray());
                        lsAttr.Clear();
                        lsAttr.AddRange(attrN);
                    }
                    return;
                }
            }
        }


        /// <summary>
        /// 添加报关信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddCustoms_Click(object sender, RoutedEventArgs e)
        {
            // Edits one variant's customs details in the dialog, starting from its current ones.
            // They are replaced only when the dialog returns true.
            WishProductVariants tag = (((Hyperlink)sender).Tag) as WishProductVariants;
            var logistics = new CustomsClearance(tag.LogisticsDetails, false);
            if (logistics.ShowDialog() == true)
            {
                tag.LogisticsDetails = logistics.LogisticsDetails;
            }
        }



        #endregion


        #region 转换价格

        /// <summary>
        /// Converts amounts by the dialog's rate, in a direction set by currency pair. With shop
        /// USD and product CNY, amounts are divided; example: price 70 at rate 7 becomes 10. With
        /// shop CNY and product USD, they are multiplied. Variant price and cost, the first default
        /// shipping price (only when above zero) and every shipping detail price are converted. The
        /// product's Currency value itself is not changed here.
        /// </summary>
        private void Convert_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new UpdateCurrencyUnit();
            if (dialog.ShowDialog() == true)
            {
                //转换
                if (proViewModel.Product.Shop.Currency == "USD" && proViewModel.Product.Currency == "CNY")
                {
                    if (proViewModel.Product.Variants.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in proViewModel.Product.Variants)
                        {
                            item.Price = item.Price / dialog.Rate;
                            item.Cost = item.Cost / dialog.Rate;
                        }
                    }

                    if (proViewModel.Product.DefaultShippingPrices?.FirstOrDefault()?.DefaultShippingPrice > 0)
                    {
                        proViewModel.Product.DefaultShippingPrices.FirstOrDefault().DefaultShippingPrice =
                            proViewModel.Product.DefaultShippingPrices.FirstOrDefault().DefaultShippingPrice / dialog.Rate;
                    }

                    if (proViewModel.Product.WarehouseToShippings.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in proViewModel.Product.WarehouseToShippings)
                        {
                            foreach (var jtem in item.ShippingDetails)
                            {
                                jtem.Price = jtem.Price / dialog.Rate;
                            }

                        }
                    }
                }
                else if (proViewModel.Product.Shop.Currency == "CNY" && proViewModel.Product.Currency == "USD")
                {

                    if (proViewModel.Product.Variants.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in proViewModel.Product.Variants)
                        {
                            item.Price = item.Price * dialog.Rate;
                            item.Cost = item.Cost * dialog.Rate;
                        }
                    }

                    if (proViewModel.Product.DefaultShippingPrices?.FirstOrDefault()?.DefaultShippingPrice > 0)
                    {
                        proViewModel.Product.DefaultShippingPrices.FirstOrDefault().DefaultShippingPrice =
                            proViewModel.Product.DefaultShippingPrices.FirstOrDefault().DefaultShippingPrice * dialog.Rate;
                    }

                    if (proViewModel.Product.WarehouseToShippings.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in proViewModel.Product.WarehouseToShippings)
                        {
                            foreach (var jtem in item.ShippingDetails)
                            {
                                jtem.Price = jtem.Price * dialog.Rate;
                            }

                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("刷新失败");
                }
                MessageBoxHelper.ShowMessage("刷新成功");
            }
        }


        #endregion

        #region 取消产品重置

        private void CloseProductReset_Click(object sender, RoutedEventArgs e)
        {

            // Setting IsTransition to false is all this reset-cancel button does.
            proViewModel.IsTransition = false;
        }

        #endregion

        #region 修改主图
        /// <summary>
        /// Lets the user pick one image from the product's existing pictures for the variant in the
        /// Border's Tag. The variant gets a copy of the matching model, or null when none matches.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!proViewModel.BindingPictureControl.Where(o => !string.IsNullOrWhiteSpace(o.ImageUri)).IsEmptyAndGreaterThanZero())
            {
                JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("主图和附图为空,sku图需来自主图和附图");
                return;
            }
            var imageDialog = new NewAddImages(() =>
            {
                if (proViewModel.BindingPictureControl.IsEmptyAndGreaterThanZero())
                {
                    return proViewModel.BindingPictureControl.Where(o => !string.IsNullOrWhiteSpace(o.ImageUri)).Select(o => o.ImageUri).ToArray();
                }
                return new string[] { };
            }, proViewModel.ProductBLL.CurrentShop, 1, isImmobilization: true);
            if (imageDialog.ShowDialog() == true)
            {
                (((sender as Border).Tag) as WishProductVariants).MainImage = imageFirst(proViewModel.BindingPictureControl, imageDialog.ImageUrls.FirstOrDefault())?.Copy();
            }
        }

        /// <summary>
        /// Clears the variant's image by assigning a new empty model.
        /// </summary>
        private void Delete1_Click(object sender, RoutedEventArgs e)
        {
            ((((sender as JSON.GTA.Controls.ImageButton))).Tag as WishProductVariants).MainImage = new ProductImageModel();

        }

        #endregion

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox to = sender as TextBox;
            // Whitespace-only input is replaced with null, so the bound value receives an empty
            // text rather than spaces.
            if (string.IsNullOrWhiteSpace(to.Text))
            {
                to.Text = null;
            }
        }

        /// <summary>
        /// One customs entry, started from a blank LogisticsDetails, is applied to every variant.
        /// Each variant gets its own Copy, so later edits to one variant do not affect the others.
        /// </summary>
        private void LogisticsDetails_click(object sender, RoutedEventArgs e)
        {
            CustomsClearance newClass = new CustomsClearance(new LogisticsDetails(), false);
            if (newClass.ShowDialog() == true)
            {
                foreach (WishProductVariants variants in proViewModel.Product.Variants)
                {
                    variants.LogisticsDetails = newClass.LogisticsDetails.Copy();
                }
            }
        }

        private void SelectCategory_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
