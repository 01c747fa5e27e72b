/*
 * Backs one order product row in one of two modes. In edit mode (_isNew false) it wraps an
 * existing AliOrderProduct. In add mode (_isNew true) it starts from an order and a catalog
 * product. Both constructors seed the fields and a one-item SKU list, then start an asynchronous
 * SKU load whose callback replaces SkuList and picks SelectedSku again. Validation runs through
 * the IDataErrorInfo indexer and Error. Save writes edits back and persists them in edit mode,
 * GetOrderProduct builds a new product in add mode, and each throws if called in the other mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.ViewModel
{
    internal class AliOrderProductViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 字段

        private readonly JSON.GTA.Entity.OnlineShop _currentShop;
        /// <summary>
        /// Fixes the mode for the object's life: when true only _product is set, when false only
        /// _orderProduct is set, and the methods branch on it to pick which one to read.
        /// </summary>
        private readonly bool _isNew;
        private readonly AliOrderProduct _orderProduct;
        /// <summary>
        /// Set only in edit mode. It keeps the SKU stored on the order product so the loaded list
        /// can be given it back when no loaded SKU matches it.
        /// </summary>
        private readonly AliOrderProductSkuProperty _defaultSku;
        private readonly AliProduct _product;
        /// <summary>
        /// Keeps the handler delegates, and so the subscribers, out of binary serialization of the
        /// view model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private AliOrder _selectedOrder;
        private string _name;
        private int _quantity;
        private double _price;
        private string _remark;
        private AliOrderProductSkuProperty _selectedSku;
        private AliOrderProductSkuProperty[] _skuList;
        private bool _isSkuLoading;

        #endregion 字段

        #region 构造

        /// <summary>
        /// Both public constructor chains run this first, so a null shop is rejected before any
        /// other field is assigned.
        /// </summary>
        private AliOrderProductViewModel(JSON.GTA.Entity.OnlineShop currentShop, bool isNew)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            _currentShop = currentShop;
            _isNew = isNew;
        }

        /// <summary>
        /// The initializer reads orderProduct.OwnShop, so a null orderProduct fails with
        /// NullReferenceException before the shop check runs.
        /// </summary>
        public AliOrderProductViewModel(AliOrderProduct orderProduct)
            : this(orderProduct.OwnShop, false)
        {
            _orderProduct = orderProduct;

            // These assignments go through the property setters, so they raise PropertyChanged;
            // nobody can be subscribed yet.
            Name = _orderProduct.ProductName;
            Quantity = _orderProduct.Quantity;
            Unit = _orderProduct.ProductUnit;
            LotNum = _orderProduct.LotNum;
            Price = (double)_orderProduct.ProductUnitPrice;
            Remark = _orderProduct.Remark;

            // Because _isNew is false, the SelectedSku setter leaves Price alone. SelectedSku and
            // _defaultSku point to one instance built from the stored SKU text.
            SelectedSku = _defaultSku = new AliOrderProductSkuProperty(_orderProduct.ProductImageUrl, Price, _orderProduct.StoreCode, _orderProduct.AnalyzeSku);
            // A one-item list means the current selection is present in SkuList before the load
            // completes.
            SkuList = new[] { SelectedSku };
            AsyncLoadProductSku();
        }

        public AliOrderProductViewModel(AliOrder order, AliProduct product)
            : this(order.CurrentShop, true)
        {
            _product = product;

            // A merged order offers its child orders to choose from; otherwise the order itself is
            // the only choice.
            if (order.MergeFlag)
            {
                OrderList = order.ChildOrders;
            }
            else
            {
                OrderList = new[] { order };
            }

            // First throws if the merged order has no child orders.
            SelectedOrder = OrderList.First();
            Name = _product.Subject;
            Quantity = 1;

            // Products sold by the lot use unit "lot" with the product's lot size. Otherwise the
            // unit's English name is looked up by UnitID, falling back to "piece", and LotNum is
            // 1.
            if (_product.PackageType)
            {
                Unit = "lot";
                LotNum = (int)_product.LotNum;
            }
            else
            {
                var unit = BLL.UnitBLL.Instance.Units.FirstOrDefault(p => p.Id == _product.UnitID);

                if (unit == null)
                {
                    Unit = "piece";
                }
                else
                {
                    Unit = unit.EnName;
                }

                LotNum = 1;
            }

            Price = product.ProductPrice;
            // The placeholder has no properties and no _defaultSku is kept in add mode, so the
            // load callback replaces it with the first loaded SKU. The setter also copies its
            // price, which equals the product price just set.
            SelectedSku = new AliOrderProductSkuProperty(
                _product.Image,
                Price,
                product.SkuCode,
                null);

            SkuList = new[] { SelectedSku };
            AsyncLoadProductSku();
        }

        /// <summary>
        /// Add mode, as AddOrderProduct builds its rows: isReplace marks a row that replaces an
        /// order product (the dialog hands it back) instead of being added to the order.
        /// </summary>
        public AliOrderProductViewModel(AliOrder order, AliProduct product, bool isReplace)
            : this(order, product)
        {
            IsReplace = isReplace;
        }

        #endregion 构造

        #region 公共方法

        /// <summary>
        /// Marks loading, then runs GetProductSkuPropertyList with the shop and product id through
        /// ThreadProxy, which hands the outcome to LoadProductSkuCallback.
        /// </summary>
        public void AsyncLoadProductSku()
        {
            IsSkuLoading = true;
            ThreadProxy.Execute(
                BLL.Product.GetProductSkuPropertyList,
                _currentShop, GetProductId(),
                LoadProductSkuCallback);
        }

        #endregion 公共方法

        #region 私有方法

        /// <summary>
        /// Edit mode uses the order product's ProductID. Add mode uses the catalog ProductId, or -1
        /// when the product has none.
        /// </summary>
        private long GetProductId()
        {
            if (_isNew)
            {
                if (_product.ProductId != null)
                {
                    return _product.ProductId.Value;
                }

                return -1;
            }
            else
            {
                return _orderProduct.ProductID;
            }
        }

        private void LoadProductSkuCallback(ThreadProxyCallbackResult obj)
        {
            // Cleared before the error check, so a failed load also ends the loading state.
            IsSkuLoading = false;
            if (obj.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            // A result that is not an IList<AliProductSkuPrice> leaves SkuList and SelectedSku as
            // they were.
            var productSkuList = obj.Result as IList<AliProductSkuPrice>;

            if (productSkuList != null)
            {
                try
                {
                    var skuPropertyList = new List<AliOrderProductSkuProperty>();

                    for (int i = 0; i < productSkuList.Count; i++)
                    {
                        // Each SKU starts from the product image, and the last of its properties
                        // that has a CustomImage overrides it. For example, Color with a custom
                        // image plus Size without one gives the Color image.
                        string imageUri = _isNew ? _product.Image : _orderProduct.ProductImageUrl;
                        var skuEntityArray = new SkuEntity[productSkuList[i].SkuPropertyList.Count];

                        for (int j = 0; j < productSkuList[i].SkuPropertyList.Count; j++)
                        {
                            if (productSkuList[i].SkuPropertyList[j].CustomImage != null)
                            {
                                imageUri = productSkuList[i].SkuPropertyList[j].CustomImage.ImageUri;
                            }

                            // order numbers the properties from 1 in their loaded sequence.
                            skuEntityArray[j] = new SkuEntity()
                            {
                                order = j + 1,
                                Pid = productSkuList[i].SkuPropertyList[j].AttrId,
                                PName = productSkuList[i].SkuPropertyList[j].GetAttrNameCn(),
                                PValueId = productSkuList[i].SkuPropertyList[j].AttrValueId,
                                PValue = productSkuList[i].SkuPropertyList[j].GetAttrValueNameCn(),
                                SelfDefineValue = productSkuList[i].SkuPropertyList[j].CustomAttrValue,
                                showType = productSkuList[i].SkuPropertyList[j].Attr.SkuStyleValue,
                            };
                        }

                        skuPropertyList.Add(new AliOrderProductSkuProperty(imageUri, productSkuList[i].SkuPrice, productSkuList[i].SkuCode, skuEntityArray));
                    }

                    if (_defaultSku != null)
                    {
                        // In edit mode, if no loaded SKU has the same Pid/PValueId pairs as the
                        // stored one, the stored SKU is put first so the current choice stays
                        // selectable.
                        if (!skuPropertyList.Contains(item => item.CompareTo(_defaultSku) == 0))
                        {
                            skuPropertyList.Insert(0, _defaultSku);
                        }
                    }

                    if (_isNew)
                    {
                        // Add mode takes the first loaded SKU; the setter also makes its price the
                        // row price.
                        SelectedSku = skuPropertyList.First();
                    }
                    else
                    {
                        // The loaded entry equal by ids to the current selection replaces it. When
                        // the stored SKU was inserted above, that is _defaultSku itself. Price is
                        // not touched in edit mode.
                        var foundSku = skuPropertyList.FirstOrDefault(s => s.CompareTo(SelectedSku) == 0);
                        SelectedSku = foundSku;
                    }

                    SkuList = skuPropertyList.ToArray();
                }
                catch
                {
                }
            }
        }

        #endregion 私有方法

        #region INotifyPropertyChanged

        /// <summary>
        /// Explicit accessors store the handlers in the NonSerialized field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged

        #region 属性（IDataErrorInfo）

        public bool IsReplace
        {
            get;
            private set;
        }

        private bool _isWaiting;

        /// <summary>The window's busy state while a save runs.</summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;

        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// Set only in add mode; it stays null in edit mode.
        /// </summary>
        public AliOrder[] OrderList
        {
            get;
            private set;
        }

        public AliOrder SelectedOrder
        {
            get
            {
                return _selectedOrder;
            }
            set
            {
                if (!object.ReferenceEquals(_selectedOrder, value))
                {
                    _selectedOrder = value;
                    OnPropertyChanged("SelectedOrder");
                }
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                // TotalPrice is derived from Quantity, so its change is announced too. The same
                // applies to the Price setter.
                if (_quantity != value)
                {
                    _quantity = value;
                    OnPropertyChanged("Quantity");
                    OnPropertyChanged("TotalPrice");
                }
            }
        }

        public string Unit
        {
            get;
            private set;
        }

        public int LotNum
        {
            get;
            private set;
        }

        /// <summary>
        /// Computed from Unit and LotNum, which are set only in the constructors, so no change
        /// notification is raised for it.
        /// </summary>
        public string DisplayUnit
        {
            get
            {
                return AliOrderProduct.GetDisplayUnit(Unit, LotNum);
            }
        }

        public double Price
        {
            get
            {
                return _price;
            }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    OnPropertyChanged("Price");
                    OnPropertyChanged("TotalPrice");
                }
            }
        }

        public double TotalPrice
        {
            get
            {
                // Rounded to two decimals, e.g. Price 1.333 and Quantity 3 give 3.999, shown as 4.
                return Math.Round(Price * Quantity, 2);
            }
        }

        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }

        public string ImageUri
        {
            get
            {
                // Follows the selected SKU's image and is null when no SKU is selected. No change
                // notification is raised for it.
                if (SelectedSku != null)
                {
                    return SelectedSku.ImageUri;
                }

                return null;
            }
        }

        public AliOrderProductSkuProperty SelectedSku
        {
            get
            {
                return _selectedSku;
            }
            set
            {
                if (!object.ReferenceEquals(_selectedSku, value))
                {
                    _selectedSku = value;
                    OnPropertyChanged("SelectedSku");

                    // Add mode only: picking a SKU adopts its price, overwriting any price already
                    // typed. Edit mode keeps the stored price.
                    if (_isNew && value != null)
                    {
                        Price = value.Price;
                    }
                }
            }
        }

        public AliOrderProductSkuProperty[] SkuList
        {
            get
            {
                return _skuList;
            }
            private set
            {
                // Compared by reference, so assigning a new array always notifies, even when its
                // contents are equal.
                if (_skuList != value)
                {
                    _skuList = value;
                    OnPropertyChanged("SkuList");
                }
            }
        }

        public bool IsSkuLoading
        {
            get
            {
                return _isSkuLoading;
            }
            private set
            {
                if (_isSkuLoading != value)
                {
                    _isSkuLoading = value;
                    OnPropertyChanged("IsSkuLoading");
                }
            }
        }

        /// <summary>
        /// Edit mode, as EditOrderProduct saves: the 易碎品 box's value goes onto the order
        /// product with the other fields.
        /// </summary>
        public bool Save(bool isBreakable)
        {
            // The flag is copied only in edit mode with no validation errors. Save() then repeats
            // the checks and throws in the other cases.
            if (!_isNew && string.IsNullOrEmpty(this.Error))
            {
                _orderProduct.IsBreakable = isBreakable;
            }

            return Save();
        }

        public bool Save()
        {
            if (_isNew)
            {
                throw new Exception("仅编辑产品时才能调用该方法");
            }

            // Validation is read once; any message makes Save throw with the combined text, so
            // Save never returns false.
            string error = this.Error;

            if (string.IsNullOrEmpty(error))
            {
                // When the chosen SKU's ids differ from the stored SKU, the image and store code
                // come from the chosen SKU. Otherwise the stored values are kept.
                if (this.SelectedSku.CompareTo(_orderProduct.AnalyzeSku) != 0)
                {
                    _orderProduct.ProductImageUrl = SelectedSku.ImageUri;
                    _orderProduct.StoreCode = SelectedSku.StoreCode;
                }

                // The SKU text is rewritten from the selected SKU every time, whether or not it
                // changed.
                _orderProduct.SKU = AliOrderProduct.SkuSerialize(this.SelectedSku.SkuPropertyList);
                _orderProduct.ProductName = this.Name;
                _orderProduct.ProductUnitPrice = (double)this.Price;
                _orderProduct.Quantity = this.Quantity;
                _orderProduct.Remark = this.Remark;

                // Persists through the order BLL for this shop, passing the order product's parent
                // order.
                BLL.Order.EnsureInstance(_currentShop)
                    .UpdateOrderProduct(_orderProduct.Order, _orderProduct);

                return true;
            }
            else
            {
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Add mode only. It reads SelectedSku and _product.ProductId.Value directly, so both must
        /// be present. The unit name is resolved from Unit and Quantity by UnitBLL.
        /// </summary>
        public AliOrderProduct GetOrderProduct()
        {
            if (_isNew)
            {
                return new AliOrderProduct(_currentShop, SelectedOrder, Price, TotalPrice, Quantity, SelectedSku.ImageUri, true)
                {
                    ProductName = Name,
                    ProductID = _product.ProductId.Value,
                    StoreCode = SelectedSku.StoreCode,
                    SKU = AliOrderProduct.SkuSerialize(SelectedSku.SkuPropertyList),
                    ProductUnit = BLL.UnitBLL.Instance.GetActualUnitName(Unit, Quantity),
                    Remark = Remark
                };
            }

            throw new Exception("仅新增产品时才能调用该方法");
        }

        public string Error
        {
            get
            {
                // Joins the non-blank messages of the four checked fields, one per line. For
                // example, Quantity 0 with no SKU yields two lines; a valid row yields an empty
                // string.
                var result = string.Join(Environment.NewLine, new[] { this["Quantity"], this["Price"], this["SelectedOrder"], this["SelectedSku"] }.Where(e => !string.IsNullOrWhiteSpace(e)));

                if (string.IsNullOrWhiteSpace(result))
                {
                    return string.Empty;
                }

                return result;
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Field names not listed here have no rule and return an empty string.
                switch (columnName)
                {
                    case "Quantity":
                        if (Quantity < 1)
                        {
                            return "数量必须大于零";
                        }
                        break;

                    case "Price":
                        if (Price < 0)
                        {
                            return "零售价必须大于或等于零";
                        }
                        break;

                    case "SelectedOrder":
                        // An owning order is required only in add mode, since edit mode never sets
                        // SelectedOrder.
                        if (_isNew && SelectedOrder == null)
                        {
                            return "所属订单不能为空";
                        }
                        break;

                    case "SelectedSku":
                        // A SKU is required in both modes because Save and GetOrderProduct read it
                        // without a null check.
                        if (SelectedSku == null)
                        {
                            return "产品属性不能为空";
                        }
                        break;
                }

                return string.Empty;
            }
        }

        #endregion 属性（IDataErrorInfo）
    }
}
