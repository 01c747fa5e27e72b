/*
 * Defines a product diagnosis record of counts (SKUs, detail images, key-attribute images,
 * aspect-ratio errors) and maps of low-quality images, plus a byte-array image holder with a
 * download flag and an enum of retrieval modes. Only LowQualityImage raises PropertyChanged; the
 * other properties are plain auto-properties with no notification.
 */
namespace JSON.GTA.Ali.Entity
{
    using System.Collections.Generic;
    using System;
    using System.ComponentModel;

    public class AliDiagnosis: IComparable, INotifyPropertyChanged
    {
        private Dictionary<int,string> _lowQualityImage;
        /// <summary>
        /// SKU数量
        /// </summary>
        public int KeyNumber { get; set; }

        /// <summary>
        /// 	所有SKU图片的数量减去SKU没有图片的数量，剩余数量的二分之一
        /// </summary>
        public int ReqNumber { get; set; }

        /// <summary>
        /// 商品详情中的图片数量
        /// </summary>
        public int ImagesNumber { get; set; }

        /// <summary>
        /// 关键属性的图片数量
        /// </summary>
        public int AttrImagesNumber { get; set; }

        /// <summary>
        /// 主图低质量图片
        /// </summary>
        public Dictionary<int, string> LowQualityImage
        {
            get{
                return _lowQualityImage;
            }
            set{
                // Compares references, so assigning the same dictionary instance or changing
                // entries inside it raises no notification.
                if (_lowQualityImage != value)
                {
                    _lowQualityImage = value;
                    this.OnPropertyChanged("LowQualityImage");
                }
            }
        }

         /// <summary>
        /// 属性低质量图片
        /// </summary>
        public Dictionary<int, string> LowQualityAttrImage
        {
            get;
            set;
        }

        /// <summary>
        /// 关键属性的数量
        /// </summary>
        public int AttrGeneralNumber { get; set; }

        /// <summary>
        /// 图片比例异常（宽高比大于等于3：1）
        /// </summary>
        public int ImageErr { get; set; }

        /// <summary>
        /// 含中文的图片（产品列表的提示）
        /// </summary>
        public string ErrorDetails { get; set; }

        /// <summary>
        /// 排序值
        /// </summary>
        public int orderby
        {
            get
            {
                // Plain sum of four counts: 2 SKUs, ReqNumber 1, 5 detail images and 3 attribute
                // images give 11; the low-quality maps, ImageErr and AttrGeneralNumber do not
                // contribute.
                return this.KeyNumber + ReqNumber + ImagesNumber + AttrImagesNumber;
            }
        }

        public int CompareTo(object obj)
        { 
            return 0;
        }

        /// <summary>
        /// The field target puts NonSerialized on the event's backing delegate, so subscribers are
        /// left out when the object is binary-serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ImageItem
    {
        public ImageItem()
        {
            // New items start as not downloaded, while Picture and Error stay null until assigned.
            IsDownloaded = false;
        }
        public Byte[] Picture { get; set; }
        public bool IsDownloaded { get; set; }
        public string Error { get; set; }
    }

    public enum AliDiagnosisType
    {
        RetrieveProduct=0,//远程完整商品信息
	    RetrieveProductImages=1, //远程全部颜色图片+款式属性
	    RetrieveProductAttribute=2,//关键属性图片+通用属性数量
    }
}
