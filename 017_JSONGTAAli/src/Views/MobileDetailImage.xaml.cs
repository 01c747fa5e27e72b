/*
 * Edits the image list and column count of a mobile detail section, starting from a copy of the
 * MobileDetailForImage passed in and handing the result back through GetValue. Images come from a
 * local source, an online source or an online bank, all raised through the SelectImage event,
 * whose subscriber fills in the URLs. Images can also come from a product picker. The private
 * ImageViewModel holds Col, the Images collection and the selection. OK requires at least one
 * image and no item with an Error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using SelectImageType = JSON.GTA.ControlLibrary.SelectImageType;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MobileDetailImage.xaml 的交互逻辑
    /// </summary>
    public partial class MobileDetailImage : BaseWindow
    {
        /// <summary>
        /// Bindable flag read through CanImageBank, default false.
        /// </summary>
        public static readonly DependencyProperty CanImageBankProperty = DependencyProperty.Register(
            "CanImageBank", typeof(bool), typeof(System.Windows.Controls.Image), new PropertyMetadata(false));

        /// <summary>
        /// Bindable flag read through CanLocalImage, default true.
        /// </summary>
        public static readonly DependencyProperty CanLocalImageProperty = DependencyProperty.Register(
            "CanLocalImage", typeof(bool), typeof(System.Windows.Controls.Image), new PropertyMetadata(true));
        /// <summary>
        /// isBackHiddle set to true hides btnBackIamage. The shop is taken from AppContext once and
        /// is used for every later image and product request.
        /// </summary>
        public MobileDetailImage(MobileDetailForImage forImage, bool isBackHiddle = false)
        {
            InitializeComponent();
            this._viewModel = new ImageViewModel(this, forImage);
            this._currentShop = AppContext.CurrentShop;
            this.DataContext = _viewModel;
            if (isBackHiddle)
            {
                btnBackIamage.Visibility = Visibility.Hidden;
            }
        }

        #region event

        /// <summary>
        /// Handlers are stored in _selectImage, which OnSelectImage checks for null.
        /// </summary>
        public event EventHandler<SelectImageUriEventArgs> SelectImage
        {
            add { _selectImage += value; }
            remove { _selectImage -= value; }
        }

        #endregion

        #region 操作

        /// <summary>
        /// With no subscriber, the request is cancelled, so AddImages adds nothing.
        /// </summary>
        protected void OnSelectImage(SelectImageUriEventArgs e)
        {
            if (_selectImage != null) this._selectImage(this, e);
            else e.Cancel = true;
        }

        public bool CanImageBank
        {
            get { return (bool)GetValue(CanImageBankProperty); }
            set { SetValue(CanImageBankProperty, value); }
        }

        public bool CanLocalImage
        {
            get { return (bool)GetValue(CanLocalImageProperty); }
            set { SetValue(CanLocalImageProperty, value); }
        }

        /// <summary>
        /// Images.ToArray() is a snapshot of the collection at call time; the items in it are the
        /// same objects the window edits.
        /// </summary>
        public MobileDetailForImage GetValue()
        {
            return new MobileDetailForImage
            {
                Col = _viewModel.Col,
                Images = _viewModel.Images.ToArray()
            };
        }

        private void AddLocal_Click(object sender, RoutedEventArgs e)
        {
            this.AddImages(SelectImageType.LocalImage);
        }

        private void AddOnline_Click(object sender, RoutedEventArgs e)
        {
            this.AddImages(SelectImageType.Online);
        }

        private void AddOnlineBank_Click(object sender, RoutedEventArgs e)
        {
            this.AddImages(SelectImageType.OnlineBank);
        }

        /// <summary>
        /// The subscriber fills e.Images with Uris; each one becomes an item holding its
        /// AbsoluteUri and no target link.
        /// </summary>
        private void AddImages(SelectImageType type)
        {
            var e = new SelectImageUriEventArgs(_currentShop, type);
            this.OnSelectImage(e);
            if (!e.Cancel)
            {
                foreach (var url in e.Images)
                {
                    MobileDetailForImageItem item = new MobileDetailForImageItem();
                    item.ImgUrl = url.AbsoluteUri;
                    _viewModel.Images.Add(item);
                }
            }
        }

        private void RemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            // Removes items only when the list reports a selection.
            if (imgList.CheckIsSelected())
            {
                _viewModel.RemoveImages(imgList.GetSelectedItems<MobileDetailForImageItem>());
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // An empty list is rejected with a message. Otherwise the first item with a non-empty
            // Error is selected and shown, and the dialog stays open.
            if (_viewModel.Images.Count > 0)
            {
                //验证链接
                foreach (MobileDetailForImageItem item in imgList.ItemsSource)
                {
                    if (!string.IsNullOrEmpty(item.Error))
                    {
                        imgList.SelectedItem = item;
                        MessageBoxHelper.ShowDialogMessage(item.Error);
                        return;
                    }
                }
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有图片.");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OpenUri_Click(object sender, RoutedEventArgs e)
        {
            // The URL is the clicked button's CommandParameter; a parameter that is not a string
            // reaches OpenUrl as null.
            WebUtility.OpenUrl(((Button)sender).CommandParameter as string);
        }

        /// <summary>
        /// Adds one image item per product chosen in a modal picker owned by this window.
        /// </summary>
        private void AddProduct_Click(object sender, RoutedEventArgs e)
        {
            SelectProducts product = new SelectProducts(_currentShop);
            product.Owner = Window.GetWindow(this);
            bool? flag = product.ShowDialog();
            if (flag == true)
            {
                foreach (ICrossPlatform item in product.SelectedItems)
                {
                    MobileDetailForImageItem aliTmage = new MobileDetailForImageItem();
                    AliProduct pro = item as AliProduct;
                    // For an AliProduct the item takes the product image, and a target link to its
                    // item page is built only when ProductId is non-null and non-zero. Other
                    // selected items are still added, with no ImgUrl set.
                    if (pro != null)
                    {
                        aliTmage.ImgUrl = pro.Image;
                        if (pro.ProductId != null && pro.ProductId != 0)
                        {
                            aliTmage.TargetUrl = String.Format("http://www.aliexpress.com/item/anywhere/{0}.html", pro.ProductId);
                        }
                    }
                    _viewModel.Images.Add(aliTmage);
                }
            }
        }
        #endregion

        #region data

        /// <summary>
        /// Created in the constructor and used as the DataContext.
        /// </summary>
        private ImageViewModel _viewModel;
        private OnlineShop _currentShop;
        /// <summary>
        /// Backing delegate for the SelectImage event.
        /// </summary>
        private EventHandler<SelectImageUriEventArgs> _selectImage;

        /// <summary>
        /// Copies each incoming item into a new MobileDetailForImageItem with its height, width,
        /// ImgUrl and TargetUrl, so edits do not touch the caller's items. When no source is given,
        /// the collection starts empty and Col starts at 1.
        /// </summary>
        private class ImageViewModel : INotifyPropertyChanged
        {
            public ImageViewModel(MobileDetailImage owner, MobileDetailForImage image)
            {
                _owner = owner;
                this.Images = new System.Collections.ObjectModel.ObservableCollection<MobileDetailForImageItem>();
                if (image != null)
                {
                    if (image.Images.Length != 0)
                    {
                        foreach (var item in image.Images)
                        {
                            MobileDetailForImageItem detailItem = new MobileDetailForImageItem
                            {
                                Height = item.Height,
                                Width = item.Width,
                                ImgUrl = item.ImgUrl,
                                TargetUrl = item.TargetUrl
                            };
                            this.Images.Add(detailItem);
                        }
                    }
                    this.Col = image.Col;
                }
                else
                {
                    this.Col = 1;
                }
            }

            private MobileDetailImage _owner;
            private int _col;
            private System.Collections.ObjectModel.ObservableCollection<MobileDetailForImageItem> _images;
            private MobileDetailForImageItem _selectedItem;

            /// <summary>
            /// Raises PropertyChanged only when the value actually changes.
            /// </summary>
            public int Col
            {
                get { return _col; }
                set
                {
                    if (_col != value)
                    {
                        _col = value;
                        OnPropertyChanged("Col");
                    }
                }
            }

            public System.Collections.ObjectModel.ObservableCollection<MobileDetailForImageItem> Images
            {
                get { return _images; }
                set
                {
                    if (_images != value)
                    {
                        _images = value;
                        OnPropertyChanged("Images");
                    }
                }
            }

            /// <summary>
            /// Also raises IsSelected, because that value is derived from SelectedItem.
            /// </summary>
            public MobileDetailForImageItem SelectedItem
            {
                get { return this._selectedItem; }
                set
                {
                    if (this._selectedItem != value)
                    {
                        this._selectedItem = value;
                        this.OnPropertyChanged("SelectedItem");
                        this.OnPropertyChanged("IsSelected");
                    }
                }
            }

            public bool IsSelected
            {
                get { return this.SelectedItem != null; }
            }

            /// <summary>
            /// Items that are not in the collection are ignored by Remove.
            /// </summary>
            public void RemoveImages(MobileDetailForImageItem[] images)
            {
                foreach (var item in images)
                {
                    this.Images.Remove(item);
                }
            }

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises the event only when at least one handler is attached.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }
        #endregion

    }
}
