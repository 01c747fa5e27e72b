/*
 * Represents one row of the product list as a bindable summary of a product. UpdateProperty copies
 * the listed values from a product and then raises a change notification with an empty name, which
 * tells bindings that every property may have changed. This is how the plain auto-properties,
 * which never notify on their own, reach the screen. A few properties notify from their setters,
 * and IsSelected notifies only when its value really changes. Compare matches rows by local ID,
 * and SetMartetImages replaces a row's marketing images.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品列表中的一行（商品的摘要），由 UpdateProperty 从商品取值。
    /// </summary>
    public class AliProductItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties that raise PropertyChanged from their setters.
        /// </summary>
        private bool _isSelected;
        private string _errorMessage;
        private JSON.GTA.BasicLibrary.MelroDex.Entity.DiagnosisTitle _titleDiagnosis;
        private ReadOnlyCollection<CommonModel> _marketImages;
        private MarkCollection _marks;

        /// <summary>
        /// Local serial number; Compare uses it to decide whether two rows are the same product.
        /// </summary>
        public int ID { get; set; }

        public long? ProductId { get; set; }

        public string Subject { get; set; }

        public long CategoryId { get; set; }

        public string CategoryName { get; set; }

        /// <summary>
        /// 商品所在的分组（批量修改的“清除无效产品分组”按它找出未知分组）
        /// </summary>
        public System.Collections.Generic.IList<long> GroupIds { get; set; }

        /// <summary>
        /// 类目名与类目ID（"名称(ID)"）
        /// </summary>
        public string CategoryNameAndId
        {
            // With CategoryName "Dresses" and CategoryId 42 this gives "Dresses(42)"; a null name
            // gives "(42)".
            get { return string.Format("{0}({1})", this.CategoryName, this.CategoryId); }
        }

        public AliProductImage[] Images { get; set; }

        /// <summary>
        /// 第一张主图的地址
        /// </summary>
        public string Image
        {
            get
            {
                // Skips null entries and takes the first real image, giving null when Images is
                // null, empty or holds only nulls.
                AliProductImage first = this.Images == null ? null : this.Images.FirstOrDefault(i => i != null);
                return first == null ? null : first.ImageUri;
            }
        }

        public ReadOnlyCollection<CommonModel> MarketImages
        {
            get { return this._marketImages; }
            // Raises MarketImages on every assignment, even when the same collection is set again.
            set
            {
                this._marketImages = value;
                this.OnPropertyChanged("MarketImages");
            }
        }

        public string Currency { get; set; }

        public double MaxPrice { get; set; }

        public double MinPrice { get; set; }

        public double MaxDiscountPrice { get; set; }

        public double MinDiscountPrice { get; set; }

        public bool IsBulk { get; set; }

        public int BulkDiscount { get; set; }

        public int UnitID { get; set; }

        public string SkuCode { get; set; }

        public bool IsTaobao { get; set; }

        public LocalState LocalState { get; set; }

        /// <summary>
        /// Nullable, so a row can have no online state, unlike LocalState, which always holds a
        /// value.
        /// </summary>
        public ProductOnlineState? OnlineState { get; set; }

        public DateTime? UpdateTime { get; set; }

        public AliProductSource[] SourceList { get; set; }

        public AliProEverydayBusinessInfo[] ProductBusinessInfo { get; set; }

        /// <summary>
        /// 产品诊断（主图质量、属性缺失等）
        /// </summary>
        public AliDiagnosis Diagnosis { get; set; }

        /// <summary>
        /// 产品的本地标识（采集映射用，同 AliProduct.ProductIdentity）
        /// </summary>
        public string ProductIdentity { get; set; }

        /// <summary>
        /// 离线发布的选项（确认发布窗口设置）：详描中的图片也翻译
        /// </summary>
        public bool DescAlsoWithTranslateImage { get; set; }

        /// <summary>
        /// 离线发布的选项：翻译后的图片加水印
        /// </summary>
        public bool TranslateImageWaterMark { get; set; }

        /// <summary>
        /// 离线发布的选项：标题的处理方式
        /// </summary>
        public string OfflinePublishTitleModel { get; set; }

        public MarkCollection Marks
        {
            get { return this._marks; }
            set
            {
                this._marks = value;
                this.OnPropertyChanged("Marks");
            }
        }

        public string ErrorMessage
        {
            get { return this._errorMessage; }
            set
            {
                this._errorMessage = value;
                this.OnPropertyChanged("ErrorMessage");
            }
        }

        public JSON.GTA.BasicLibrary.MelroDex.Entity.DiagnosisTitle TitleDiagnosis
        {
            get { return this._titleDiagnosis; }
            set
            {
                this._titleDiagnosis = value;
                this.OnPropertyChanged("TitleDiagnosis");
            }
        }

        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                // Unlike the other notifying setters, this one stays silent when the value is
                // unchanged.
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// 从商品取得列表显示的数据
        /// </summary>
        public void UpdateProperty(AliProduct product)
        {
            // Needs a non-null product. The three offline-publish options and IsSelected are not
            // copied, so they keep the row's own values across updates.
            this.ID = product.ID;
            this.ProductId = product.ProductId;
            this.Subject = product.Subject;
            this.CategoryId = product.CategoryId;
            this.CategoryName = product.CategoryName;
            this.GroupIds = product.GroupIds;
            this.Images = product.Images;
            this.MarketImages = product.MarketImages;
            this.Currency = product.Currency;
            this.MaxPrice = product.MaxPrice;
            this.MinPrice = product.MinPrice;
            this.MaxDiscountPrice = product.MaxDiscountPrice;
            this.MinDiscountPrice = product.MinDiscountPrice;
            this.IsBulk = product.IsBulk;
            this.BulkDiscount = product.BulkDiscount;
            this.UnitID = product.UnitID;
            this.SkuCode = product.SkuCode;
            this.IsTaobao = product.IsTaobao;
            this.LocalState = product.LocalState;
            this.OnlineState = product.OnlineState;
            this.UpdateTime = product.UpdateTime;
            this.SourceList = product.SourceList;
            this.ProductBusinessInfo = product.ProductBusinessInfo;
            this.Marks = product.Marks;
            this.ErrorMessage = product.ErrorMessage;
            this.TitleDiagnosis = product.TitleDiagnosis;
            this.Diagnosis = product.Diagnosis;
            this.ProductIdentity = product.ProductIdentity;
            // The empty property name asks bindings to re-read all properties, covering the
            // auto-properties assigned above without notification.
            this.OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// 两行是否为同一商品（本地序号相同）
        /// </summary>
        public static bool Compare(AliProductItem x, AliProductItem y)
        {
            // Both null counts as equal and one null as different; otherwise only ID decides.
            if (x == null || y == null)
                return ReferenceEquals(x, y);
            return x.ID == y.ID;
        }

        /// <summary>
        /// 更新行的营销图
        /// </summary>
        public static void SetMartetImages(CommonModel[] images, AliProductItem item)
        {
            // A null row is ignored, and a null array becomes an empty collection. ToList copies
            // the array into a new list, so later changes to the array do not show in the row.
            if (item != null)
                item.MarketImages = new ReadOnlyCollection<CommonModel>((images ?? new CommonModel[0]).ToList());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Reading the event into a local first means a handler removed between the check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return this.Subject;
        }
    }
}
