/*
 * Collects a list of images for the editor and lets the user set width, alt text and a watermark
 * flag on the selected ones; OK closes with a true DialogResult only when the list is not empty.
 * New images come through the SelectImage event: AddImages raises it with a source type, and each
 * returned Uri becomes a Model.Image that is added to the list and selected. The private
 * ImageViewModel is the DataContext, and each selection change calls RefreshSelf to load the
 * shared values of the selected images. Edits to those values are then written back to every
 * selected image. A second menu picks a watermark template, saved in settings, and stamps it onto
 * the selected images; callers read the final list through GetImages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using mshtml;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.API.Contract;

namespace JSON.GTA.ControlLibrary.Editor.View
{
    /// <summary>
    /// Image.xaml 的交互逻辑
    /// </summary>
    public partial class Image : BaseWindow
    {
        #region DependencyProperty
        /// <summary>
        /// 是否能使用 图片银行选项   true为可以使用图片银行  false 不能使用图片银行  图片银行模块不能引用了 所以 需要从外面赋值 默认值为false
        /// </summary>
        public bool CanImageBank
        {
            get { return (bool)GetValue(CanImageBankProperty); }
            set { SetValue(CanImageBankProperty, value); }
        }

        /// <summary>
        /// 是否能使用 本地图片 选项   true为可以使用本地图片  false 不能使用本底图片  默认值为true
        /// </summary>
        public bool CanLocalImage
        {
            get { return (bool)GetValue(CanLocalImageProperty); }
            set { SetValue(CanLocalImageProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so the image bank source is refused by AddImage_Click and
        /// MenuItem_Click until the host sets it to true.
        /// </summary>
        public static readonly DependencyProperty CanImageBankProperty =
            DependencyProperty.Register("CanImageBank", typeof(bool), typeof(Image),
            new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true; the same two handlers check it before asking for local images.
        /// </summary>
        public static readonly DependencyProperty CanLocalImageProperty =
            DependencyProperty.Register("CanLocalImage", typeof(bool), typeof(Image),
            new PropertyMetadata(true));//默认参数 为true
        #endregion

        #region event
        /// <summary>
        /// Handlers are kept in the private _selectImage event declared further down; a handler is
        /// expected to fill SelectImageUriEventArgs.Images.
        /// </summary>
        public event EventHandler<SelectImageUriEventArgs> SelectImage
        {
            add { _selectImage += value; }
            remove { _selectImage -= value; }
        }
        #endregion


        #region Method
        /// <summary>
        /// With no subscriber the args are marked Cancel, so AddImages adds nothing.
        /// </summary>
        protected void OnSelectImage(SelectImageUriEventArgs e)
        {
            if (_selectImage != null)
                _selectImage(this, e);
            else
                e.Cancel = true;
        }

        #endregion


        #region class

        /// <summary>
        /// Holds the image list and the editable values for the current selection. The Width, Alt
        /// and AddWatermark setters write through to every selected item in the owner's ImageList
        /// unless _isSelfUpdate is set, which RefreshSelf uses to load values without writing them
        /// back.
        /// </summary>
        private class ImageViewModel : INotifyPropertyChanged
        {
            #region Field

            private Image _owner;
            private int? _width;
            private string _alt;
            private bool? _addWatermark;//是否添加水印 产品详情增加添加水印功能
            private bool _isEnabled;
            /// <summary>
            /// True only while RefreshSelf runs; it blocks the write-through in the property
            /// setters.
            /// </summary>
            private bool _isSelfUpdate;

            #endregion

            #region Ctor

            public ImageViewModel(Image owner, IHTMLImgElement[] imgElements)
            {
                _owner = owner;
                // The starting list is built from the img elements passed to the dialog.
                Images = new ObservableCollection<JSON.GTA.ControlLibrary.Editor.Model.Image>(ControlLibrary.Editor.Model.Image.CreateImages(imgElements));
                _isSelfUpdate = false;
            }

            #endregion

            #region Property


            /// <summary>
            /// 当前店铺
            /// </summary>
            public OnlineShop CurrentShop { get; set; }

            /// <summary>
            /// An ObservableCollection, so the bound ListBox follows every Add and Remove.
            /// </summary>
            public ObservableCollection<JSON.GTA.ControlLibrary.Editor.Model.Image> Images { get; private set; }

            /// <summary>
            /// Null means the selected images have differing widths or nothing is selected.
            /// </summary>
            public int? Width
            {
                get { return _width; }
                set
                {
                    if (_width != value)
                    {
                        _width = value;
                        OnPropertyChanged("Width");

                        // Write-through for user edits: with three images selected and 400 typed
                        // in, all three get Width 400.
                        if (!_isSelfUpdate)
                        {
                            ListBox ls = _owner.ImageList;
                            // The selection is copied into an array so the loop works on a fixed
                            // snapshot.
                            Model.Image[] imgs = ls.SelectedItems.OfType<Model.Image>().ToArray();

                            foreach (Model.Image img in imgs)
                                img.Width = value.Value;
                        }
                    }
                }
            }

            /// <summary>
            /// Null when the selected images have differing alt texts.
            /// </summary>
            public string Alt
            {
                get { return _alt; }
                set
                {
                    if (_alt != value)
                    {
                        _alt = value;
                        OnPropertyChanged("Alt");

                        if (!_isSelfUpdate)
                        {
                            ListBox ls = _owner.ImageList;
                            Model.Image[] imgs = ls.SelectedItems.OfType<Model.Image>().ToArray();

                            foreach (Model.Image img in imgs)
                                img.Alt = value;

                        }
                    }
                }
            }

            /// <summary>
            /// 添加水印 2016-03-02 增加详情添加水印功能
            /// </summary>
            public bool? AddWatermark
            {
                get { return _addWatermark; }
                set
                {
                    if (_addWatermark != value)
                    {
                        _addWatermark = value;

                        // A user change to true first runs WatermarkSetting.CheckIsSetting with
                        // CurrentShop and the owner window.
                        if (!_isSelfUpdate)
                        {
                            //是否设置了水印
                            if (value == true)
                                WatermarkSetting.CheckIsSetting(CurrentShop, _owner);

                            // Makes the notice about online images appear at most once per change,
                            // however many non-file images are selected.
                            bool isMessage = false; //是否WEB图片 只提示一次

                            ListBox ls = _owner.ImageList;
                            Model.Image[] imgs = ls.SelectedItems.OfType<Model.Image>().ToArray();

                            foreach (Model.Image img in imgs)
                            {
                                // Only file images can carry a watermark. Selecting one local file
                                // and one web image and setting true gives the file true, the web
                                // image false, and one notice. A null value clears the flag on
                                // every selected image.
                                img.AddWatermark = (value == true && img.IsFile == true);
                                //增加提示
                                if (value.HasValue && !isMessage && !img.IsFile)
                                {
                                    isMessage = true;
                                    MessageBoxHelper.ShowMessage(JSON.GTA.ControlLibrary.lang.OnlineImageNotAddWatermark);
                                }
                            }
                        }


                        // Raised after the write-through, whereas Width and Alt notify before it.
                        OnPropertyChanged("AddWatermark");
                    }
                }
            }

            /// <summary>
            /// Set by RefreshSelf; true only while at least one image is selected.
            /// </summary>
            public bool IsEnabled
            {
                get { return _isEnabled; }
                set
                {
                    if (_isEnabled != value)
                    {
                        _isEnabled = value;
                        OnPropertyChanged("IsEnabled");
                    }
                }
            }

            #endregion

            #region Method

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            #endregion

            #region Public Method

            /// <summary>
            /// Removes each given item from Images; Remove ignores items that are not in the list.
            /// </summary>
            public void RemoveImages(Model.Image[] images)
            {
                foreach (Model.Image imageInfo in images)
                    Images.Remove(imageInfo);
            }

            /// <summary>
            /// Each field shows a value only when the selection agrees on it, and null otherwise.
            /// Widths 300, 300, 500 give the distinct set {300, 500}, so Width becomes null; if
            /// every alt is "a", Alt becomes "a".
            /// </summary>
            public void RefreshSelf(Model.Image[] images)
            {
                _isSelfUpdate = true;   //开启“自动更新”模式。

                IsEnabled = images.Length > 0;

                if (IsEnabled)
                {
                    IEnumerable<int> widths = images.Select(img => img.Width).Distinct();
                    if (widths.Count() == 1)
                        Width = widths.First();
                    else
                        Width = null;

                    IEnumerable<string> alts = images.Select(img => img.Alt).Distinct();
                    if (alts.Count() == 1)
                        Alt = alts.First();
                    else
                        Alt = null;

                    //是否选择流时 无具体图片时 默认值 为空应该 显示 Radio的值
                    IEnumerable<bool> addWatermarks = images.Where(img => img.IsFile).Select<Model.Image, bool>(img => img.AddWatermark).Distinct();
                    // Only file images count here. If no selected image is a file the distinct set
                    // is empty, so AddWatermark becomes null.
                    if (addWatermarks.Count() == 1)
                        AddWatermark = addWatermarks.First();
                    else
                        AddWatermark = null;
                }
                else
                {
                    // With nothing selected the fields reset: Width null, Alt empty, watermark
                    // false.
                    Width = null;
                    Alt = string.Empty;
                    AddWatermark = false;//未选中图片时默认值设为false
                }

                // Cleared again so that later user edits write through.
                _isSelfUpdate = false;  //关闭“自动更新”模式。
            }
            #endregion

        }
        #endregion
        /// <summary>
        /// 增加切片模块需求后 增加的
        /// </summary>
        /// <param name="imgElements"></param>
        public Image(IHTMLImgElement[] imgElements)
        {
            InitializeComponent();
            _viewModel = new ImageViewModel(this, imgElements);
            _currentShop = AppContext.CurrentShop;

            // MicroStore shops get both watermark controls hidden.
            if (_currentShop.ShopType == ShopType.MicroStore)
            {
                _addWatermark.Visibility = this._addWatermark1.Visibility = Visibility.Collapsed;
            }

            // Set after the view model exists so that the bindings resolve against it.
            DataContext = _viewModel;

            //-----------------------------------------------------------------


            string value = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(SettingKeys.主图菜单);

            // Restores the saved image source choice for the menu; "1", local, is used when
            // nothing is saved.
            if (!string.IsNullOrWhiteSpace(value))
            {
                setMenuCheck(value);
            }
            else
            {
                setMenuCheck("1");
            }

            // The default watermark is the shop's default template id when templates exist and
            // that id is above 0. A saved 插入子图模版 setting below overrides it.
            if (JSON.GTA.BLL.WatermarkTemplateDatasBLL.EnsureInstance().Datas.IsEmptyAndGreaterThanZero())
            {
                //加载当前店铺的默认模板
                var defaultWatermrk = JSON.GTA.BLL.WatermarkTemplateDefaultBLL.EnsureInstance(_currentShop).SettingDefault;
                if (defaultWatermrk?.WatermarkTemplateId > 0)
                {
                    DefaultSelectWatermark = defaultWatermrk.WatermarkTemplateId.ToString();
                }
            }
            string templateValue = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(SettingKeys.插入子图模版);

            if (!string.IsNullOrWhiteSpace(templateValue))
            {
                DefaultSelectWatermark = templateValue;
            }

           
        }
      
        /// <summary>
        /// Returns the list as a new array; read after the dialog closes.
        /// </summary>
        public JSON.GTA.ControlLibrary.Editor.Model.Image[] GetImages()
        {
            return _viewModel.Images.ToArray();
        }
        #region 共享的事件及业务方法

        /// <summary>
        /// Each of these three handlers adds from a fixed source. The CanLocalImage and
        /// CanImageBank checks are made only in AddImage_Click and MenuItem_Click.
        /// </summary>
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
        /// Raises SelectImage with the current shop and type, then appends each returned Uri. File
        /// Uris use LocalPath, a disk path, and all others AbsoluteUri. Each new item is also
        /// selected, which fires SelectionChanged and refreshes the view model.
        /// </summary>
        private void AddImages(SelectImageType type)
        {
            SelectImageUriEventArgs e = new SelectImageUriEventArgs(_currentShop, type);
            OnSelectImage(e);
            if (e.Cancel == false && e.Images != null)
            {
                foreach (Uri imageUri in e.Images)
                {
                    string imageSource = imageUri.IsFile ? imageUri.LocalPath : imageUri.AbsoluteUri;
                    var temp = new JSON.GTA.ControlLibrary.Editor.Model.Image(imageSource);
                    _viewModel.Images.Add(temp);
                    ImageList.SelectedItems.Add(temp);
                }
            }
        }

        private void RemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RemoveImages(GetSelectedItems());
        }

        /// <summary>
        /// With an empty list a message is shown and the dialog stays open.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Images.Count > 0)
            {
                DialogResult = true;
            }
            else
                MessageBoxHelper.ShowMessage(lang.NoImageMessage);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Keeps the view model's fields matched to the current selection.
        /// </summary>
        private void ImageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.RefreshSelf(GetSelectedItems());
        }

        /// <summary>
        /// Selecting everything on load makes the fields show the values shared by all starting
        /// images.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ImageList.SelectAll();
        }

        #endregion

        private ImageViewModel _viewModel;
        /// <summary>
        /// Backing event for SelectImage; OnSelectImage raises it.
        /// </summary>
        private event EventHandler<SelectImageUriEventArgs> _selectImage;
        private OnlineShop _currentShop;


        /// <summary>
        /// OfType filters and casts the selected items into a fresh array.
        /// </summary>
        private JSON.GTA.ControlLibrary.Editor.Model.Image[] GetSelectedItems()
        {
            return ImageList.SelectedItems.OfType<JSON.GTA.ControlLibrary.Editor.Model.Image>().ToArray();
        }

        /// <summary>
        /// 添加图片 无菜单
        /// </summary>
        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            // Uses the saved source choice, falling back to "1". "1" is local, "2" is online and
            // "3" is the image bank; any other value does nothing.
            string value = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(SettingKeys.主图菜单);

            if (string.IsNullOrWhiteSpace(value))
            {
                value = "1";
            }

            if (value == "1") //本地图片
            {
                if (CanLocalImage)
                {
                    AddImages(SelectImageType.Local);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("不支持选择本地图片");
                }
            }
            else if (value == "2") //网络图片
            {
                AddImages(SelectImageType.Online);
            }
            else if (value == "3") //图片银行
            {
                if (CanImageBank)
                {
                    AddImages(SelectImageType.OnlineBank);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("不支持选择图片银行图片");
                }
            }
        }

        /// <summary>
        /// Only opens the source menu; choosing an item there both saves the choice and adds
        /// images.
        /// </summary>
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            menu.IsOpen = true;
        }

        /// <summary>
        /// 添加图片 有菜单
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds "1", "2" or "3". It is saved so the plain add button uses the same
            // source next time.
            string tag = (sender as MenuItem).Tag as String;

            setMenuCheck(tag);

            JSON.GTA.BLL.SettingBLL.CreateInstance().SaveSetting(SettingKeys.主图菜单, tag);

            if (tag == "1") //本地图片
            {
                if (CanLocalImage)
                {
                    AddImages(SelectImageType.Local);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("不支持选择本地图片");
                }
            }
            else if (tag == "2") //网络图片
            {
                AddImages(SelectImageType.Online);
            }
            else if (tag == "3") //图片银行
            {
                if (CanImageBank)
                {
                    AddImages(SelectImageType.OnlineBank);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("不支持选择图片银行图片");
                }
            }
        }

        /// <summary>
        /// 设置菜单选中项 非速卖通店铺隐藏图片银行
        /// </summary>
        /// <param name="tag"></param>
        private void setMenuCheck(string tag)
        {
            // Known tags check exactly one item, and other tags leave the checks unchanged. For
            // any shop type except Ali the bank item is hidden, and if it was checked the method
            // calls itself with "1". That call ends because "1" unchecks the bank item.
            if (tag == "1") //本地图片
            {
                menuItem1.IsChecked = true;
                menuItem2.IsChecked = false;
                menuItem3.IsChecked = false;
            }
            else if (tag == "2") //WEB图片
            {
                menuItem1.IsChecked = false;
                menuItem2.IsChecked = true;
                menuItem3.IsChecked = false;
            }
            else if (tag == "3") //图片银行
            {
                menuItem1.IsChecked = false;
                menuItem2.IsChecked = false;
                menuItem3.IsChecked = true;
            }

            //只留速卖通的图片银行
            if (_currentShop.ShopType != ShopType.Ali)
            {
                menuItem3.Visibility = Visibility.Collapsed;

                if (menuItem3.IsChecked == true)
                {
                    setMenuCheck("1");
                }
            }
        }
        /// <summary>
        /// A template id kept as a string and compared with Id.ToString().
        /// </summary>
        private string DefaultSelectWatermark;

        /// <summary>
        /// 产品主图添加水印 -2016-04-21 外部传入图片切换 需求增加
        /// </summary>
        private void AddWatermark_Click(object sender, RoutedEventArgs e)
        {
            //检查水印模版 是否有水印
            if (JSON.GTA.BLL.WatermarkTemplateDatasBLL.EnsureInstance().Datas.IsEmptyAndGreaterThanZero())
            {
                // With a template chosen, the selected images are stamped after a confirmation.
                // The template is looked up by matching Id and WatermarkType CaiNiao through
                // FirstOrDefault.
                if (!string.IsNullOrWhiteSpace(DefaultSelectWatermark))
                {
                    //商品上传路径
                    string imagePath = ImageWaterMark.EnsureInstance(_currentShop).GetProductImagePath(0);
                    //查找的路径 方法的本身 操作 
                    //只能获取选择之后的ListBox 所有选择项同操作
                    JSON.GTA.ControlLibrary.Editor.Model.Image[] imgs = GetSelectedItems();
                    // Nothing happens when no image is selected or the user declines.
                    if (imgs.IsEmptyAndGreaterThanZero() && MessageBoxHelper.Confirm("确定为选择的图片添加水印？"))
                    {
                        JSON.GTA.WatermarkTemplate.WatermarlTemplat data = JSON.GTA.BLL.WatermarkTemplateDatasBLL.EnsureInstance().WatermarlTemplatDatas.FirstOrDefault(o => o.Id.ToString() == DefaultSelectWatermark && o.WatermarkType == JSON.GTA.WatermarkTemplate.WatermarkType.CaiNiao);
                        int index = 0;
                        foreach (JSON.GTA.ControlLibrary.Editor.Model.Image item in imgs)
                        {
                            if (!string.IsNullOrWhiteSpace(item.UriSource))
                            {
                                // Each image with a non-blank UriSource takes the path returned by
                                // SaveImage. Prefixes count only those images from 1, so a
                                // selection of a, blank, b gives PImg1_ and PImg2_.
                                item.UriSource = JSON.GTA.BLL.ImageWaterMark.SaveImage(item.UriSource, data, imagePath, "PImg" + (index + 1) + "_", 0);
                                index++;
                            }
                        }

                        MessageBoxHelper.ShowMessage("添加水印成功");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择需要添加的水印");
                }
            }
            else
            {
                // With no templates, the message is followed by the AddWatermark dialog, opened
                // modally.
                MessageBoxHelper.ShowMessage("水印为空,请添加水印.");
                JSON.GTA.ControlLibrary.Watermark.AddWatermark add = new ControlLibrary.Watermark.AddWatermark(_currentShop, null, null);
                add.ShowDialog();
            }
        }

        /// <summary>
        /// The template menu is rebuilt on every opening, so new templates appear, and the item
        /// matching DefaultSelectWatermark is checked. Every item's Click goes to MenuItemClick.
        /// </summary>
        private void menu1_ContextMenuOpening(object sender, RoutedEventArgs e)
        {
            var menu = sender as ContextMenu;
            menu.Items.Clear();

            //设置弹出菜单
            var watermarkDatas = JSON.GTA.BLL.WatermarkTemplateDatasBLL.EnsureInstance();

            #region 

            if (watermarkDatas.Datas.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in watermarkDatas.Datas)
                {
                    var mitem = new MenuItem { Header = item.TemplateName, Tag = item.Id };
                    if (item.Id.ToString() == DefaultSelectWatermark)
                    {
                        mitem.IsChecked = true;
                    }
                    mitem.Click += new RoutedEventHandler(MenuItemClick);
                    menu.Items.Add(mitem);
                }
            }

            #endregion
        }

        /// <summary>
        /// Checks only the clicked item, saves its id under 插入子图模版 and in DefaultSelectWatermark,
        /// then stamps the selection at once through AddWatermark_Click.
        /// </summary>
        private void MenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            var menuTag = menuItem.Tag;
            string tagStr = menuTag.ToString();

            foreach (var item in this.menu1.Items)
            {
                MenuItem im = (MenuItem)item;
                im.IsChecked = false;
            }
            menuItem.IsChecked = true;

            JSON.GTA.BLL.SettingBLL.CreateInstance().SaveSetting(SettingKeys.插入子图模版, tagStr);
            DefaultSelectWatermark = tagStr;
            AddWatermark_Click(sender, e);
        }

        /// <summary>
        /// Opens the template menu only when templates exist; otherwise it takes the same path as
        /// the empty case in AddWatermark_Click.
        /// </summary>
        private void Setting1_Click(object sender, RoutedEventArgs e)
        {
            int i= JSON.GTA.BLL.WatermarkTemplateDatasBLL.EnsureInstance().Datas.Count();
            if (i>0)
            {
                menu1.IsOpen = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("水印为空,请添加水印.");
                JSON.GTA.ControlLibrary.Watermark.AddWatermark add = new ControlLibrary.Watermark.AddWatermark(_currentShop, null, null);
                add.ShowDialog();
            }
        }
    }
}
