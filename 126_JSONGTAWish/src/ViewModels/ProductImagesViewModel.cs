/*
 * Edits a Wish product's image list through Items, which the Product setter fills with the main
 * image first and the extra images after it. Every edit (drag reordering, removing one or all,
 * adding selected images) calls SetProudctImage to write the order back, so the first item becomes
 * MainImage and the rest ExtraImage. New images come from handlers of SelectImages, which the
 * static commands raise with the view model as their parameter. Collection changes go through the
 * *ForThread helpers on Items.
 */
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using SelectImageType = JSON.GTA.Entity.SelectImageType;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;

namespace JSON.GTA.Wish.ViewModels
{
    public class ProductImagesViewModel : EventArgs, INotifyPropertyChanged
    {       
        const int ImgMaxCount = 20;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private ConfirmDelegate _confirmDelegate;
        /// <summary>
        /// Captures the current shop once; it is passed to every SelectImageEventArgs this instance
        /// raises.
        /// </summary>
        public ProductImagesViewModel(ConfirmDelegate confirmDelegate)
        {
            this._confirmDelegate = confirmDelegate;
            this.CurrentShop = AppContext.CurrentShop;
            this.Items = new ObservableCollection<ProductImageItem>();
        }
                
        /// <summary>
        /// 获取商品对象
        /// </summary>
        public OnlineShop CurrentShop
        {
            get;
            private set;
        }

        private WishProduct _product;
        public WishProduct Product
        {
            get { return this._product; }
            set
            {
                if (this._product != value)
                {
                    this._product = value;
                    this.OnPropertyChanged("Product");

                    // The previous product's items are dropped before the new list is built, so
                    // the items never mix two products.
                    this.Items?.ClearForThread();
                    var imageList = new List<WishProductImage>();
                    if (this._product != null && this._product.MainImage != null)
                    {
                        // Every image loaded from the product, main and extra alike, is marked as
                        // having no watermark.
                        this._product.MainImage.IsWatermark = false;
                        imageList.Add(this._product.MainImage);
                    }

                    if (this._product != null && this._product.ExtraImage != null)
                    {
                        imageList.AddRange(this._product.ExtraImage);
                    }
                    foreach (var itemImage in imageList)
                    {
                        var item = new ProductImageItem();
                        item.Value = itemImage;
                        item.Value.IsWatermark = false;
                        this.Items.AddForThread(item);
                    }
                    // Keeps the loaded images in display order, which also updates HasValues; for
                    // main M and extras [E1,E2], Items is M,E1,E2 and HasValues is true, and a
                    // null product gives an empty array and false.
                    this.WatermarkImages = imageList.ToArray();
                }
            }
        }

