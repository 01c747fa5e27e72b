using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using JSON.GTA.Utilities;

namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// Declared goods line of a shipment. It can be persisted as JSON, and it reports its own
    /// errors through IDataErrorInfo.
    /// </summary>
    [DataContract]
    public class DeclareProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// isCurrentOrder is stored as given and is not checked here.
        /// </summary>
        public DeclareProduct(long productId, bool isCurrentOrder)
        {
            this.ProductId = productId;
            this.IsCurrentOrder = isCurrentOrder;
        }

        public DeclareProduct()
        {

        }

        /// <summary>
        /// 商品ID
        /// </summary>
        [DataMember]
        public long ProductId { get; set; }

        /// <summary>
        /// 是否当前订单（当前订单在 AliProductsMapping 表有记录）
        /// </summary>
        [DataMember]
        public bool IsCurrentOrder { get; set; }

        /// <summary>
        /// The DataMember attribute is on the backing field, so the category text is serialized
        /// through the field rather than through the property.
        /// </summary>
        [DataMember]
        string _categoryCnDesc;

        /// <summary>
        /// 类目中文描述
        /// </summary>
        public string CategoryCnDesc
        {
            get
            {
                return _categoryCnDesc;
            }
            set
            {
                if (_categoryCnDesc != value)
                {
                    _categoryCnDesc = value;
                    OnPropertyChanged("CategoryCnDesc");
                }
            }
        }

        [DataMember]
        string _categoryEnDesc;

        /// <summary>
        /// 类目英文描述
        /// </summary>
        public string CategoryEnDesc
        {
            get
            {
                return _categoryEnDesc;
            }
            set
            {
                if (_categoryEnDesc != value)
                {
                    _categoryEnDesc = value;
                    OnPropertyChanged("CategoryEnDesc");
                }
            }
        }

        [DataMember]
        int _productNum;

        /// <summary>
        /// 商品数量
        /// </summary>
        [DataMember]
        public int ProductNum
        {
            get
            {
                return _productNum;
            }
            set
            {
                if (_productNum != value)
                {
                    _productNum = value;
                    OnPropertyChanged("ProductNum");
                }
            }
        }

        /// <summary>
        /// Declared price per unit, not per line; the valid range checked below is 0.01 to 10000.
        /// </summary>
        double _productDeclareAmount;

        /// <summary>
        /// 商品申报单价
        /// </summary>
        [DataMember]
        public double ProductDeclareAmount
        {
            get
            {
                return _productDeclareAmount;
            }
            set
            {
                if (_productDeclareAmount != value)
                {
                    _productDeclareAmount = value;
                    OnPropertyChanged("ProductDeclareAmount");
                }
            }
        }

        double _productWeight;

        /// <summary>
        /// 产品单位重量，单位：KG
        /// </summary>
        [DataMember]
        public double ProductWeight
        {
            get
            {
                return _productWeight;
            }
            set
            {
                if (_productWeight != value)
                {
                    _productWeight = value;
                    OnPropertyChanged("ProductWeight");
                }
            }
        }

        bool _isContainsBattery;

        /// <summary>
        /// 是否含有电池
        /// </summary>
        [DataMember]
        public bool IsContainsBattery
        {
            get
            {
                return _isContainsBattery;
            }
            set
            {
                if (_isContainsBattery != value)
                {
                    _isContainsBattery = value;
                    OnPropertyChanged("IsContainsBattery");
                }
            }
        }

        string _hsCode;

        /// <summary>
        /// HS编码
        /// </summary>
        [DataMember]
        public string HsCode
        {
            get
            {
                return _hsCode;
            }
            set
            {
                if (_hsCode != value)
                {
                    _hsCode = value;
                    OnPropertyChanged("HsCode");
                }
            }
        }

        /// <summary>
        /// The handler field is excluded from serialization, so subscribers are never written out
        /// with the data.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        /// <summary>
        /// 子订单Id
        /// </summary>
        [DataMember]
        public long? ChildId { get; set; }

        [DataMember]
        public string ImageUrl { get; set; }

        [DataMember]
        public string StoreCode { get; set; }

        /// <summary>
        /// 含液体
        /// </summary>
        [DataMember]
        public bool IsAneroidMarkup { get; set; }

        /// <summary>
        /// 纯电池
        /// </summary>
        [DataMember]
        public bool IsOnlyBattery { get; set; }

        /// <summary>
        /// 易碎
        /// </summary>
        [DataMember]
        public bool IsBreakable { get; set; }

        /// <summary>
        /// 含特货
        /// </summary>
        [DataMember]
        public bool ContainsSpecialGoods { get; set; }

        /// <summary>
        /// 订单商品原来的商品ID（商品被重新发布前的ID）
        /// </summary>
        [DataMember]
        public long OldProductId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Both null and an empty array give null rather than "[]", so callers must treat null as
        /// "no products".
        /// </summary>
        public static string Serialize(DeclareProduct[] products)
        {
            if (products == null || products.Length == 0)
            {
                return null;
            }
            return SerializeHelper.Serialize(products, SerializeType.Json);
        }

        /// <summary>
        /// Blank or whitespace input gives null, not an empty array.
        /// </summary>
        public static DeclareProduct[] Deserialize(string jsonString)
        {
            if (!string.IsNullOrWhiteSpace(jsonString))
            {
                return SerializeHelper.DeserializeString<DeclareProduct[]>(jsonString, SerializeType.Json);
            }
            return null;
        }

        #region IDataErrorInfo

        /// <summary>
        /// Joins every non-blank field error with a newline; an empty string means the item is
        /// valid. HsCode and IsContainsBattery are not validated.
        /// </summary>
        public string Error
        {
            get
            {
                string[] errors = {
                                      this["CategoryEnDesc"],
                                      this["CategoryCnDesc"],
                                      this["ProductNum"],
                                      this["ProductDeclareAmount"],
                                      this["ProductWeight"]
                                  };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Column names not listed here always return an empty string, meaning "no error".
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "CategoryEnDesc":
                        if (string.IsNullOrWhiteSpace(CategoryEnDesc))
                        {
                            return "英文申报品名不能为空";
                        }
                        // Length is checked only after the blank test, so a null value never
                        // reaches .Length.
                        if (CategoryEnDesc.Length > 60)
                        {
                            return "英文申报品名不能超过60个字符";
                        }
                        break;

                    case "CategoryCnDesc":
                        if (string.IsNullOrWhiteSpace(CategoryCnDesc))
                        {
                            return "中文申报品名不能为空";
                        }
                        if (CategoryCnDesc.Length > 20)
                        {
                            return "中文申报品名不能超过20个字符";
                        }
                        break;

                    case "ProductNum":
                        // Valid quantities are 1 to 999 inclusive; 0 and 1000 both fail.
                        if (ProductNum < 1 || ProductNum > 999)
                        {
                            return "申报数量应在1到999之间";
                        }
                        break;

                    case "ProductDeclareAmount":
                        if (ProductDeclareAmount < 0.01 || ProductDeclareAmount > 10000)
                        {
                            return "申报金额应在0.01到10000之间";
                        }
                        break;

                    case "ProductWeight":
                        // Unit weight in kilograms must be between 0.001 and 15.
                        if (ProductWeight < 0.001 || ProductWeight > 15)
                        {
                            return "单件重量应在0.001到15千克之间";
                        }
                        break;
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
