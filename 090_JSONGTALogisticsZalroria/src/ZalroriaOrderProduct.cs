/*
 * Holds one product line of a logistics order for data binding: a PropertyChanged notification for
 * each property, and IDataErrorInfo validation of the fields needed for a customs declaration. The
 * constructor copies a LogisticsProduct2 through the public setters and turns missing declared
 * weight and value into 0. Error runs the indexer over five fixed columns, so any edit a binding
 * reports through PropertyChanged can be revalidated by column name. The same file declares the
 * UnitCode and CurrencyCode enums, whose Display names give the unit code or the Chinese currency
 * name, and the EqualsComparer delegate.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA;

namespace JSON.GTA.Logistics.Zalroria
{
    /// <summary>
    /// 订单产品信息
    /// </summary>
    public class ZalroriaOrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 属性定义

        // 产品分销信息
        private String _distribution;

        /// <summary>
        /// 产品分销信息，如颜色、型号等
        /// </summary>
        public String Distribution
        {
            get { return _distribution; }
            set
            {
                // Every setter follows the same rule: it stores and notifies only when the new
                // value differs. Assigning an equal string, for example "red" over "red", raises
                // no event.
                if (_distribution != value)
                {
                    _distribution = value;
                    this.OnPropertyChanged("Distribution");
                }
            }
        }

        // 产品重量（KG）
        private Double? _weight;

        /// <summary>
        /// 产品重量（KG）
        /// </summary>
        public Double? Weight
        {
            get { return _weight; }
            set
            {
                // Comparison of the nullable weight is lifted: null to 2.5 counts as a change and
                // raises the event, while null to null does not.
                if (_weight != value)
                {
                    _weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }

        // 产品编码
        private String _productID;

        /// <summary>
        /// 产品编码
        /// </summary>
        public String ProductID
        {
            get { return _productID; }
            set
            {
                if (_productID != value)
                {
                    _productID = value;
                    this.OnPropertyChanged("ProductID");
                }
            }
        }


        // 产品名称
        private String _productName;

        /// <summary>
        /// 产品名称
        /// </summary>
        public String ProductName
        {
            get { return _productName; }
            set
            {
                if (_productName != value)
                {
                    _productName = value;
                    this.OnPropertyChanged("ProductName");
                }
            }
        }

        // 产品销售链接
        private String _productUrl;

        /// <summary>
        /// 产品链接
        /// </summary>
        public String ProductUrl
        {
            get { return _productUrl; }
            set
            {
                if (_productUrl != value)
                {
                    _productUrl = value;
                    this.OnPropertyChanged("ProductUrl");
                }
            }
        }

        // 产品图片链接
        private String _productImage;

        /// <summary>
        /// 产品图片
        /// </summary>
        public String ProductImage
        {
            get { return _productImage; }
            set
            {
                if (_productImage != value)
                {
                    _productImage = value;
                    this.OnPropertyChanged("ProductImage");
                }
            }
        }

        // 产品卖家商家编码
        private String _itemCode;

        /// <summary>
        /// 产品卖家商家编码
        /// </summary>
        public String ItemCode
        {
            get { return _itemCode; }
            set
            {
                if (_itemCode != value)
                {
                    _itemCode = value;
                    this.OnPropertyChanged("ItemCode");
                }
            }
        }



        private String _pkgCnName;

        /// <summary>
        /// 申报中文品名
        /// </summary>
        public String PkgCnName
        {
            get { return _pkgCnName; }
            set
            {
                if (_pkgCnName != value)
                {
                    _pkgCnName = value;
                    this.OnPropertyChanged("PkgCnName");
                }
            }
        }
		
		/// <summary>
		/// The quantity is checked by the indexer, which accepts only 1 through 999999.
		/// </summary>
		private Int32 _num;
        /// <summary>
        /// 数量
        /// </summary>
        public Int32 Num
        {
            get { return _num; }
            set
            {
                if (_num != value)
                {
                    _num = value;
                    this.OnPropertyChanged("Num");
                }
            }
        }

        /// <summary>
        /// The unit price must be above zero to pass validation, so the 0 the constructor sets for
        /// a missing declared value is reported as an error.
        /// </summary>
        private Double unitPrice;
        /// <summary>
        /// 单价
        /// </summary>
        public Double UnitPrice
        {
            get { return unitPrice; }
            set
            {
                if (unitPrice != value)
                {
                    unitPrice = value;
                    this.OnPropertyChanged("UnitPrice");
                }
            }

        }
        /// <summary>
        /// The customs code is neither validated by the indexer nor set by the constructor, so it
        /// stays null until assigned.
        /// </summary>
        private String _haikwanCode;
        /// <summary>
        /// 海关编码
        /// </summary>
        public String HaikwanCode
        {
            get { return _haikwanCode; }
            set
            {
                if (_haikwanCode != value)
                {
                    _haikwanCode = value;
                    this.OnPropertyChanged("HaikwanCode");
                }
            }
        }

        #endregion

        #region 接口实现

        /// <summary>
        /// The attribute keeps the subscriber list out of serialization that honours
        /// NonSerializedAttribute, so serializing a product does not drag its listeners along.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// On Property changed event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Explicit add and remove route subscriptions to the backing field above, which
            // OnPropertyChanged then invokes directly.
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Property changed call back action, used to send notification when property value has changed.
        /// </summary>
        /// <param name="propertyName">Current property name</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null and the call is skipped, so setters used
            // before anyone binds still work.
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }



        /// <summary>
        /// The English declared name is required by the indexer; null, empty or whitespace-only
        /// text fails.
        /// </summary>
        private String _pkgEnName;
        /// <summary>
        /// 申报英文品名
        /// </summary>
        public String PkgEnName
        {
            get { return _pkgEnName; }
            set
            {
                if (_pkgEnName != value)
                {
                    _pkgEnName = value;
                    this.OnPropertyChanged("PkgEnName");
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="logisticsProduct"></param>
        public ZalroriaOrderProduct(LogisticsProduct2 logisticsProduct)
        {
         // The argument must not be null; its first member access would throw
         // NullReferenceException. Values pass through the setters, but no handler can be attached
         // yet, so no events are delivered during construction.
         this.ProductID=logisticsProduct.ProductId;
         this.ProductName=logisticsProduct.Title;
         this.PkgCnName=logisticsProduct.TradeNameCn;
         this.PkgEnName=logisticsProduct.TradeNameEn;
         this.Num=logisticsProduct.Quantity;
         this.ItemCode = logisticsProduct.SkuCode;
         this.Distribution = logisticsProduct.SkuProperties;
         // A null declared weight becomes 0, so after construction Weight is never null. A value
         // of 1.2 is copied unchanged.
         this.Weight = logisticsProduct.DeclareWeight == null ? 0 : logisticsProduct.DeclareWeight;
         this.ProductUrl = logisticsProduct.ProductUrl;
         this.ProductImage = logisticsProduct.ImageUri;
         // A missing declared value becomes 0, which the UnitPrice rule then reports as "单价必须大于零"
         // until the price is edited.
         if (logisticsProduct.DeclareValue != null)
         {
             this.UnitPrice = logisticsProduct.DeclareValue.Value;
         }
         else
         {
             this.UnitPrice = 0;
         }
        }


        #region IDataErrorInfo 成员
        /// <summary>
        /// 汇总错误信息
        /// </summary>
        public string Error
        {
            get
            {
                // Messages are gathered in a fixed order and blank ones are dropped. With an empty
                // English name and Num of 0, the result is two lines joined by
                // Environment.NewLine. Weight, Distribution, URLs and HaikwanCode are never part
                // of it.
                return string.Join(Environment.NewLine, new string[] { this["PkgEnName"], this["PkgCnName"], this["Num"], this["UnitPrice"], this["ItemCode"] }.Where(e => !string.IsNullOrWhiteSpace(e)));

            }
        }

        /// <summary>
        /// 错误字典属性
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Column names match exactly, so a name that differs only in case falls through to
                // default and reports no error.
                switch (columnName)
                {
                    case "PkgEnName":
                        if (string.IsNullOrWhiteSpace(this.PkgEnName))
                            return "英文品名不能为空";
                        break;
                    case "PkgCnName":
                        if (string.IsNullOrWhiteSpace(this.PkgCnName))
                            return "中文品名不能为空";
                        break;
                    case "Num":
                        // Both ends are excluded: 0 and 1000000 are rejected, while 1 and 999999
                        // pass.
                        if (this.Num <= 0 ||
                            this.Num >= 1000000)
                            return "数量必须大于0并且小于1000000";
                        break;
                    case "UnitPrice":
                        // Only the sign is checked; any positive price, however small, such as
                        // 0.01, passes.
                        if (this.UnitPrice <= 0)
                            return "单价必须大于零";
                        break;
                    case "ItemCode":
                        if (string.IsNullOrWhiteSpace(this.ItemCode))
                            return "商家编码不能为空!";
                        break;
                    //默认返回错误为 空
                    default:
                        break;
                }
                // An empty string is the IDataErrorInfo signal for no error. Error relies on this
                // to drop columns that pass.
                return string.Empty;
            }
        }
        #endregion

        #endregion
    }

    #region 枚举申报单位

    /// <summary>
    /// 申报单位
    /// </summary>
    public enum UnitCode
    {
        /// <summary>
        /// MTR
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "MTR")]
        米,
        /// <summary>
        /// DZN
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "DZN")]
        打,

        /// <summary>
        /// 公斤
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = " KG")]
        公斤,

        /// <summary>
        /// 件（单件）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "PCE")]
        件,

        /// <summary>
        /// 套（多件一组）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "SET")]
        套,

        /// <summary>
        /// 双（一双）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "PR")]
        双,

        /// <summary>
        /// 单个
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "EA")]
        单个,

        /// <summary>
        /// 箱
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "BOX")]
        箱,

    }
    /// <summary>
    /// This is the shape of a two-argument equality test for values of one type, returning true
    /// when the caller counts them as equal.
    /// </summary>
    public delegate Boolean EqualsComparer<T>(T x, T y);
    #endregion
    #region 枚举币种
    /// <summary>
    /// 币种
    /// </summary>
    public enum CurrencyCode
    {
        /// <summary>
        /// 人民币
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "人民币")]
        CNY,

        /// <summary>
        /// 港币
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "港币")]
        HKD,

        /// <summary>
        /// 美元
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "美元")]
        USD,

        /// <summary>
        /// 新台币
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "新台币")]
        NTD,

        /// <summary>
        /// 卢布
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "卢布")]
        RUB,

        /// <summary>
        /// 欧元
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "欧元")]
        EUR,

        /// <summary>
        /// 澳门元
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "澳门元")]
        MOP,

        /// <summary>
        /// 新元
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "新元")]
        SGD,

        /// <summary>
        /// 日元
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "日元")]
        JPY,

        /// <summary>
        /// 韩元
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "韩元")]
        KRW,

        /// <summary>
        /// 马币
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "马币")]
        MYR,

        /// <summary>
        /// 越南盾
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "越南盾")]
        VND,

        /// <summary>
        /// 泰铢
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "泰铢")]
        THB,

        /// <summary>
        /// 澳大利亚元
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "澳大利亚元")]
        AUD,

        /// <summary>
        /// 图格里克
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "图格里克")]
        MNT,


    }
    #endregion
}