        private ProductImageItem _selectedItem;
        public ProductImageItem SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                // An item that Items does not contain is ignored, so the selection always refers
                // to a listed entry.
                if (this._selectedItem != value && this.Items.Contains(value))
                {
                    this._selectedItem = value;
                    this.OnPropertyChanged("SelectedItem");
                }
            }
        }

        private ObservableCollection<ProductImageItem> _items;

        public ObservableCollection<ProductImageItem> Items
        {
            get
            {
                return this._items;
            }
            set
            {
                if (this._items != value)
                {
                    this._items = value;
                    this.OnPropertyChanged("Items");
                }
            }
        }

        /// <summary>
        /// 是否有值
        /// </summary>
        private bool _hasValues;
        public bool HasValues
        {
            get { return this._hasValues; }
            private set
            {
                if (_hasValues != value)
                {
                    _hasValues = value;
                    this.OnPropertyChanged("HasValues");
                }
            }
        }

        private void SetValuesByInterior(WishProductImage[] value)
        {
            // True only for a non-null array with at least one image.
            this.HasValues = value != null && value.Length > 0;
        }

        /// <summary>
        /// 根据控件设置商品图片
        /// </summary>
        public void SetProudctImage()
        {
            // The first branch needs Product to be set; for Items A,B,C it writes MainImage A and
            // ExtraImage [B,C], and for a single item the extras become an empty array.
            if (this.Items?.Any() == true)
            {
                var items = this.Items.ToArray();
                this.Product.MainImage = items[0].Value;
                if (this.Items.Count > 1)
                {
                    var extraImageList = new List<WishProductImage>();
                    for (int i = 1; i < items.Count(); i++)
                    {
                        extraImageList.Add(items[i].Value);
                    }
                    this.Product.ExtraImage = extraImageList.ToArray();
                }
                else
                {
                    this.Product.ExtraImage = new WishProductImage[0];
                }
            }
            else
            {
                // An empty list clears the main image and leaves an empty, not null, extras array;
                // with no product it does nothing.
                if (this.Product != null)
                {
                    this.Product.MainImage = null;
                    this.Product.ExtraImage = new WishProductImage[0];
                }
            }
        }
        private WishProductImage[] _watermarkImages;
        /// <summary>
        /// 获取未添加水印的图片
        /// </summary>
        public WishProductImage[] WatermarkImages
        {
            get { return this._watermarkImages; }
            set
            {
                if (this._watermarkImages != value)
                {
                    this._watermarkImages = value;
                    this.OnPropertyChanged("WatermarkImages");
                    this.SetValuesByInterior(value);
                }
            }
        }
   

        /// <summary>
        /// 拖易发生变化处理
        /// </summary>
        /// <param name="dragData"></param>
        /// <param name="targetData"></param>
        public void Drop(ProductImageItem dragData, ProductImageItem targetData)
        {
            if (!dragData.Equals(targetData))
            {
                // The target index is taken before the dragged item is removed: in [A,B,C],
                // dropping A onto C gives index 2, then [B,C], then [B,C,A]; dropping C onto A
                // gives [C,A,B].
                var index = this.GetImgItemIndex(targetData);
                if (index >= 0)
                {
                    if (this.Items.RemoveForThread(dragData))
                    {
                        this.Items.InsertForThread(index, dragData);
                    }
                }
                // Writes the order back even when the target was not found and nothing moved.
                this.SetProudctImage();
            }
        }

        /// <summary>
        /// 根据控件返回下标值
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private int GetImgItemIndex(ProductImageItem item)
        {
            return this.Items.IndexOfForThread(item);
        }

        /// <summary>
        /// 移除一张图片
        /// </summary>
        /// <param name="image"></param>
        public void RemoveImg(ProductImageItem image)
        {
            // Removes the entry and then rewrites MainImage and ExtraImage from the remaining
            // order.
            this.Items.RemoveForThread(image);
            this.SetProudctImage();
        }

        #region Command

        /// <summary>
        /// The commands are static and shared by all instances; the view model arrives as the
        /// command parameter.
        /// </summary>
        public static RelayCommand<ProductImagesViewModel> SelectLocalImage = new RelayCommand<ProductImagesViewModel>(SelectLocalImage_Executed);

        public static RelayCommand<ProductImagesViewModel> SelectOnlineImage = new RelayCommand<ProductImagesViewModel>(SelectOnlineImage_Executed);

        public static RelayCommand<ProductImagesViewModel> RemoveImage = new RelayCommand<ProductImagesViewModel>(RemoveImage_Executed, RemoveImage_CanExecuted);

        public static RelayCommand<ProductImagesViewModel> RemoveAllImage = new RelayCommand<ProductImagesViewModel>(RemoveAllImage_Executed, RemoveAllImage_CanExecuted);

        private static void SelectLocalImage_Executed(ProductImagesViewModel param)
        {
            AddImages(param, param.OnSelectImages(SelectImageType.Local));
        }

        private static void SelectOnlineImage_Executed(ProductImagesViewModel param)
        {
            AddImages(param, param.OnSelectImages(SelectImageType.Online));

        }

        private static void AddImages(ProductImagesViewModel viewModel, IEnumerable<String> images)
        {
            // A null result (no SelectImages handler, or a handler that set Cancel) or an empty
            // result changes nothing.
            if (images != null && images.Count() > 0)
            {
                foreach (var image in images)
                {
                    // Adding stops once the list reaches 21 entries; the message is shown and the
                    // remaining selected images are skipped.
                    if(viewModel.Items.Count == 21)
                    {
                        MessageBoxHelper.ShowMessage("加主图片，最多21张图片！");
                        break;
                    }

                    // An image whose URI is already in the list is skipped, so selecting the same
                    // file twice adds it once.
                    if (viewModel.Items.Contains(s => s.Value?.ImageUri == image) == false)
                    {
                        viewModel.Items.AddForThread(new ProductImageItem()
                        {
                            Value = WishProductImage.Create(image)
                        });

                    }
                }
                // The product is rewritten once, after all new images are added.
                viewModel.SetProudctImage();
            }
        }

        private static void RemoveImage_Executed(ProductImagesViewModel param)
        {
            param.Items.RemoveForThread(param.SelectedItem);
            param.SetProudctImage();
        }

        private static bool RemoveImage_CanExecuted(ProductImagesViewModel param)
        {
            // Enabled only when a selected entry actually holds an image.
            return param.SelectedItem != null && !param.SelectedItem.HasEmpty;
        }

        private static bool RemoveAllImage_CanExecuted(ProductImagesViewModel arg)
        {
            // Enabled as soon as any entry holds an image.
            foreach (var item in arg.Items)
            {
                if (!item.HasEmpty)
                {
                    return true;
                }
            }
            return false;
        }

        private static void RemoveAllImage_Executed(ProductImagesViewModel obj)
        {
            // Nothing is cleared unless the user confirms the prompt.
            if (MessageBoxHelper.Confirm("确定移除所有图片？"))
            {
                obj.Items.ClearForThread();
                obj.SetProudctImage();
            }
        }
        #endregion

        #region Event
        public event EventHandler<SelectImageEventArgs> SelectImages;

        /// <summary>
        /// Handlers run synchronously and fill Images on the args; the result is null when no
        /// handler is attached or a handler set Cancel.
        /// </summary>
        private IEnumerable<String> OnSelectImages(SelectImageType type)
        {
            if (this.SelectImages != null)
            {
                var args = new SelectImageEventArgs(this.CurrentShop, type);
                this.SelectImages(this, args);
                if (args.Cancel)
                    return null;
                return args.Images;
            }
            return null;
        }
        #endregion
    }
}
