/*
 * Holds one product line of an Order as bindable, validated fields, initialised from a
 * LogisticsProduct2. The constructor loads the unit list, cleans the names, fills quantity, weight
 * and price with fallbacks, and only then links the owning order, so the initial assignments do
 * not trigger recalculation. After that, any change to quantity, weight or price calls
 * OwnerOrder.UpdatePrice, so the order's totals follow its products. Name changes also overwrite
 * the category fields, and IDataErrorInfo checks quantity, producing area and both names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.ChinaPostInformation.Properties;
namespace JSON.GTA.Logistics.ChinaPostInformation
{
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 各种属性变动通知
        /// <summary>
        /// Holds the subscribed handlers. The attribute keeps them out of field-based
        /// serialization, which is why the event uses explicit accessors over this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private string _productNameCN;
        private ObservableCollection<string> _units;
        private string _mobile;
        private string _cargo_Serial;
        private string _unit;
        private string _productNameEN;
        private int _productQantity;
        private string _productCateCN;
        private string _productCateEN;
        private string _productId;
        private string _producingArea;
        private double _productWeight;
        private double _productPrice;
        private string _productSku;

        /// <summary>
        /// productID is supplied by Order.reset. OwnerOrder must be assigned after quantity, weight
        /// and price: those setters call UpdatePrice once OwnerOrder is set, and at this point the
        /// order's ContainProduct does not yet include this item.
        /// </summary>
        public OrderProduct(LogisticsProduct2 product, Order order, string productID)
        {
            // Any exception while loading the unit list or reading its entry is swallowed, leaving
            // Units or Unit null; the rest of the constructor still runs.
            try
            {
                Units = new ObservableCollection<string>(Helper.GetConfigPath_Units());
                // Defaults to the entry at index 6, so the loaded list needs at least seven units
                // for a default unit to be set.
                Unit = Units[6];
               
            }
            catch
            {
            }
            // Names pass through Helper.ReplaceSpecialString, and their setters copy the result
            // into ProductCateCN and ProductCateEN.
            ProductNameCN = Helper.ReplaceSpecialString(product.TradeNameCn);
            ProductNameEN = Helper.ReplaceSpecialString(product.TradeNameEn);
            ProductQantity = product.Quantity;
            // A declared weight whose text form is blank falls back to 0.1, and a blank declared
            // value falls back to 2.0. Otherwise each is converted to double.
            ProductWeight = string.IsNullOrWhiteSpace(product.DeclareWeight.ToString()) ? 0.1 : Convert.ToDouble(product.DeclareWeight);//判断商品中包件的物品重量和价格是否存在，不存在的话使用默认值
            ProductPrice = string.IsNullOrWhiteSpace(product.DeclareValue.ToString()) ? 2.0 : Convert.ToDouble(product.DeclareValue);
            // Every product starts with producing area "China", which passes the 16-character
            // rule.
            ProducingArea = "China";
            ProductId = productID;
            OwnerOrder = order;
            ProductSku = product.SkuCode;
            Cargo_Serial = string.Empty;
            Mobile = string.Empty;
        }
        /// <summary>
        /// Back-reference to the containing order. It is null until the constructor's last steps,
        /// which keeps the initial setters from recalculating totals.
        /// </summary>
        public Order OwnerOrder
        {
            get;
            private set;
        }
        public string ProductNameCN
        {
            get
            {
                return _productNameCN;
            }
            set
            {
                if (_productNameCN != value)
                {
                    _productNameCN = value;
                    OnPropertyChanged("ProductNameCN");
                    // The category follows the Chinese name on every name change, overwriting any
                    // category set earlier.
                    ProductCateCN = value;

                }
            }
        }
        public ObservableCollection<string> Units
        {
            get
            {
                return _units;
            }
            set
            {
                if (_units != value)
                {
                    _units = value;
                    OnPropertyChanged("Units");
                }
            }
        }
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                if (_mobile != value)
                {
                    _mobile = value;
                    OnPropertyChanged("Mobile");
                    // This assignment re-enters the setter, which finds the field already equal
                    // and returns, so only one notification is raised.
                    Mobile = value;
                }
            }
        }
        public string Cargo_Serial
        {
            get
            {
                return _cargo_Serial;
            }
            set
            {
                if (_cargo_Serial != value)
                {
                    _cargo_Serial = value;
                    OnPropertyChanged("Cargo_Serial");
                    // Same re-entry as in Mobile: the nested call sees an equal value and does
                    // nothing.
                    Cargo_Serial = value;
                }
            }
        }
        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    OnPropertyChanged("Unit");
                    // Same re-entry as in Mobile: the nested call sees an equal value and does
                    // nothing.
                    Unit = value;
                }
            }
        }
        public string ProductNameEN
        {
            get
            {
                return _productNameEN;
            }
            set
            {
                if (_productNameEN != value)
                {
                    _productNameEN = value;
                    OnPropertyChanged("ProductNameEN");
                    // The English category likewise follows the English name on every change.
                    ProductCateEN = value;
                }
            }
        }
        /// <summary>
        /// After notifying, the quantity, weight and price setters each ask the owning order to
        /// recompute its totals, provided OwnerOrder is set.
        /// </summary>
        public int ProductQantity
        {
            get
            {
                return _productQantity;
            }
            set
            {
                if (_productQantity != value)
                {
                    _productQantity = value;
                    OnPropertyChanged("ProductQantity");
                    //更具修改过的商品的价格和重量重新计算订单的价格和重量
                    if (OwnerOrder != null)
                    {
                        // Example: raising the quantity from 1 to 3 on a product priced 2.0 adds
                        // 4.0 to the raw value sum that the order passes to its declare settings.
                        OwnerOrder.UpdatePrice();
                    }
                }
            }
        }
        public string ProductCateCN
        {
            get
            {
                return _productCateCN;
            }
            set
            {
                if (_productCateCN != value)
                {
                    _productCateCN = value;
                    OnPropertyChanged("ProductCateCN");
                }
            }
        }
        public string ProductCateEN
        {
            get
            {
                return _productCateEN;
            }
            set
            {
                if (_productCateEN != value)
                {
                    _productCateEN = value;
                    OnPropertyChanged("ProductCateEN");
                }
            }
        }
        public string ProductId
        {
            get
            {
                return _productId;
            }
            set
            {
                if (_productId != value)
                {
                    _productId = value;
                    OnPropertyChanged("ProductId");
                }
            }
        }
        public string ProducingArea
        {
            get
            {
                return _producingArea;
            }
            set
            {
                if (_producingArea != value)
                {
                    _producingArea = value;
                    OnPropertyChanged("ProducingArea");
                }
            }
        }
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
                    //更具修改过的商品的价格和重量重新计算订单的价格和重量
                    if (OwnerOrder != null)
                    {
                        // A weight change recomputes both the order's value and weight, since
                        // UpdatePrice always refreshes both.
                        OwnerOrder.UpdatePrice();
                    }
                }
            }
        }
        public double ProductPrice
        {
            get
            {
                return _productPrice;
            }
            set
            {
                if (_productPrice != value)
                {
                    _productPrice = value;
                    OnPropertyChanged("ProductPrice");
                    //更具修改过的商品的价格和重量重新计算订单的价格和重量
                    if (OwnerOrder != null)
                    {
                        OwnerOrder.UpdatePrice();
                    }
                }
            }
        }
        public string ProductSku
        {
            get
            {
                return _productSku;
            }
            set
            {
                if (_productSku != value)
                {
                    _productSku = value;
                    OnPropertyChanged("ProductSku");
                }
            }
        }

        #region 数据验证
        /// <summary>
        /// Joins the non-empty messages for quantity, producing area and both names with newlines.
        /// The result is empty when all pass.
        /// </summary>
        public string Error
        {
            get
            {
                var list = new List<string> {
                    this["ProductQantity"],
                    this["ProducingArea"],
                    this["ProductNameCN"],
                    this["ProductNameEN"]
                };
                return string.Join(Environment.NewLine, list.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 属性索引器验证参数
        /// </summary>
        public string this[string columnName]
        {
            // Quantity must be positive. Producing area is required and at most 16 characters.
            // Each name is required, at most 60 characters, and must pass Helper.VerifySpecialStr.
            // Rules are tried in that order, so only the first failing message for a field is
            // returned.
            get
            {
                string result = string.Empty;
                switch (columnName)
                {
                    case "ProductQantity":
                        // Zero and negative quantities both fail.
                        if (this.ProductQantity <= 0)
                        {
                            result = Properties.Resources.ValueNotNull;
                        }
                        break;
                    case "ProducingArea":
                        if (string.IsNullOrWhiteSpace(this.ProducingArea))
                        {
                            result = Properties.Resources.ProducingAreaNouNull;
                        }
                        else if (this.ProducingArea.Length > 16)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        break;
                    case "ProductNameCN":
                        if (string.IsNullOrWhiteSpace(this.ProductNameCN))
                        {
                            result = Resources.ProductNameCnNotNull;
                        }
                        else if (this.ProductNameCN.Length > 60)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        else if (!Helper.VerifySpecialStr(this.ProductNameCN))
                        {
                            result = Properties.Resources.VerifySpecial;
                        }
                        break;
                    case "ProductNameEN":
                        if (string.IsNullOrWhiteSpace(this.ProductNameEN))
                        {
                            result = Resources.ProductNameEnNotNull;
                        }
                        else if (this.ProductNameEN.Length > 60)
                        {
                            result = Properties.Resources.OverLength;
                        }
                        else if (!Helper.VerifySpecialStr(this.ProductNameEN))
                        {
                            result = Properties.Resources.VerifySpecial;
                        }
                        break;
                }
                return result;
            }
        }
        #endregion
    }
}
