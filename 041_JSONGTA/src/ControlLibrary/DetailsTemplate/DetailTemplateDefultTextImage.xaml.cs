/*
 * A WPF dialog for editing one detail-template block, either images only or images plus a title
 * and text content. The constructor fills a private ViewModel, which is also the DataContext, from
 * an existing Template, or sets up an empty block using saved settings. The toolbar handlers add,
 * remove, watermark and translate images in ViewModel.Images. OK_Click checks the input and sets
 * DialogResult, and the caller then reads the result through the read-only Images, ContentTitle,
 * Contents and IsHasMargin properties. The chosen add-image mode, watermark id and margin default
 * are kept through SettingBLL, so they carry over to the next time the dialog opens.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.WatermarkTemplate;
using JSON.GTA.Utilities;
using JSON.GTA.DetailsTemplate;
using JSON.GTA.ControlLibrary.Watermark;
using WatermarkType = JSON.GTA.WatermarkTemplate.WatermarkType;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections;

namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    /// <summary>
    /// DetailTemplateDefultTextImage.xaml 的交互逻辑
    /// </summary>
    public partial class DetailTemplateDefultTextImage : BaseWindow
    {
        /// <summary>
        /// Bindable state for the dialog. Every setter raises PropertyChanged only when the value
        /// really changes, so setting the same value again does nothing.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Margin flag for the block being edited. It is shown through the RemoveGap control
            /// when an existing template is edited.
            /// </summary>
            private bool _isHasMargin = false;
            /// <summary>
            /// Margin default used when a new block is created. It is saved to the
            /// TemplateIsHasMargin setting on OK.
            /// </summary>
            private bool _isHasMarginSettings = true;
            private TemplateImageItem _selectedItem = null;
            private ObservableCollection<TemplateImageItem> _images = null;

            private string _contentTitle = null;
            private string _content = null;

            public ViewModel()
            {
                this.Images = new ObservableCollection<TemplateImageItem>();
            }

            /// <summary>
            /// Appends copies of the given items to Images without clearing it first. Only Height,
            /// Width, ImgUrl, TargetUrl and IsHasMargin are copied, so edits in the dialog do not
            /// change the source template's items. A null or empty array adds nothing.
            /// </summary>
            public void ConvertTo(TemplateImageItem[] imageItems)
            {
                if (imageItems != null && imageItems.Count() > 0)
                {
                    foreach (TemplateImageItem item in imageItems)
                    {
                        this.Images.Add(new TemplateImageItem
                        {
                            Height = item.Height,
                            Width = item.Width,
                            ImgUrl = item.ImgUrl,
                            TargetUrl = item.TargetUrl,
                            IsHasMargin = item.IsHasMargin
                        });
                    }
                }
            }

            /// <summary>
            /// Removes each given item from Images. The array must not be null, because foreach
            /// would throw on it. The caller only calls this after imgList reports a selection.
            /// </summary>
            public void RemoveImages(TemplateImageItem[] images)
            {
                foreach (TemplateImageItem item in images)
                {
                    this.Images.Remove(item);
                }
            }

            /// <summary>
            /// A change is pushed to every current image through ImagesIsHasMargin. Images added
            /// later keep their own flag until ImagesIsHasMargin runs again, which OK_Click does.
            /// </summary>
            public bool IsHasMargin
            {
                get
                {
                    return this._isHasMargin;
                }
                set
                {
                    if (this._isHasMargin != value)
                    {
                        _isHasMargin = value;
                        this.OnPropertyChanged("IsHasMargin");

                        ImagesIsHasMargin();
                    }
                }
            }

            public bool IsHasMarginSettings
            {
                get
                {
                    return this._isHasMarginSettings;
                }
                set
                {
                    if (this._isHasMarginSettings != value)
                    {
                        _isHasMarginSettings = value;
                        this.OnPropertyChanged("IsHasMarginSettings");
                    }
                }
            }

            /// <summary>
            /// Copies the block-level IsHasMargin onto each image in Images.
            /// </summary>
            public void ImagesIsHasMargin()
            {
                foreach (TemplateImageItem item in Images)
                {
                    item.IsHasMargin = IsHasMargin;
                }
            }

            public TemplateImageItem SelectedItem
            {
                get
                {
                    return this._selectedItem;
                }
                set
                {
                    if (this._selectedItem != value)
                    {
                        this._selectedItem = value;
                        this.OnPropertyChanged("SelectedItem");
                    }
                }
            }

            public ObservableCollection<TemplateImageItem> Images
            {
                get
                {
                    return this._images;
                }
                set
                {
                    if (this._images != value)
                    {
                        this._images = value;
                        this.OnPropertyChanged("Images");
                    }
                }
            }

            public string ContentTitle
            {
                get
                {
                    return this._contentTitle;
                }
                set
                {
                    if (this._contentTitle != value)
                    {
                        this._contentTitle = value;
                        this.OnPropertyChanged("ContentTitle");
                    }
                }
            }

            public string Content
            {
                get
                {
                    return this._content;
                }
                set
                {
                    if (this._content != value)
                    {
                        this._content = value;
                        this.OnPropertyChanged("Content");
                    }
                }
            }

            #region 属性更改事件

            /// <summary>
            /// The handler delegate is kept in a field with custom add and remove accessors. The
            /// NonSerialized attribute applies to that backing field.
            /// </summary>
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 属性更改时触发
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            /// <summary>
            /// 属性更改时能够触发
            /// </summary>
            /// <param name="propertyName">属性名称</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }

        /// <summary>
        /// The shop taken from AppContext when the dialog is built. It is used for image selection,
        /// watermark defaults and the AddWatermark dialog.
        /// </summary>
        private OnlineShop _currentShop;
        private ViewModel _viewModels;
        /// <summary>
        /// Id of the watermark template to apply, kept as a string. It is compared against
        /// watermark Id.ToString() values.
        /// </summary>
        private String DefaultSelectWatermark;
        /// <summary>
        /// Uploads a loopback (local) image through OfflineApiHelper.UploadImageByOss and returns
        /// the new URL. Any other URI is returned unchanged. Input that new Uri rejects, such as
        /// null or a relative path, throws, the exception is caught, and the input string is
        /// returned as given.
        /// </summary>
        public String ImagUploading(String image)
        {
            try
            {
                var uri = new Uri(image);
                if (!String.IsNullOrWhiteSpace(image) && uri.IsLoopback)
                {
                    return OfflineApiHelper.UploadImageByOss(image, OssBucketName.public_image); 
                }
            }
            catch (Exception) { }
            return image;
        }
        /// <summary>
        /// With a detail, the dialog loads that template. With no detail, it builds a new block,
        /// and isImagesText decides whether the text fields are shown.
        /// </summary>
        public DetailTemplateDefultTextImage(Template detail = null, Boolean isImagesText = false)
        {
            this._currentShop = AppContext.CurrentShop;
            InitializeComponent();
            this.DataContext = this._viewModels = new ViewModel();
            if (detail != null)
            {
                // Image templates hide the text section. Collapsing TextAttribute also changes how
                // OK_Click checks the input.
                if (detail.Type == JSON.GTA.DetailsTemplate.TemplateType.Image)
                {
                    this.TextAttribute.Visibility = Visibility.Collapsed;
                    this._viewModels.ConvertTo((detail as TemplateImage).ImageUrls);
                    // IsHasMargin is set after ConvertTo so that a changed value is copied onto
                    // the loaded images. If the template's value is false (the field default), the
                    // setter does not fire and each image keeps its own copied flag.
                    this._viewModels.IsHasMargin = (detail as TemplateImage).IsHasMargin;
                }
                else
                {
                    this._viewModels.ConvertTo((detail as TemplateTextImage).ImageUrls);
                    this._viewModels.Content = (detail as TemplateTextImage).Content;
                    this._viewModels.ContentTitle = (detail as TemplateTextImage).ContentTitle;
                    this._viewModels.IsHasMargin = (detail as TemplateTextImage).IsHasMargin;
                }
            }
            else 
            {
                if (!isImagesText)
                {
                    this.TextAttribute.Visibility = Visibility.Collapsed;
                }
                // In new-block mode, the per-block margin switch is hidden and the saved default
                // is shown and edited instead. OK_Click tests RemoveGapSettings.Visibility to tell
                // which mode it is in.
                this._viewModels.IsHasMarginSettings = SettingBLL.CreateInstance().GetSetting(SettingKeys.TemplateIsHasMargin).ToBoolean(false);
                this.RemoveGap.Visibility = Visibility.Collapsed;
                this.RemoveGapSettings.Visibility = Visibility.Visible;
            }
            // The default watermark template id for the shop is used first, and only when
            // watermark data exists and the id is positive.
            if ( WatermarkTemplateDatasBLL.EnsureInstance().Datas.IsEmptyAndGreaterThanZero() )
            {
                var query = WatermarkTemplateDefaultBLL.EnsureInstance(_currentShop).SettingDefault;
                if (query?.WatermarkTemplateId > 0)
                {
                    DefaultSelectWatermark = WatermarkTemplateDefaultBLL.EnsureInstance(_currentShop).SettingDefault.WatermarkTemplateId.ToString();
                }
            }
            // A watermark saved by MenuItemClick under XY_DetailsWatermark takes priority over the
            // shop default.
            string WatermarkName = SettingBLL.CreateInstance().GetSetting(SettingKeys.XY_DetailsWatermark);
            if (!String.IsNullOrWhiteSpace(WatermarkName))
            {
                DefaultSelectWatermark = WatermarkName;
            }

            // Restores the last add-image mode's check mark. If nothing is saved, it falls back to
            // "1", which is local files.
            string menuTag = SettingBLL.CreateInstance().GetSetting(SettingKeys.XY_DetailsMenuTag);
            if (!String.IsNullOrWhiteSpace(menuTag))
            {
                setMenuCheck(menuTag);
            } else { setMenuCheck("1"); }

        }



        #region 事件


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
        /// Only Local and Online open a picker here. Local images are stored by file path
        /// (uri.LocalPath), and others by absolute URI. Each new item is also added to
        /// imgList.SelectedItems, so freshly added images start out selected for watermarking or
        /// translation.
        /// </summary>
        private void AddImages(SelectImageType type)
        {
            SelectImageUriEventArgs eventArgs = new SelectImageUriEventArgs(_currentShop, type);
            IEnumerable<Uri> local = null;
            if (type == SelectImageType.Local)
            {
                eventArgs.Cancel = !SelectImageHelper.SelectLocalImages(out local, true, true, true);
            }
            else if (type == SelectImageType.Online)
            {
                eventArgs.Cancel = !SelectImageHelper.SelectOnlineImages(out local, true);
            }
            if (!eventArgs.Cancel)
            {
                foreach (Uri uri in local)
                {
                    try
                    {
                        TemplateImageItem tii = new TemplateImageItem();
                        if (type != SelectImageType.Local) { tii.ImgUrl = uri.AbsoluteUri; }
                        else { tii.ImgUrl = uri.LocalPath; }
                        this._viewModels.Images.Add(tii);
                        this.imgList.SelectedItems.Add(tii);
                    }
                    catch
                    {
                        // A failure on one URI shows a message naming it, and the loop goes on
                        // with the remaining URIs.
                        MessageBoxHelper.ShowMessage(String.Format("添加图片失败:{0}", uri));
                    }
                }
            }
        }

        private void RemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            if (this.imgList.CheckIsSelected())
            {
                this._viewModels.RemoveImages(this.imgList.GetSelectedItems<TemplateImageItem>());//处理列表
            }
        }

        /// <summary>
        /// Image-only blocks (text hidden) need images to pass the IsEmptyAndGreaterThanZero check.
        /// Text blocks fail only when Content is null or empty, ContentTitle is blank, and that
        /// image check also fails. Content uses IsNullOrEmpty, so whitespace-only content passes.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (this.TextAttribute.Visibility == Visibility.Collapsed && !this._viewModels.Images.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowDialogMessage("图片不能为空");
                return;
            }
            if (this.TextAttribute.Visibility == Visibility.Visible && string.IsNullOrEmpty(this._viewModels.Content) && string.IsNullOrWhiteSpace(this._viewModels.ContentTitle) && !this._viewModels.Images.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowDialogMessage("图片,标题和内容不能同时为空");
                return;
            }
            // Only in new-block mode: the margin default is saved and becomes the block's flag.
            if(this.RemoveGapSettings.Visibility == Visibility.Visible)
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.TemplateIsHasMargin, this._viewModels.IsHasMarginSettings.ToString());
                this._viewModels.IsHasMargin = this._viewModels.IsHasMarginSettings;
            }
            // Runs even when IsHasMargin did not change, so images added after the last change
            // also get the block's flag.
            this._viewModels.ImagesIsHasMargin();
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// The button's CommandParameter is expected to hold the URL string to open.
        /// </summary>
        private void OpenUri_Click(object sender, RoutedEventArgs e)
        {
            //用浏览器打开 Uri
            WebUtility.OpenUrl((sender as Button).CommandParameter as String);
        }

        #endregion

        #region 选择图片url事件

        private EventHandler<SelectImageUriEventArgs> _selectImage;

        /// <summary>
        /// 在选择图片时触发事件
        /// </summary>
        public event EventHandler<SelectImageUriEventArgs> SelectImage
        {
            add
            {
                this._selectImage += value;
            }
            remove
            {
                this._selectImage -= value;
            }
        }

        /// <summary>
        /// With no subscriber, the request is marked as cancelled.
        /// </summary>
        protected void OnSelectImage(SelectImageUriEventArgs e)
        {
            if (this._selectImage != null)
            {
                this._selectImage(this, e);
            }
            else
            {
                e.Cancel = true;
            }
        }

        #endregion

        /// <summary>
        /// Read-only views of the ViewModel for the caller to read after DialogResult is true.
        /// </summary>
        public ObservableCollection<TemplateImageItem> Images
        {
            get
            {
                return this._viewModels.Images;
            }
        }
        public String ContentTitle
        {
            get
            {
                return this._viewModels.ContentTitle;
            }
        }
        public String Contents
        {
            get
            {
                return this._viewModels.Content;
            }
        }

        public bool IsHasMargin
        {
            get
            {
                return this._viewModels.IsHasMargin;
            }
        }

        /// <summary>
        /// Uploads the image first if it is local, then shows the translation dialog for that
        /// single URL under LanguagesEnum.Chinese. Dispatcher.Invoke runs the dialog on the
        /// application's UI thread, which WPF windows need when this method is called through
        /// ThreadProxy. On a confirmed result, the first checked Translate entry's
        /// TranslatedImagesUrl replaces the ImgUrl of the item equal to url in Images.
        /// </summary>
        public void AlitranslateImage(TemplateImageItem url, ObservableCollection<TemplateImageItem> Images)
        {
            if (url != null && !String.IsNullOrWhiteSpace(url.ImgUrl))
            {
                // The uploaded URL is only sent to the dialog. The item itself keeps its original
                // ImgUrl unless a translated URL comes back.
                var Singleimage = ImagUploading(url.ImgUrl);
                Dictionary<LanguagesEnum, String[]> keyValuePairs = new Dictionary<LanguagesEnum, String[]>();
                keyValuePairs.Add(LanguagesEnum.Chinese, new String[] { Singleimage });
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MelroDex.Images images = new MelroDex.Images(keyValuePairs, ShopType.XY);
                    var result = images.ShowDialog();
                    if (result == true)
                    {
                        var TranslatedImag = images.datas?.FirstOrDefault()?.SelectChecked?.FirstOrDefault(o => o.Type == MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl;
                        if (!String.IsNullOrWhiteSpace(TranslatedImag))
                        {
                            Images.FirstOrDefault(o => o == url).ImgUrl = images.datas.FirstOrDefault().SelectChecked.FirstOrDefault(o => o.Type == MelroDex.ImagesDataType.Translate).TranslatedImagesUrl;
                        }
                    }
                });
            }
            else {
                MessageBoxHelper.ShowMessage("所选的图片为空");
            }

        }

        /// <summary>
        /// Completion callback for both translate paths. It always hides the progress bar, and it
        /// shows the error message if the background work failed.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            this.ProgressMessage = "";
            if (obj.HasError) //报错在回调中处理
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        /// <summary>
        /// The Hyperlink's Tag carries the TemplateImageItem for that list entry. The progress bar
        /// stays on until CallbackMethod runs.
        /// </summary>
        private void MultiFonctionListBoxItem_HyperlinkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Hyperlink hyperlink = (e.OriginalSource as Hyperlink);
            if (hyperlink != null)
            {
                var url = (TemplateImageItem)(hyperlink.Tag);
                this.IsShowProgressBar = true;
                this.ProgressMessage = "正在翻译";
                ThreadProxy.Execute(AlitranslateImage, url, this.Images, CallbackMethod);
            }
        }

        /// <summary>
        /// First pass: each non-blank item's ImgUrl is replaced by its uploaded URL, and distinct
        /// URLs are collected. For example, the non-loopback URLs a, a, b are left unchanged and
        /// give the list [a, b]. Second pass, after the dialog is confirmed: each item whose
        /// current ImgUrl matches a checked Translate entry's InitialImagesUrl takes that entry's
        /// TranslatedImagesUrl.
        /// </summary>
        public void AlitranslateImages(TemplateImageItem[] mobileDetailForImageItems, ObservableCollection<TemplateImageItem> Images)
        {
            List<string> images = new List<string>();
            Dictionary<LanguagesEnum, String[]> Dictionaryimages = new Dictionary<LanguagesEnum, String[]>();
            for (int i = 0; i < mobileDetailForImageItems.Count(); i++)
            {
                if (mobileDetailForImageItems[i] != null && !String.IsNullOrWhiteSpace(mobileDetailForImageItems[i].ImgUrl))
                {
                    // The item is changed in place, so a local path becomes the uploaded URL even
                    // if the translation dialog is later cancelled.
                    mobileDetailForImageItems.FirstOrDefault(o => o == mobileDetailForImageItems[i]).ImgUrl = ImagUploading(mobileDetailForImageItems[i].ImgUrl);
                    // Exact string comparison, so duplicate URLs are sent to the dialog once. All
                    // items that share a URL still get the same translated result in the second
                    // pass.
                    if (images.FirstOrDefault(o => o == mobileDetailForImageItems[i].ImgUrl) == null)
                    {
                        images.Add(mobileDetailForImageItems[i].ImgUrl);
                    }
                }

            }
            if (images.IsEmptyAndGreaterThanZero())
            {
                Dictionaryimages.Add(LanguagesEnum.Chinese, images.ToArray());
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MelroDex.SelectTranslateImages selectWindow = new MelroDex.SelectTranslateImages(Dictionaryimages, ShopType.XY);
                    var result = selectWindow.ShowDialog();
                    if (result == true)
                    {
                        for (int i = 0; i < mobileDetailForImageItems.Count(); i++)
                        {
                            if (mobileDetailForImageItems[i] != null && !String.IsNullOrWhiteSpace(mobileDetailForImageItems[i].ImgUrl))
                            {
                                // The match uses the ImgUrl written in the first pass, which is
                                // the same string the dialog received as InitialImagesUrl.
                                if (!string.IsNullOrWhiteSpace(selectWindow.datas.FirstOrDefault(o => o.TargetLang == LanguagesEnum.Chinese)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == mobileDetailForImageItems[i].ImgUrl && o.Type == MelroDex.ImagesDataType.Translate)?.TranslatedImagesUrl))
                                {
                                    mobileDetailForImageItems[i].ImgUrl = selectWindow.datas.FirstOrDefault(o => o.TargetLang == LanguagesEnum.Chinese).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == mobileDetailForImageItems[i].ImgUrl && o.Type == MelroDex.ImagesDataType.Translate).TranslatedImagesUrl;

                                }
                            }

                        }

                    }
                });

            }
            else
            {
                MessageBoxHelper.ShowMessage("所选的图片链接为空");
            }
        }
        /// <summary>
        /// Translates every selected image in the background through ThreadProxy, with the progress
        /// bar on until CallbackMethod runs.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var mobileDetailForImageItems = this.imgList.GetSelectedItems<TemplateImageItem>();
            if (mobileDetailForImageItems.IsEmptyAndGreaterThanZero())
            {
                this.IsShowProgressBar = true;
                this.ProgressMessage = "正在翻译";
                ThreadProxy.Execute(AlitranslateImages, mobileDetailForImageItems, this.Images, CallbackMethod);
            }
            else {
                MessageBoxHelper.ShowMessage("所选图片为空");
            }
        }


        /// <summary>
        /// The tag is saved before the empty-tag fallback, so a blank tag is stored as blank.
        /// AddImage_Click later reads that and falls back to "1". Only tags "1" and "2" start
        /// adding images here.
        /// </summary>
        private void MenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var tag=(sender as System.Windows.Controls.MenuItem).Tag as string;
            setMenuCheck (tag);
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.XY_DetailsMenuTag, tag);
            if (String.IsNullOrWhiteSpace(tag)) { tag = "1"; }
            if (tag == "1")
            {
                this.AddImages(SelectImageType.Local);
            }
            else if (tag == "2")
            {
                this.AddImages(SelectImageType.Online);
            }
        }
        /// <summary>
        /// Only "1" and "2" change the check marks. Any other tag leaves both items as they were.
        /// </summary>
        private void setMenuCheck(string tag)
        {
             if (tag=="1")
            {
                menuItem1.IsChecked = true;
                menuItem2.IsChecked = false; 
            } else  if (tag == "2")
            {
                menuItem1.IsChecked = false;
                menuItem2.IsChecked = true;
            }
        }
        /// <summary>
        /// Adds images using the mode last saved by MenuItem_Click. "3" maps to OnlineBank, and
        /// unknown values do nothing.
        /// </summary>
        private void AddImage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var tag =SettingBLL.CreateInstance().GetSetting(SettingKeys.XY_DetailsMenuTag);
            if (String.IsNullOrWhiteSpace(tag)) { tag = "1"; }
            if (tag == "1")
            {
                this.AddImages(SelectImageType.Local);
            }
            else if (tag == "2")
            {
                this.AddImages(SelectImageType.Online);
            }
            else if (tag == "3")
            {
                this.AddImages(SelectImageType.OnlineBank);
            }

        }

        private void Setting_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            menu.IsOpen = true;
        }
        /// <summary>
        /// If no watermark templates exist, the user is sent to AddWatermark instead of the picker
        /// menu.
        /// </summary>
        private void Setting1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (WatermarkTemplateDatasBLL.EnsureInstance().Datas.Count() > 0)
            {
                menu1.IsOpen = true;
            }
            else { MessageBoxHelper.ShowMessage("水印为空,请添加水印."); AddWatermark addWatermark = new AddWatermark(_currentShop, null, null); addWatermark.ShowDialog();
            }
            
        }
        /// <summary>
        /// Needs watermark data, a chosen DefaultSelectWatermark, a selection in imgList and the
        /// user's confirmation, in that order. The template is looked up by its Id string, limited
        /// to WatermarkType.CaiNiao.
        /// </summary>
        private void AddWatermark_Click (object sender, System.Windows.RoutedEventArgs e)
        {
            if (WatermarkTemplateDatasBLL.EnsureInstance().Datas.IsEmptyAndGreaterThanZero())
            {
                if (!string.IsNullOrWhiteSpace(DefaultSelectWatermark))
                {
                    // Output folder from the shop's watermark helper, passed to
                    // ImageWaterMark.SaveImage below.
                    String watermarkFilePath = ImageWaterMark.EnsureInstance(_currentShop).GetProductImagePath(0);
                    if (this.imgList.CheckIsSelected() && MessageBoxHelper.Confirm("确定为选择的图片添加水印？"))
                    {
                        var tempArray = this.imgList.GetSelectedItems<TemplateImageItem>();

                        WatermarlTemplat watermarkeTemplate = WatermarkTemplateDatasBLL.EnsureInstance().WatermarlTemplatDatas.FirstOrDefault(o => o.Id.ToString() == DefaultSelectWatermark && o.WatermarkType == WatermarkType.CaiNiao);
                        int index = 0;
                        // Each item's ImgUrl is replaced by the watermarked file SaveImage
                        // returns. The prefix counter moves only for non-blank URLs, so URLs a,
                        // "", b get the prefixes PImg1_ and PImg2_.
                        foreach (TemplateImageItem item in tempArray)
                        {
                            if (!String.IsNullOrWhiteSpace(item.ImgUrl))
                            {
                                item.ImgUrl = ImageWaterMark.SaveImage(item.ImgUrl, watermarkeTemplate, watermarkFilePath, string.Format("PImg{0}_", index + 1), 0);
                                index++;
                            }

                        }
                        MessageBoxHelper.ShowMessage("添加水印成功");

                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择需要添加的水印");
                    return;
                }

            }
            else
            {
                MessageBoxHelper.ShowMessage("水印为空,请添加水印.");
                AddWatermark addWatermark = new AddWatermark(_currentShop, null, null);
                addWatermark.ShowDialog();
            }
        }
        //右键菜单
        private void menu1_ContextMenuOpening(object sender, RoutedEventArgs e)
        {
            // Rebuilt from the current watermark data every time it opens, so newly added
            // templates appear. The entry matching DefaultSelectWatermark is checked.
            var item = sender as System.Windows.Controls.ContextMenu;
            item.Items.Clear();
            var WatermarkTemplateListBLL = WatermarkTemplateDatasBLL.EnsureInstance();
            if (WatermarkTemplateListBLL.Datas.IsEmptyAndGreaterThanZero())
            {
                foreach (var watermark in WatermarkTemplateListBLL.Datas)
                {
                    MenuItem menu = new MenuItem();
                    menu.Header = watermark.TemplateName;
                    // The Id is stored boxed in Tag, and MenuItemClick turns it back into the
                    // string form that DefaultSelectWatermark uses.
                    menu.Tag = watermark.Id;
                    if (watermark.Id.ToString() == DefaultSelectWatermark)
                        menu.IsChecked = true;
                    menu.Click += MenuItemClick;
                    item.Items.Add(menu);
                }
            }
        }
        //点击右键菜单项
        private void MenuItemClick(object sender, RoutedEventArgs e)
        {
            // Makes the clicked watermark the only checked one, saves it as XY_DetailsWatermark so
            // the constructor restores it later, and applies it straight away to the selected
            // images.
            MenuItem item1 = (MenuItem)sender;

            var name = item1.Tag.ToString();
            foreach (MenuItem item in menu1.Items)
            {
                item.IsChecked = false;
            }
            item1.IsChecked = true;
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.XY_DetailsWatermark, name);
            DefaultSelectWatermark = name;
            AddWatermark_Click(sender, e);
        }
    }
}
