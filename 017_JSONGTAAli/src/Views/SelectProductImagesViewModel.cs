using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.Utilities;
using System.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using HtmlAgilityPack;
using JSON.GTA.API.Contract;
using Product = JSON.GTA.Ali.BLL.Product;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品图片模型
    /// </summary>
    public class SelectProductImagesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The field is marked non-serialized so that serializing this model does not try to carry
        /// its subscribers along.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private Product _productBLL { get; set; }
        private GetLocalImg _getLocalImg;
        public delegate void GetLocalImg();

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Image loading runs through ThreadProxy while IsWaiting shows the busy message; the
        /// completion callback clears the busy state whatever the outcome of init.
        /// </summary>
        public SelectProductImagesViewModel(GenerateMarketingModel proMode, Product productBLL,GetLocalImg getLocalImg)
        {
            _getLocalImg=getLocalImg;
            _productBLL = productBLL;
            this.IsWaiting = true;
            this.WaitMessage = "正在读取产品图片，请稍后...";
            ThreadProxy.Execute(() =>
            {
                this.init(proMode);
            }, result =>
            {
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
            }, null);
        }
        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return this._isWaiting; }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }
        private string _waitMessage;
        /// <summary>
        /// 正在加载中提示消息
        /// </summary>
        public string WaitMessage
        {
            get { return this._waitMessage; }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }
        private DownLoadImageWay _selectImageType;
        /// <summary>
        /// 选择的图片类型
        /// </summary>
        public DownLoadImageWay SelectImageType
        {
            get
            {
                return this._selectImageType;
            }
            set
            {
                if (_selectImageType != value)
                {
                    _selectImageType = value;
                    OnPropertyChanged("SelectImageType");
                    // Choosing LocalImage only calls the supplied callback and leaves Images
                    // unchanged; the other three choices read ALLImages, so they need init to have
                    // finished first.
                    switch (value)
                    {
                        case DownLoadImageWay.LocalImage:
                            _getLocalImg();
                            break;
                        case DownLoadImageWay.ProductImage:
                            this.Images = ALLImages[value];
                            break;
                        // Reading ALLImages by key throws if that key was never added; DetailImage
                        // is added only when detail data came back.
                        case DownLoadImageWay.SkuImage:
                            this.Images = ALLImages[value];
                            break;
                        case DownLoadImageWay.DetailImage:
                            this.Images = ALLImages[value];
                            break;
                        default:
                            break;                        
                    }
                }
            }
        }
        /// <summary>
        /// 所有的图片
        /// </summary>
        public Dictionary<DownLoadImageWay, string[]> ALLImages
        {
            get;
            set;
        }
        private string[] _images;
        /// <summary>
        /// 所有的图片
        /// </summary>
        public string[] Images
        {
            get
            {
                return this._images;
            }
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
        /// Fills ALLImages: ProductImage from the model, DetailImage from the description content,
        /// and SkuImage from the variant query, then selects ProductImage so Images is filled.
        /// </summary>
        private void init(GenerateMarketingModel proMode)
        {
            ALLImages = new Dictionary<DownLoadImageWay, string[]>();
            ALLImages.Add(DownLoadImageWay.ProductImage, proMode.Images);
            var list = this._productBLL.SelecDeTailLocaleNew(new int[] { proMode.ProSeqId });
            List<string> itemImages;
            // With no detail data the DetailImage key is left out, so selecting DetailImage later
            // fails on the lookup.
            if (list.IsEmptyAndGreaterThanZero())
            {
                List<string> imglist = new List<string>();
                //过滤图片
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(
                    "(?<=src\\s?=\\s?([\"'])).*?(?=\\1)"
                );
                foreach (var item in list)
                {
                    if (item.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var dsModel in item)
                        {
                            var desktopDetails = dsModel.WebDetail;
                            var mobileDetails = dsModel.MobileDetail;
                            if (desktopDetails.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var itemModel in desktopDetails)
                                {
                                    if (itemModel is ProductDetailNewForHtml)
                                    {
                                        var html = (itemModel as ProductDetailNewForHtml).Contents;
                                        if (!String.IsNullOrWhiteSpace(html))
                                        {
                                            // Grouping by the trimmed value keeps one entry per
                                            // distinct URL within one HTML block; repeats across
                                            // blocks or from the image lists are still added
                                            // again.
                                            foreach (var group in reg.Matches(html).OfType<Match>().Select(match => match.Value.Trim()).GroupBy(str => str))
                                            {
                                                imglist.Add(group.Key);
                                            }
                                        }
                                    }
                                    else if (itemModel is ProductDetailNewForImge)
                                    {
                                        var images = (itemModel as ProductDetailNewForImge).Images;
                                        if (images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (var image in images)
                                            {
                                                imglist.Add(image.ImgUrl);
                                            }
                                        }
                                    }
                                    else if (itemModel is ProductDetailNewFroTextImage)
                                    {
                                        var images = (itemModel as ProductDetailNewFroTextImage).Images;
                                        if (images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (var image in images)
                                            {
                                                imglist.Add(image.ImgUrl);
                                            }
                                        }
                                    }
                                }
                            }

                            // The mobile description is searched only for image and text-image
                            // items; HTML items are read from the desktop description alone.
                            if (mobileDetails.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var itemModel in mobileDetails)
                                {
                                    if (itemModel is ProductDetailNewForImge)
                                    {
                                        var images = (itemModel as ProductDetailNewForImge).Images;
                                        if (images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (var image in images)
                                            {
                                                imglist.Add(image.ImgUrl);
                                            }
                                        }
                                    }
                                    else if (itemModel is ProductDetailNewFroTextImage)
                                    {
                                        var images = (itemModel as ProductDetailNewFroTextImage).Images;
                                        if (images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (var image in images)
                                            {
                                                imglist.Add(image.ImgUrl);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Null URLs from image items are dropped here, but empty strings are kept.
                ALLImages.Add(DownLoadImageWay.DetailImage, imglist.Where(s => s != null).ToArray());
            }
            itemImages = this._productBLL.SelectSkuImagesById(proMode.ProSeqId);
            ALLImages.Add(DownLoadImageWay.SkuImage, itemImages.ToArray());
            // This is set last so the setter finds the ProductImage entry already in ALLImages and
            // raises the change for Images.
            SelectImageType = DownLoadImageWay.ProductImage;
        }
    }
}
