/*
 * Edits one product-detail block in a dialog: either a list of images alone, or images with a
 * title and text. The constructor copies any given detail into a DeatilForImageViewModels
 * instance, or starts an empty block that follows the saved margin setting. It also restores the
 * chosen watermark template and the image-source menu choice from settings. Images can be added
 * from products, from the SelectImage event handler or through the source menu, and can then be
 * removed, watermarked or translated; translation runs on a worker through ThreadProxy and shows
 * its dialog through the dispatcher. After OK sets DialogResult to true, callers read Images,
 * ContentTitle, Contents and IsHasMargin.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using AliEXtity = JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.BasicLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using SelectImageType = JSON.GTA.ControlLibrary.SelectImageType;

namespace JSON.GTA.Ali.Views.ProductDetailsNew
{
    /// <summary>
    /// DeatilForImage.xaml 的交互逻辑
    /// </summary>
    public partial class DeatilForImage 
    {
        /// <summary>
        /// Shop captured once at construction and used for the shop-type checks, the product and
        /// image pickers and the watermark defaults; AlitranslateImage reads AppContext.CurrentShop
        /// again instead.
        /// </summary>
        private JSON.GTA.Entity.OnlineShop _currentShop;

        /// <summary>
        /// A null detail starts a new block, where isImagesText decides whether the title and text
        /// fields stay visible; with a detail, its runtime type decides this instead.
        /// </summary>
        public DeatilForImage(AliEXtity.ProductDetailNew detail = null, Boolean isImagesText = false)
        {
            this._currentShop = AppContext.CurrentShop;
            InitializeComponent();
            this.DataContext = _viewModels = new DeatilForImageViewModels();
            if (detail != null)
            {
                //浅copy父类,直接持有引用,修改需要copy
                detail = detail.Copy();
                // Only ProductDetailNewForImge is treated as image-only; every other detail type
                // goes down the text-and-image branch.
                if (detail is AliEXtity.ProductDetailNewForImge)
                {
                    TextAttribute.Visibility = Visibility.Collapsed;
                    _viewModels.ConvertTo((detail as AliEXtity.ProductDetailNewForImge).Images);
                    _viewModels.IsHasMargin = (detail as AliEXtity.ProductDetailNewForImge).IsHasMargin;
                }
                else
                {
                    _viewModels.ConvertTo((detail as AliEXtity.ProductDetailNewFroTextImage).Images);
                    _viewModels.Content = (detail as AliEXtity.ProductDetailNewFroTextImage).Content;
                    _viewModels.ContentTitle = (detail as AliEXtity.ProductDetailNewFroTextImage).ContentTitle;
                    _viewModels.IsHasMargin = (detail as AliEXtity.ProductDetailNewFroTextImage).IsHasMargin;
                }
            }
            else
            {
                if (isImagesText == false)
                {
                    TextAttribute.Visibility = Visibility.Collapsed;
                }
                // A new block binds the margin choice to the saved setting and swaps RemoveGap for
                // RemoveGapSettings; OK_Click later checks that visibility to know it must save
                // the setting.
                _viewModels.IsHasMarginSettings = SettingBLL.CreateInstance().GetSetting(SettingKeys.ProductDetail_IsAddMarings).ToBoolean() == true;
                this.RemoveGap.Visibility = Visibility.Collapsed;
                this.RemoveGapSettings.Visibility = System.Windows.Visibility.Visible;
            }
            // The shop's default watermark template is taken only when templates exist and its id
            // is above zero.
            if (WatermarkTemplateDatasBLL.EnsureInstance().Datas.IsEmptyAndGreaterThanZero())
            {
                if (WatermarkTemplateDefaultBLL.EnsureInstance(this._currentShop).SettingDefault?.WatermarkTemplateId > 0)
                {
                    DefaultSelectWatermark = WatermarkTemplateDefaultBLL.EnsureInstance(this._currentShop).SettingDefault.WatermarkTemplateId.ToString();
                }
            }
            // A template saved from the watermark menu runs after the shop default, so it
            // overrides it.
            var menuSettingTemplate = SettingBLL.CreateInstance().GetSetting(SettingKeys.ProductDetail_WatermarkTemplate);
            if (!string.IsNullOrWhiteSpace(menuSettingTemplate))
            {
                DefaultSelectWatermark = menuSettingTemplate;
            }
            //初始化菜单
           var menuSetting= SettingBLL.CreateInstance().GetSetting(SettingKeys.ProductDetail_ImagesSelectSource);
            // With no saved image source, the menu starts on "1", the local source.
            if (!string.IsNullOrWhiteSpace(menuSetting))
            {
                setMenuCheck(menuSetting);
            }
            else
            {
                setMenuCheck("1");
            }
        }


    

        /// <summary>
        /// Adds one image entry per product picked in the product selector; CNAlibaba shops stop
        /// with a message first.
        /// </summary>
        private void AddProduct_Click(object sender, RoutedEventArgs e)
        {
            if (_currentShop.ShopType == ShopType.CNAlibaba)
            {
                MessageBoxHelper.ShowMessage("功能还在开发中，暂不支持！");
                return;
            }
            //选择导入的速卖通商品
            var win = new ControlLibrary.SelectProducts(this._currentShop);
            win.Owner = Window.GetWindow(this);
            if (win.ShowDialog() == true)
            {
                foreach (var item in win.SelectedItems)
                {
                    var newItem = new AliEXtity.MobileDetailForImageItem();

                    var _idem = item as AliProduct;
                    // Selected items that are not AliProduct are still added, as entries with no
                    // image or link.
                    if (_idem != null)
                    {
                        newItem.ImgUrl = _idem.Image;
                        // A non-null, non-zero id gets a product-page link, e.g. ProductId 123
                        // gives ".../item/anywhere/123.html".
                        if (_idem.ProductId != null && _idem.ProductId != 0)
                        {
                            newItem.TargetUrl = string.Format("http://www.aliexpress.com/item/anywhere/{0}.html", _idem.ProductId);
                        }
                    }
                    _viewModels.Images.Add(newItem);
                }
            }
        }


        private void AddLocal_Click(object sender, RoutedEventArgs e)
        {
            AddImages(SelectImageType.Local);
        }
        private void AddOnline_Click(object sender, RoutedEventArgs e)
        {
            AddImages(SelectImageType.Online);
        }

        private void AddOnlineBank_Click(object sender, RoutedEventArgs e)
        {
            AddImages(SelectImageType.OnlineBank);
        }

        /// <summary>
        /// Raises SelectImage so the subscriber fills e.Images or sets Cancel, then adds one entry
        /// per returned URI.
        /// </summary>
        private void AddImages(SelectImageType type)
        {
            SelectImageUriEventArgs e = new SelectImageUriEventArgs(_currentShop, type);
            this.OnSelectImage(e);
            if (!e.Cancel)
            {
                foreach (var uri in e.Images)
                {
                    try
                    {
                        var newItem = new AliEXtity.MobileDetailForImageItem();
                        // Local picks store the file-system path, while online and image-bank
                        // picks store the full absolute URI.
                        if (type == SelectImageType.Local)
                        {
                            newItem.ImgUrl = uri.LocalPath;
                        }
                        else
                        {
                            newItem.ImgUrl = uri.AbsoluteUri;
                        }
                        _viewModels.Images.Add(newItem);
                        // Each new entry is also selected in imgList, so an immediate watermark or
                        // translate acts on the images just added.
                        imgList.SelectedItems.Add(newItem);
                    }
                    catch
                    {
                        // A failing URI only shows a message; the loop goes on with the remaining
                        // URIs.
                        MessageBoxHelper.ShowMessage(string.Format("添加图片失败:{0}", uri));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the images selected in imgList through the view model; nothing happens when none
        /// are selected.
        /// </summary>
        private void RemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            if (imgList.CheckIsSelected())
            {
                _viewModels.RemoveImages(imgList.GetSelectedItems<AliEXtity.MobileDetailForImageItem>());
            }
        }
        /// <summary>
        /// Validates the block, stores the margin choice when this is a new block, and closes the
        /// dialog with a true result.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Image-only mode needs at least one image; text mode only refuses when content, title
            // and images are all empty.
            if(TextAttribute.Visibility==Visibility.Collapsed)
            {
                //图片详明不能为空
                if (!_viewModels.Images.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowDialogMessage("图片不能为空");
                    return;
                }
            }
            else
            {
                //图片详情标题和图片不能同时为空
                if (this.TextAttribute.Visibility == Visibility.Visible
                    && string.IsNullOrEmpty(_viewModels.Content)
                    && string.IsNullOrWhiteSpace(_viewModels.ContentTitle)
                    && !_viewModels.Images.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowDialogMessage("图片,标题和内容不能同时为空");
                    return;
                }
            }
            if (this.RemoveGapSettings.Visibility == Visibility.Visible )
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.ProductDetail_IsAddMarings,_viewModels.IsHasMarginSettings.ToString());
                _viewModels.IsHasMargin = _viewModels.IsHasMarginSettings;
            }
            
            // Runs after IsHasMargin is settled, so the new-block setting copied above is the
            // value applied here.
            _viewModels.ImagesIsHasMargin();
            DialogResult = true;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OpenUri_Click(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter carries the URL string to open.
            WebUtility.OpenUrl((sender as Button).CommandParameter as string);
        }

        /// <summary>
        /// Created in the constructor and set as DataContext; every public property below reads
        /// through it.
        /// </summary>
        private DeatilForImageViewModels _viewModels;
        /// <summary>
        /// Holds the chosen template id as a string, compared against item.Id.ToString() when the
        /// watermark menu is built and used.
        /// </summary>
        private string DefaultSelectWatermark;
        #region Method
        /// <summary>
        /// With no subscriber the request is marked cancelled, so AddImages adds nothing.
        /// </summary>
        protected void OnSelectImage(SelectImageUriEventArgs e)
        {
            if (_selectImage != null)
            {
                _selectImage(this, e);
            }
            else
            {
                e.Cancel = true;
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Backing delegate for SelectImage; OnSelectImage checks it for null before raising.
        /// </summary>
        private EventHandler<JSON.GTA.ControlLibrary.SelectImageUriEventArgs> _selectImage;
        public event EventHandler<JSON.GTA.ControlLibrary.SelectImageUriEventArgs> SelectImage
        {
            add
            {
                _selectImage += value;
            }
            remove
            {
                _selectImage -= value;
            }
        }
        #endregion

        /// <summary>
        /// Returns the view model's live collection, so callers see the edits made in the dialog.
        /// </summary>
        public ObservableCollection<MobileDetailForImageItem> Images { get { return _viewModels.Images; } }

        public String ContentTitle { get { return _viewModels.ContentTitle; } }

        public String Contents { get { return _viewModels.Content; } }

        public Boolean IsHasMargin { get { return _viewModels.IsHasMargin; } }

        /// <summary>
        /// Runs on a ThreadProxy worker: it uploads the image to a temporary URL, then shows the
        /// translate window on the UI thread through Dispatcher.Invoke, which blocks the worker
        /// until the window closes.
        /// </summary>
        public void AlitranslateImage(MobileDetailForImageItem url, ObservableCollection<MobileDetailForImageItem> Images)
        {
            if (url != null && string.IsNullOrWhiteSpace(url.ImgUrl) == false)
            {
                var imageUrl = new ViewModels.ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(url.ImgUrl);
                var keyValuePairs = new Dictionary<LanguagesEnum, string[]>();
                keyValuePairs.Add(LanguagesEnum.Chinese, new string[] { imageUrl });
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    JSON.GTA.ControlLibrary.MelroDex.Images win = new JSON.GTA.ControlLibrary.MelroDex.Images(keyValuePairs, ShopType.TaoBao);
                    if (win.ShowDialog() == true)
                    {
                        // Only the first data set's first checked entry of type Translate is used;
                        // an empty translated URL leaves the image unchanged.
                        var image = win.datas?.FirstOrDefault()?.SelectChecked?.FirstOrDefault(o => o.Type == JSON.GTA.ControlLibrary.MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl;
                        if (!String.IsNullOrWhiteSpace(image))
                        {
                            // The entry is found in Images by reference, so the same object the
                            // list shows gets the new URL.
                            Images.FirstOrDefault(o => o == url).ImgUrl = win.datas.FirstOrDefault().SelectChecked.FirstOrDefault(o => o.Type == JSON.GTA.ControlLibrary.MelroDex.ImagesDataType.Translate).TranslatedImagesUrl;
                        }
                    }
                }));
            }
            else
            {
                MessageBoxHelper.ShowMessage("所选的图片为空");
            }
        }

        /// <summary>
        /// Completion callback for both translate paths: it clears the progress state and shows any
        /// error the worker raised.
        /// </summary>
        private void CallbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            this.ProgressMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }
        /// <summary>
        /// The hyperlink's Tag carries the list item whose image should be translated.
        /// </summary>
        private void MultiFonctionListBoxItem_HyperlinkClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Hyperlink)
            {
                JSON.GTA.Ali.Entity.MobileDetailForImageItem url = (JSON.GTA.Ali.Entity.MobileDetailForImageItem)(e.OriginalSource as Hyperlink).Tag;
                this.IsShowProgressBar = true;
                this.ProgressMessage = "正在翻译";
                ThreadProxy.Execute<JSON.GTA.Ali.Entity.MobileDetailForImageItem, ObservableCollection<MobileDetailForImageItem>>(AlitranslateImage, url, Images, CallbackMethod);
            }
        }
        /// <summary>
        /// Batch version for the selected items. A first pass replaces each item's ImgUrl with its
        /// uploaded temporary URL, so items keep that URL even when no translation is picked later.
        /// </summary>
        public void AlitranslateImages(MobileDetailForImageItem[] mobileDetailForImageItems, ObservableCollection<MobileDetailForImageItem> Images)
        {
            List<string> urls = new List<string>();

            Dictionary<LanguagesEnum, string[]> Dictionaryimages = new Dictionary<LanguagesEnum, string[]>();
            for (int i = 0; i < mobileDetailForImageItems.Count(); i++)
            {
                if (mobileDetailForImageItems[i] != null && string.IsNullOrWhiteSpace(mobileDetailForImageItems[i].ImgUrl) == false)
                {
                    mobileDetailForImageItems.FirstOrDefault(o => o == mobileDetailForImageItems[i]).ImgUrl = new ViewModels.ALiImages(_currentShop).AliimageUploadTempImage(mobileDetailForImageItems[i].ImgUrl);
                    // Collects distinct URLs only, e.g. two items uploaded to the same URL add one
                    // entry.
                    if (urls.FirstOrDefault(o => o == mobileDetailForImageItems[i].ImgUrl) == null)
                    {
                        urls.Add(mobileDetailForImageItems[i].ImgUrl);
                    }
                }
            }

            // With no usable URL the dialog is skipped and only a message is shown.
            if (urls.IsEmptyAndGreaterThanZero())
            {
                Dictionaryimages.Add(LanguagesEnum.Chinese, urls.ToArray());
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    JSON.GTA.ControlLibrary.MelroDex.SelectTranslateImages win = new JSON.GTA.ControlLibrary.MelroDex.SelectTranslateImages(Dictionaryimages, ShopType.TaoBao);
                    if (win.ShowDialog() == true)
                    {
                        for (var i = 0; i < mobileDetailForImageItems.Count(); i++)
                        {
                            if (mobileDetailForImageItems[i] != null && string.IsNullOrWhiteSpace(mobileDetailForImageItems[i].ImgUrl) == false)
                            {
                                // Matches each item's current, uploaded URL against
                                // InitialImagesUrl among the checked Translate entries for
                                // Chinese, and replaces it only when a translated URL exists.
                                if (!string.IsNullOrWhiteSpace(win.datas.FirstOrDefault(o => o.TargetLang == LanguagesEnum.Chinese).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == mobileDetailForImageItems[i].ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                {
                                    mobileDetailForImageItems[i].ImgUrl = win.datas.FirstOrDefault(o => o.TargetLang == LanguagesEnum.Chinese).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == mobileDetailForImageItems[i].ImgUrl && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                }
                            }
                        }
                    }
                }));
            }
            else
            {
                MessageBoxHelper.ShowMessage("所选的图片链接为空");
            }
        }
        /// <summary>
        /// Starts a batch translate of the selected images on a worker, showing progress until
        /// CallbackMethod runs.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            MobileDetailForImageItem[] selectData = imgList.GetSelectedItems<MobileDetailForImageItem>();
            if (selectData.IsEmptyAndGreaterThanZero())
            {
                this.IsShowProgressBar = true;
                this.ProgressMessage = "正在翻译";
                ThreadProxy.Execute<MobileDetailForImageItem[], ObservableCollection<MobileDetailForImageItem>>(AlitranslateImages, selectData, Images, CallbackMethod);
            }
            else
            {
                MessageBoxHelper.ShowMessage("所选图片为空");
            }
        }
        /// <summary>
        /// Menu Tag "1", "2" or "3" picks the local, online or image-bank source; the choice is
        /// checked, saved, and used at once to add images.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            string TagSelectMeun= (sender as MenuItem).Tag as string;
            setMenuCheck(TagSelectMeun);
            // The tag is saved before the empty-to-"1" fallback, so an empty tag is stored as it
            // is.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.ProductDetail_ImagesSelectSource, TagSelectMeun);
            if (string.IsNullOrWhiteSpace(TagSelectMeun))
            {
                TagSelectMeun = "1";
            }
            if (TagSelectMeun == "1")
            {
                AddImages(SelectImageType.Local);
            }
            if (TagSelectMeun == "2")
            {
                AddImages(SelectImageType.Online);
            }
            if (TagSelectMeun == "3")
            {
                AddImages(SelectImageType.OnlineBank);
            }
        }

        /// <summary>
        /// Checks exactly one source item for tags "1" to "3"; any other tag leaves the checks as
        /// they are.
        /// </summary>
        private void setMenuCheck(string tag)
        {
            if (tag == "1")
            {
                this.menuItem1.IsChecked = true;
                this.menuItem2.IsChecked = false;
                this.menuItem3.IsChecked = false;
            }
            else if (tag == "2")
            {
                this.menuItem1.IsChecked = false;
                this.menuItem2.IsChecked = true;
                this.menuItem3.IsChecked = false;
            }
            else if (tag == "3")
            {
                this.menuItem1.IsChecked = false;
                this.menuItem2.IsChecked = false;
                this.menuItem3.IsChecked = true;
            }
            // Non-TaoBao shops hide the image-bank item and fall back to local if it was checked,
            // e.g. saved "3" ends up with menuItem1 checked; the recursive call stops because "1"
            // unchecks menuItem3.
            if (this._currentShop.ShopType != ShopType.TaoBao)
            {
                this.menuItem3.Visibility = Visibility.Collapsed;
                if (menuItem3.IsChecked)
                {
                    this.setMenuCheck("1");
                }
            }
        }

        /// <summary>
        /// Uses the saved source setting rather than the menu's check state, with "1" when nothing
        /// is saved.
        /// </summary>
        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            var menuSetting = SettingBLL.CreateInstance().GetSetting(SettingKeys.ProductDetail_ImagesSelectSource);
            if (string.IsNullOrWhiteSpace(menuSetting))
            {
                menuSetting = "1";
            }
            if (menuSetting == "1")
            {
                AddImages(SelectImageType.Local);
            }
            if (menuSetting == "2")
            {
                AddImages(SelectImageType.Online);
            }
            if (menuSetting == "3")
            {
                AddImages(SelectImageType.OnlineBank);
            }

        }


        /// <summary>
        /// Opens the image-source menu.
        /// </summary>
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            this.menu.IsOpen = true;
        }

        /// <summary>
        /// Opens the watermark template menu when templates exist, otherwise asks the user to
        /// create one in AddWatermark.
        /// </summary>
        private void Setting1_Click(object sender, RoutedEventArgs e)
        {
            //还木有添加模板
            if (WatermarkTemplateDatasBLL.EnsureInstance().Datas.Count() > 0)
            {
                this.menu1.IsOpen = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("水印为空,请添加水印.");
                ControlLibrary.Watermark.AddWatermark add = new ControlLibrary.Watermark.AddWatermark(this._currentShop);
                add.ShowDialog();
            }
        }





        /// <summary>
        /// Watermarks the selected images with the chosen template after confirmation; with no
        /// selection or a declined confirmation it returns silently.
        /// </summary>
        private void AddWatermark_Click(object sender, RoutedEventArgs e)
        {
            //mobile设置水印列表没得符合条件的话，就提示需要去设置
            if (WatermarkTemplateDatasBLL.EnsureInstance().Datas.IsEmptyAndGreaterThanZero())
            {
                if (!string.IsNullOrWhiteSpace(DefaultSelectWatermark))
                {
                    ImageWaterMark.EnsureInstance(this._currentShop);

                    var dir = Path.Combine(AppUtility.ExecPath, "_cache", "EditImage");
                    if (imgList.CheckIsSelected() && MessageBoxHelper.Confirm("确定为选择的图片添加水印？"))
                    {
                        var selectData = imgList.GetSelectedItems<MobileDetailForImageItem>();
                        // The template must match both the stored id and the CaiNiao watermark
                        // type.
                        var selectWaterK = WatermarkTemplateDatasBLL.EnsureInstance().WatermarlTemplatDatas.FirstOrDefault(o => o.Id.ToString() == DefaultSelectWatermark && o.WatermarkType == JSON.GTA.WatermarkTemplate.WatermarkType.CaiNiao);

                        // The file-name counter only advances for non-empty URLs, so selected
                        // images A, blank, B are saved with prefixes PImg1_ and PImg2_.
                        int i = 0;
                        foreach (var item in selectData)
                        {
                            if (!string.IsNullOrWhiteSpace(item.ImgUrl))
                            {
                                // Writes the result under _cache/EditImage next to the executable
                                // and points the item at the new file.
                                item.ImgUrl = ImageWaterMark.SaveImage(item.ImgUrl, selectWaterK, dir, string.Format("PImg{0}_", i + 1), 0);
                                i++;
                            }
                        }
                        MessageBoxHelper.ShowMessage("添加水印成功");
                        return;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择需要添加的水印");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("水印为空,请添加水印.");
                ControlLibrary.Watermark.AddWatermark add = new ControlLibrary.Watermark.AddWatermark(this._currentShop);
                add.ShowDialog();
            }
        }

        /// <summary>
        /// Rebuilds the template menu on every opening from the current template list, checking the
        /// stored default and tagging each item with its template id.
        /// </summary>
        private void menu1_ContextMenuOpening(object sender, RoutedEventArgs e)
        {
            var win = sender as ContextMenu;

            win.Items.Clear();
            var datasbll = WatermarkTemplateDatasBLL.EnsureInstance();
            //先添加菜单
            if (datasbll.Datas.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in datasbll.Datas)
                {
                    MenuItem newItem = new MenuItem();
                    newItem.Header = item.TemplateName;
                    newItem.Tag = item.Id;
                    if (item.Id.ToString() == DefaultSelectWatermark)
                    {
                        newItem.IsChecked = true;
                    }
                    newItem.Click += MenuItemClick;
                    win.Items.Add(newItem);
                }
            }


        }
        /// <summary>
        /// Makes the clicked template the only checked one, saves its id as the setting and
        /// default, then applies it to the selected images straight away.
        /// </summary>
        private void MenuItemClick(object sender, RoutedEventArgs e)
        {

            MenuItem win = (MenuItem)sender;
            var tag = win.Tag.ToString();
            foreach (MenuItem item in this.menu1.Items)
            {
                item.IsChecked = false;
            }
            win.IsChecked = true;
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.ProductDetail_WatermarkTemplate,tag);
            DefaultSelectWatermark = tag;
            AddWatermark_Click(sender, e);
        }
    }
}
