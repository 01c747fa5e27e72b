/*
 * Estimates sale prices for a batch of local products. The view model loads each selected product
 * and turns it, or each of its SKUs, into an EstimateModel row. It can copy one set of batch
 * inputs onto every row, and on save it writes each row's converted price back to the product.
 * Each EstimateModel recomputes its estimate, profit and rates whenever an input changes: cost
 * types use a cost-plus formula and sell types use a margin formula. Freight comes from a
 * logistics freight template, looked up by country and weight in the shared OrderLogisticsRuleBLL
 * instance, which init refreshes for template estimate types. Rows of the same product are kept
 * adjacent so the view can show one title per group.
 */
using GTA.Collect.Model;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Holds the rows and batch inputs for one estimate session. The constructor starts loading at
    /// once, so rows exist only after init completes. SetValue and Save act on whatever Datas and
    /// AliProducts hold when they are called.
    /// </summary>
    public class BatchEstimatePriceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; the event's explicit add and remove accessors
        /// combine handlers into this field.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// The items passed to the constructor, read once by init to load each product by ID.
        /// </summary>
        AliProductItem[] productItems;

        /// <summary>
        /// Supplies local products and the current shop's currency, and receives each product in
        /// Save.
        /// </summary>
        private readonly Ali.BLL.Product _productBLL;
        bool _isWaiting;
        string _waitMessage;
        SelectEstimateType _estimateType;
        ObservableCollection<EstimateModel> _datas;

        bool _isBtEdit;
        bool _isSku;

        /// <summary>
        /// Batch inputs are kept as text so the view can leave them blank; SetValue parses each one
        /// and skips blank, unparsable or zero values.
        /// </summary>
        string _btCostProfitRatio;
        string _btFixedProfit;
        string _btSellingProfit;
        string _btCommission;
        string _btWeight;
        string _btCost;
        string _btFreight;

        ObservableCollection<LogisticsFreightModel> _freights;
        /// <summary>
        /// Freight template chosen for all rows; zero or below means none, and SetValue then leaves
        /// each row's template alone.
        /// </summary>
        int _btSelectFreightId;
        string[] _btCountrys;
        string _btSelectCountryCode;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// AliProducts
        /// </summary>
        public List<AliProduct> AliProducts { get; private set; } = new List<AliProduct>();

        public BatchEstimatePriceViewModel(Ali.BLL.Product productBLL, SelectEstimateType estimateType, AliProductItem[] productItems, bool isSku)
        {
            this._productBLL = productBLL;
            // EstimateType and IsSku are set before init starts because init reads both to decide
            // whether templates are loaded and how rows are built.
            this.EstimateType = estimateType;
            this.productItems = productItems;
            this.IsSku = isSku;

            // IsWaiting is raised before the load starts and lowered only in the completion
            // callback.
            this.IsWaiting = true;
            this.WaitMessage = "正在加载数据，请稍后...";

            // The callback clears the wait state and, when the result reports an error, shows its
            // message in a message box.
            ThreadProxy.Execute(init, (result) =>
            {
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            });
        }

        /// <summary>
        /// Builds Datas and AliProducts from productItems, loading freight templates first when the
        /// estimate type needs them, then sets the grouping flags.
        /// </summary>
        void init()
        {
            // Only the template estimate types need freight templates, so those refresh the shared
            // list and expose it as Freights; the fixed types leave Freights unset.
            if (this.EstimateType == SelectEstimateType.cost_temp || this.EstimateType == SelectEstimateType.sell_temp)
            {
                GTA.BLL.OrderLogisticsRuleBLL.CreateInstances().RefreshFreights();
                this.Freights = GTA.BLL.OrderLogisticsRuleBLL.CreateInstances().Freights;
            }

            // A fresh collection replaces any previous rows. Rows are added in product order, so
            // all rows of one product stay adjacent, which SetShipmentsIsBackground depends on.
            this.Datas = new ObservableCollection<EstimateModel>();

            foreach (var item in productItems)
            {
                // Every loaded product is recorded in AliProducts, in productItems order, for Save
                // to walk later.
                AliProduct pro = _productBLL.GetLocalProductById(item.ID);
                this.AliProducts.Add(pro);
                // In SKU mode, a product with a SKU price list yields one row per SKU. Otherwise,
                // including SKU mode with no list, the product yields a single row.
                if (this.IsSku && pro.SkuPriceList != null)
                {
                    foreach (var sku in pro.SkuPriceList)
                    {
                        // Weight is the gross weight multiplied by 1000, e.g. 0.35 becomes 350.
                        // Setting it also recomputes Freight, which stays 0 here because no
                        // template is chosen yet. The shop currency falls back to USD when unset.
                        EstimateModel model = new EstimateModel(pro.ID, this.EstimateType)
                        {
                            Title = pro.Title,
                            Weight = pro.GrossWeight * 1000,
                            CurrencyCode = _productBLL.CurrentShop.Currency ?? "USD",
                        };

                        // SkuId is the SKU's property pairs written as AttrId:AttrValueId and
                        // joined by commas, e.g. 14:173,5:100. Save rebuilds the same key to find
                        // this row, so both places must use one format. A SKU without properties
                        // keeps a null SkuId.
                        if (sku.SkuPropertyList != null && sku.SkuPropertyList.Any())
                        {
                            IEnumerable<string> ids = sku.SkuPropertyList.Select(s => { return $"{s.AttrId}:{s.AttrValueId}"; });
                            model.SkuId = string.Join(",", ids);
                        }
                        model.Sku = sku.SkuCode;

                        this.Datas.AddForThread(model);
                    }
                }
                else
                {
                    EstimateModel model = new EstimateModel(pro.ID, this.EstimateType)
                    {
                        Title = pro.Title,
                        Weight = pro.GrossWeight * 1000,
                        CurrencyCode = _productBLL.CurrentShop.Currency ?? "USD",
                    };

                    this.Datas.AddForThread(model);
                }
            }

            SetShipmentsIsBackground();
        }

        /// <summary>
        /// Walks rows in order, counting how many consecutive rows share a ProId, and sets IsMerge
        /// and IsShowTitle from that count; an empty Datas is left alone.
        /// </summary>
        void SetShipmentsIsBackground()
        {
            if (this.Datas.Any())
            {
                int mergeItemsCount = 1; //合并的行数

                for (int i = 0; i < this.Datas.Count; i++)
                {
                    var model = this.Datas[i];
                    // The last row is tested first, before the ProId comparison, so it is not
                    // added to mergeItemsCount. t = mergeItemsCount / 2 then steps back into the
                    // final group: three rows of one product reach the last row with a count of 2,
                    // so t = 1 titles the middle row.
                    if (i == this.Datas.Count - 1)
                    {
                        model.IsMerge = false;
                        int t = mergeItemsCount / 2;
                        this.Datas[i - t].IsShowTitle = true;

                        // With a count of 1 and more than one row, the previous row is also closed
                        // and titled. For example, rows A then B leave A with IsMerge false and
                        // IsShowTitle true, while B is titled by the step above.
                        if (mergeItemsCount == 1 && this.Datas.Count > 1)
                        {
                            this.Datas[i - 1].IsMerge = false;
                            this.Datas[i - 1].IsShowTitle = true;
                        }
                    }
                    else if (i == 0)
                    {
                        // The first row opens a group; its count is already 1 from the initial
                        // value.
                        model.IsMerge = true;
                    }
                    else if (model.ProId == this.Datas[i - 1].ProId)
                    {
                        // Same product as the row before, so the group grows by one.
                        model.IsMerge = true;
                        mergeItemsCount += 1;
                    }
                    else
                    {
                        // A new product starts here, so the previous group's last row loses
                        // IsMerge. Then t = count / 2 + 1 reaches the previous group's middle row
                        // from the current index. A group of three at indices 0 to 2 with the new
                        // product at 3 gives t = 2 and titles index 1; a group of one gives t = 1
                        // and titles that row.
                        if (this.Datas[i - 1].IsMerge) //最后一个了
                        {
                            this.Datas[i - 1].IsMerge = false;
                        }

                        model.IsMerge = true;
                        int t = (mergeItemsCount / 2) + 1;
                        this.Datas[i - t].IsShowTitle = true;
                        // The count restarts at 1 for the group just opened.
                        mergeItemsCount = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the batch inputs onto every row. Each text field is parsed as a double and
        /// applied only when parsing succeeds and the value is non-zero, so a blank or 0 field
        /// leaves each row's own value unchanged. Every assignment goes through the row's setter,
        /// which recalculates that row.
        /// </summary>
        public void SetValue()
        {
            foreach (var item in this.Datas)
            {
                double p;
                if (double.TryParse(this.BtCommission, out p))
                {
                    if (p != 0)
                    {
                        item.Commission = p;
                    }
                }
                // Weight is applied before Freight because a weight change recomputes Freight from
                // the row's current country and template; a non-zero BtFreight then overwrites
                // that result.
                if (double.TryParse(this.BtWeight, out p))
                {
                    if (p != 0)
                    {
                        item.Weight = p;
                    }
                }
                if (double.TryParse(this.BtCost, out p))
                {
                    if (p != 0)
                    {
                        item.Cost = p;
                    }
                }
                if (double.TryParse(this.BtCostProfitRatio, out p))
                {
                    if (p != 0)
                    {
                        item.CostProfitRatio = p;
                    }
                }
                if (double.TryParse(this.BtFixedProfit, out p))
                {
                    if (p != 0)
                    {
                        item.FixedProfit = p;
                    }
                }
                if (double.TryParse(this.BtSellingProfit, out p))
                {
                    if (p != 0)
                    {
                        item.SellingProfit = p;
                    }
                }
                if (double.TryParse(this.BtFreight, out p))
                {
                    if (p != 0)
                    {
                        item.Freight = p;
                    }
                }
                // The template and country come last. A changed template clears the row's country,
                // which sets Freight to 0 if a country had been chosen, and a chosen country
                // recomputes Freight, so both can replace a typed freight value.
                if (this.BtSelectFreightId > 0)
                {
                    item.SelectFreightId = this.BtSelectFreightId;
                }
                if (!string.IsNullOrWhiteSpace(this.BtSelectCountryCode))
                {
                    if (item.Countrys != null && item.Countrys.Any())
                    {
                        // A code missing from the row's own country list gives null, so that row
                        // ends up with no country selected; rows with no country list are skipped.
                        item.SelectCountryCode = item.Countrys.FirstOrDefault(s => s == this.BtSelectCountryCode);
                    }
                }
            }
        }

        /// <summary>
        /// Writes each product's converted price back from its rows, then passes the product to
        /// EnsureLocalLatest, which happens for every product whether or not a price changed. Only
        /// a positive Conversion is written, so a row whose Conversion is 0 leaves the existing
        /// price as it was.
        /// </summary>
        public void Save()
        {
            foreach (var pro in this.AliProducts)
            {
                // Rows are matched to the product by ProId; the query is lazy and is evaluated
                // again at each use below.
                var datas = this.Datas.Where(s => s.ProId == pro.ID);
                if (this.IsSku)
                {
                    // In SKU mode, each SKU with properties finds its row by rebuilding the SkuId
                    // key exactly as init built it; SKUs without properties are skipped.
                    if (pro.HasSkuPriceList)
                    {
                        foreach (var sku in pro.SkuPriceList)
                        {
                            if (sku.SkuPropertyList != null && sku.SkuPropertyList.Any())
                            {
                                IEnumerable<string> ids = sku.SkuPropertyList.Select(s => { return $"{s.AttrId}:{s.AttrValueId}"; });
                                var id = string.Join(",", ids);
                                var emodel = datas.FirstOrDefault(s => s.SkuId == id);
                                if (emodel.Conversion > 0)
                                {
                                    sku.SkuPrice = emodel.Conversion;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A product without a SKU price list got a single row in init, so the
                        // first matching row carries its price.
                        EstimateModel model = datas.FirstOrDefault();
                        if (model.Conversion > 0)
                        {
                            pro.ProductPrice = model.Conversion;
                        }
                    }
                }
                else
                {
                    // Outside SKU mode, init made one row per product. Its price is copied to
                    // every SKU when the product has a SKU list, and otherwise to ProductPrice.
                    EstimateModel model = datas.FirstOrDefault();
                    if (model.Conversion > 0)
                    {
                        if (pro.HasSkuPriceList)
                        {
                            foreach (var sku in pro.SkuPriceList)
                            {
                                sku.SkuPrice = model.Conversion;
                            }
                        }
                        else
                        {
                            pro.ProductPrice = model.Conversion;
                        }
                    }
                }
                this._productBLL.EnsureLocalLatest(pro);
            }
        }

        /// <summary>
        /// 是否等待
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// 等待提示
        /// </summary>

        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// 测算类型
        /// </summary>
        public SelectEstimateType EstimateType
        {
            get
            {
                return _estimateType;
            }
            set
            {
                if (_estimateType != value)
                {
                    _estimateType = value;
                    this.OnPropertyChanged("EstimateType");
                }
            }
        }

        public ObservableCollection<EstimateModel> Datas
        {
            get
            {
                return _datas;
            }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        public bool IsBtEdit
        {
            get
            {
                return _isBtEdit;
            }
            set
            {
                if (_isBtEdit != value)
                {
                    _isBtEdit = value;
                    this.OnPropertyChanged("IsBtEdit");
                }
            }
        }

        public bool IsSku
        {
            get
            {
                return _isSku;
            }
            set
            {
                if (_isSku != value)
                {
                    _isSku = value;
                    this.OnPropertyChanged("IsSku");
                }
            }
        }

        public string BtCostProfitRatio
        {
            get
            {
                return _btCostProfitRatio;
            }
            set
            {
                if (_btCostProfitRatio != value)
                {
                    _btCostProfitRatio = value;
                    this.OnPropertyChanged("BtCostProfitRatio");
                }
            }
        }

        public string BtFixedProfit
        {
            get
            {
                return _btFixedProfit;
            }
            set
            {
                if (_btFixedProfit != value)
                {
                    _btFixedProfit = value;
                    this.OnPropertyChanged("BtFixedProfit");
                }
            }
        }

        public string BtSellingProfit
        {
            get
            {
                return _btSellingProfit;
            }
            set
            {
                if (_btSellingProfit != value)
                {
                    _btSellingProfit = value;
                    this.OnPropertyChanged("BtSellingProfit");
                }
            }
        }

        public string BtCommission
        {
            get
            {
                return _btCommission;
            }
            set
            {
                if (_btCommission != value)
                {
                    _btCommission = value;
                    this.OnPropertyChanged("BtCommission");
                }
            }
        }

        public string BtWeight
        {
            get
            {
                return _btWeight;
            }
            set
            {
                if (_btWeight != value)
                {
                    _btWeight = value;
                    this.OnPropertyChanged("BtWeight");
                }
            }
        }

        public string BtCost
        {
            get
            {
                return _btCost;
            }
            set
            {
                if (_btCost != value)
                {
                    _btCost = value;
                    this.OnPropertyChanged("BtCost");
                }
            }
        }

        public string BtFreight
        {
            get
            {
                return _btFreight;
            }
            set
            {
                if (_btFreight != value)
                {
                    _btFreight = value;
                    this.OnPropertyChanged("BtFreight");
                }
            }
        }

        public ObservableCollection<LogisticsFreightModel> Freights
        {
            get
            {
                return _freights;
            }
            set
            {
                if (_freights != value)
                {
                    _freights = value;
                    this.OnPropertyChanged("Freights");
                }
            }
        }

        public int BtSelectFreightId
        {
            get
            {
                return _btSelectFreightId;
            }
            set
            {
                if (_btSelectFreightId != value)
                {
                    _btSelectFreightId = value;
                    this.OnPropertyChanged("BtSelectFreightId");
                    // A new template can invalidate the chosen country, so the batch country is
                    // cleared after the change is announced.
                    this.BtSelectCountryCode = null;
                }
            }
        }

        public string[] BtCountrys
        {
            get
            {
                return _btCountrys;
            }
            set
            {
                if (_btCountrys != value)
                {
                    _btCountrys = value;
                    this.OnPropertyChanged("BtCountrys");
                }
            }
        }

        public string BtSelectCountryCode
        {
            get
            {
                return _btSelectCountryCode;
            }
            set
            {
                if (_btSelectCountryCode != value)
                {
                    _btSelectCountryCode = value;
                    this.OnPropertyChanged("BtSelectCountryCode");
                }
            }
        }
    }

    /// <summary>
    /// One priced row for a product or SKU. Setting Cost, Freight, Commission or a profit input
    /// reruns calculate, which fills Estimate, Profit, PlatformCost, SellingRate, CostRates and
    /// Conversion. Choosing a template fills Countrys and ShippingCosts, and choosing a country or
    /// changing Weight recomputes Freight. The indexer supplies per-field validation messages, and
    /// calculate runs only when Error is blank.
    /// </summary>
    public class EstimateModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Handlers added through the explicit event accessors are combined into this field.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        double _weight;
        bool _isMerge;
        bool _isShowTitle;
        double _costProfitRatio;
        double _fixedProfit;
        double _sellingProfit;
        double _commission;
        double _cost;
        double _freight;
        int _selectFreightId;
        string[] _countrys;
        string _selectCountryCode;
        double _profit;
        double _platformCost;
        double _estimate;
        double _conversion;
        double _sellingRate;
        double _costRates;
        ObservableCollection<CountryShippingCost> _shippingCost;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// EstimateType is fixed at construction and decides which formula and which validation
        /// rules apply.
        /// </summary>
        public EstimateModel(int id, SelectEstimateType estimateType)
        {
            this.ProId = id;
            this.EstimateType = estimateType;
        }

        /// <summary>
        /// Groups rows for the title layout and matches rows back to products in Save.
        /// </summary>
        public int ProId { get; private set; }
        public string Title { get; set; }
        public string SkuId { get; set; }
        public string Sku { get; set; }
        public double Weight
        {
            get
            {
                return this._weight;
            }
            set
            {
                if (this._weight != value)
                {
                    this._weight = value;
                    this.OnPropertyChanged("Weight");
                    // Freight follows weight: a new weight reprices shipping for the selected
                    // country, giving 0 when no template or country is set.
                    this.Freight = shippCost(this.SelectCountryCode);
                }
            }
        }
        public string CurrencyCode { get; set; }
        public SelectEstimateType EstimateType { get; private set; }

        public bool IsMerge
        {
            get
            {
                return this._isMerge;
            }
            set
            {
                if (this._isMerge != value)
                {
                    this._isMerge = value;
                    this.OnPropertyChanged("IsMerge");
                }
            }
        }

        public bool IsShowTitle
        {
            get
            {
                return this._isShowTitle;
            }
            set
            {
                if (this._isShowTitle != value)
                {
                    this._isShowTitle = value;
                    this.OnPropertyChanged("IsShowTitle");
                }
            }
        }

        public double CostProfitRatio
        {
            get
            {
                return this._costProfitRatio;
            }
            set
            {
                if (this._costProfitRatio != value)
                {
                    this._costProfitRatio = value;
                    this.OnPropertyChanged("CostProfitRatio");
                    // Validation treats CostProfitRatio and FixedProfit as a pair, so a change to
                    // one also raises the other's name, letting the view refresh both error
                    // messages.
                    this.OnPropertyChanged("FixedProfit");
                    this.calculate();
                }
            }
        }
        public double FixedProfit
        {
            get
            {
                return this._fixedProfit;
            }
            set
            {
                if (this._fixedProfit != value)
                {
                    this._fixedProfit = value;
                    this.OnPropertyChanged("FixedProfit");
                    this.OnPropertyChanged("CostProfitRatio");
                    this.calculate();
                }
            }
        }
        public double SellingProfit
        {
            get
            {
                return this._sellingProfit;
            }
            set
            {
                if (this._sellingProfit != value)
                {
                    this._sellingProfit = value;
                    this.OnPropertyChanged("SellingProfit");
                    this.calculate();
                }
            }
        }
        public double Commission
        {
            get
            {
                return this._commission;
            }
            set
            {
                if (this._commission != value)
                {
                    this._commission = value;
                    this.OnPropertyChanged("Commission");
                    this.calculate();
                }
            }
        }
        public double Cost
        {
            get
            {
                return this._cost;
            }
            set
            {
                if (this._cost != value)
                {
                    this._cost = value;
                    this.OnPropertyChanged("Cost");
                    this.calculate();
                }
            }
        }
        public double Freight
        {
            get
            {
                return this._freight;
            }
            set
            {
                if (this._freight != value)
                {
                    this._freight = value;
                    this.OnPropertyChanged("Freight");
                    this.calculate();
                }
            }
        }

        public int SelectFreightId
        {
            get
            {
                return _selectFreightId;
            }
            set
            {
                if (_selectFreightId != value)
                {
                    _selectFreightId = value;
                    this.OnPropertyChanged("SelectFreightId");
                    // The previous country may not exist in the new template, so it is cleared
                    // first; if one had been set, this drops Freight to 0 through shippCost.
                    this.SelectCountryCode = null;

                    // For a positive ID, the template is looked up in the shared freight list, its
                    // distinct country codes become Countrys, and the per-country price list is
                    // rebuilt. A zero or negative ID leaves Countrys and ShippingCosts as they
                    // were.
                    if (value > 0)
                    {
                        var freight = GTA.BLL.OrderLogisticsRuleBLL.CreateInstances().Freights.FirstOrDefault(s => s.SeqId == value);
                        this.Countrys = freight.LogisticsFreightItems.Select(s => s.CountryCode).Distinct().ToArray();

                        this.muiltCountryShippingCost();
                    }
                }
            }
        }

        public string[] Countrys
        {
            get
            {
                return this._countrys;
            }
            set
            {
                if (this._countrys != value)
                {
                    this._countrys = value;
                    this.OnPropertyChanged("Countrys");
                }
            }
        }

        public string SelectCountryCode
        {
            get
            {
                return _selectCountryCode;
            }
            set
            {
                if (_selectCountryCode != value)
                {
                    _selectCountryCode = value;
                    this.OnPropertyChanged("SelectCountryCode");

                    // A blank code makes shippCost return 0.
                    this.Freight = this.shippCost(value);
                }
            }
        }

        /// <summary>
        /// 辅助内容
        /// </summary>
        public double Profit
        {
            get
            {
                return this._profit;
            }
            set
            {
                if (this._profit != value)
                {
                    this._profit = value;
                    this.OnPropertyChanged("Profit");
                }
            }
        }
        public double PlatformCost
        {
            get
            {
                return this._platformCost;
            }
            set
            {
                if (this._platformCost != value)
                {
                    this._platformCost = value;
                    this.OnPropertyChanged("PlatformCost");
                }
            }
        }
        public double Estimate
        {
            get
            {
                return this._estimate;
            }
            set
            {
                if (this._estimate != value)
                {
                    this._estimate = value;
                    this.OnPropertyChanged("Estimate");
                }
            }
        }
        public double Conversion
        {
            get
            {
                return this._conversion;
            }
            set
            {
                if (this._conversion != value)
                {
                    this._conversion = value;
                    this.OnPropertyChanged("Conversion");
                }
            }
        }
        public double SellingRate
        {
            get
            {
                return this._sellingRate;
            }
            set
            {
                if (this._sellingRate != value)
                {
                    this._sellingRate = value;
                    this.OnPropertyChanged("SellingRate");
                }
            }
        }
        public double CostRates
        {
            get
            {
                return this._costRates;
            }
            set
            {
                if (this._costRates != value)
                {
                    this._costRates = value;
                    this.OnPropertyChanged("CostRates");
                }
            }
        }
        /// <summary>
        /// 多国包邮到的国家
        /// </summary>
        public List<string> CostCountrys
        {
            // A new list is built on every read; muiltCountryShippingCost intersects it with the
            // template's countries.
            get
            {
                return new List<string>()
                {
                  "RU",
                  "US",
                  "CA",
                  "ES",
                  "FR",
                  "UK",
                  "NL",
                  "IL",
                  "BR",
                  "CL",
                  "AU",
                  "UA",
                  "BY",
                  "JP",
                  "TH",
                  "SG",
                  "KR",
                  "ID",
                  "MY",
                  "PH",
                  "VN",
                  "IT",
                  "DE",
                  "SA",
                  "AE",
                  "PL",
                  "TR",
                  "PT"
                };
            }
        }
        public ObservableCollection<CountryShippingCost> ShippingCosts
        {
            get
            {
                return _shippingCost;
            }
            set
            {
                if (_shippingCost != value)
                {
                    _shippingCost = value;
                    this.OnPropertyChanged("ShippingCosts");
                }
            }
        }

        /// <summary>
        /// 多運費
        /// </summary>
        void muiltCountryShippingCost()
        {
            // The list is rebuilt from scratch only when a template is chosen. It therefore
            // reflects Cost, Weight, Commission and the profit inputs as they stand at that
            // moment, and does not follow later edits.
            this.ShippingCosts = new ObservableCollection<CountryShippingCost>();
            if (this.Countrys != null && this.Countrys.Any())
            {
                var srcs = this.Countrys.ToList();
                // Intersect keeps the order of CostCountrys and drops codes the template does not
                // cover; e.g. a template with US, DE and MX yields US then DE.
                var coss = this.CostCountrys.Intersect(srcs);
                if (coss != null && coss.Any())
                {
                    foreach (var code in coss)
                    {
                        // Each country is priced with the same formulas as calculate, using that
                        // country's freight in place of Freight; a country whose items do not
                        // cover the row's weight gets a freight of 0.
                        var fre = this.shippCost(code);
                        var rmb = 0d;
                        if (this.EstimateType == SelectEstimateType.cost_fixed ||
                            this.EstimateType == SelectEstimateType.cost_temp)
                        {
                            rmb = round(((this.Cost + fre) * (1 + this.CostProfitRatio / 100) + this.FixedProfit) /
                                        (1 - this.Commission / 100));
                        }
                        else
                        {
                            rmb = round((this.Cost + fre) / (1 - this.SellingProfit / 100 - this.Commission / 100));
                        }
                        // CNYCost keeps the unconverted amount, and Cost holds the amount after
                        // ConversionPrice into the row's currency.
                        this.ShippingCosts.AddForThread(new CountryShippingCost()
                        {
                            CountryCode = code,
                            CNYCost = rmb,
                            Cost = this.ConversionPrice(rmb, this.CurrencyCode),
                            CurrencyCode = this.CurrencyCode
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 计算运费
        /// </summary>
        /// <param name="countryCode">国家二位代码</param>
        double shippCost(string countryCode)
        {
            // Returns 0 unless a template is chosen, the code is non-blank and Weight is positive;
            // it also returns 0 when the template is not found or no item matches. The first item
            // for the country whose StartWeight to EndWeight range contains Weight, both ends
            // inclusive, decides the price.
            if (this.SelectFreightId > 0 && !string.IsNullOrWhiteSpace(countryCode) && this.Weight > 0)
            {
                var freight = GTA.BLL.OrderLogisticsRuleBLL.CreateInstances().Freights.FirstOrDefaultForThread(s => s.SeqId == this.SelectFreightId);
                if (freight != null)
                {
                    foreach (var item in freight.LogisticsFreightItems)
                    {
                        if (countryCode == item.CountryCode && (decimal)this.Weight >= item.StartWeight && (decimal)this.Weight <= item.EndWeight)
                        {
                            var rmb = 0d;

                            var diff = this.Weight - item.OneWeight;
                            // Up to OneWeight, only the first-weight fee and the registration fee
                            // are charged.
                            if (diff <= 0)
                            {
                                rmb = Math.Round(item.OneWeightFreight.GetValueOrDefault(), 5) + Math.Round(item.RegisteredFreight.GetValueOrDefault(), 5);
                            }
                            else
                            {
                                int fn = 0;
                                // Beyond OneWeight, the extra weight is counted in ContinueWeight
                                // steps and rounded up. For example, Weight 350, OneWeight 100 and
                                // ContinueWeight 100 give n = 2.5, so fn = 3, and fees of 20, 8
                                // and 5 give 20 + 3 × 8 + 5 = 49. A null ContinueWeight makes n 0,
                                // so no steps are charged.
                                var n = ((this.Weight - item.OneWeight) / (double?)item.ContinueWeight).GetValueOrDefault();
                                var r = Math.Round(n, 2);
                                // n was first rounded to two places, so 2.004 counts as 2 steps;
                                // any fraction left after that bumps the count to the next whole
                                // step.
                                if (r > (int)r)
                                {
                                    fn = (int)r + 1;
                                }
                                else
                                {
                                    fn = (int)r;
                                }
                                rmb = Math.Round(item.OneWeightFreight.GetValueOrDefault(), 5) + fn * Math.Round(item.ContinueWeightFreight.GetValueOrDefault(), 5) + Math.Round(item.RegisteredFreight.GetValueOrDefault(), 5);
                            }
                            // The total is rounded to two places with Math.Round's default
                            // midpoint handling, unlike round, which rounds halves away from zero.
                            return Math.Round(rmb, 2);
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 计算
        /// </summary>
        void calculate()
        {
            // Skipped while Error is non-blank, so the outputs keep their previous values until
            // the inputs pass validation.
            if (string.IsNullOrWhiteSpace(this.Error))
            {
                // Cost types mark up cost plus freight by CostProfitRatio percent, add FixedProfit
                // and gross up for Commission percent. For example, Cost 50, Freight 10, ratio 20,
                // fixed 5 and commission 5 give (60 × 1.2 + 5) / 0.95 = 81.05, and Profit is 81.05
                // × 0.2 + 5 = 21.21.
                if (this.EstimateType == SelectEstimateType.cost_fixed ||
                    this.EstimateType == SelectEstimateType.cost_temp)
                {
                    this.Estimate = round(((this.Cost + this.Freight) * (1 + this.CostProfitRatio / 100) +
                                           this.FixedProfit) / (1 - this.Commission / 100));
                    this.Profit = round(this.Estimate * this.CostProfitRatio / 100 + this.FixedProfit);
                }
                else
                {
                    // Sell types divide cost plus freight by what remains after the selling margin
                    // and commission: Cost 50, Freight 10, margin 20 and commission 5 give 60 /
                    // 0.75 = 80 and a Profit of 16.
                    this.Estimate =
                        round((this.Cost + this.Freight) / (1 - this.SellingProfit / 100 - this.Commission / 100));
                    this.Profit = round(this.Estimate * this.SellingProfit / 100);
                }
                // The rates are plain ratios rounded to two places, not percentages. With the cost
                // example above, SellingRate is 21.21 / 81.05 = 0.26 and CostRates is 21.21 / 60 =
                // 0.35.
                this.PlatformCost = round(this.Estimate * this.Commission / 100);
                this.SellingRate = round(this.Profit / this.Estimate);
                this.CostRates = round(this.Profit / (this.Cost + this.Freight));

                // Conversion, the value Save writes into prices, is Estimate converted into the
                // row's currency.
                this.Conversion = this.ConversionPrice(this.Estimate, this.CurrencyCode);
            }
        }

        /// <summary>
        /// 转换到目标币
        /// </summary>
        double ConversionPrice(double amount, string code)
        {
            // Non-positive amounts return 0 without a rate lookup. Otherwise the rate is found by
            // matching EnName to the currency code, and the result is amount / rate × 100,
            // rounded; e.g. 81.05 with a rate of 650 gives 12.47.
            if (amount > 0)
            {
                var rmbRate = Utilities.RateHelper.Current.AllRates.FirstOrDefault(s => s.EnName == code).Rate;
                return round(Convert.ToDouble((decimal)amount / rmbRate * 100));
            }
            return 0;
        }

        /// <summary>
        /// Rounds to two places with halves away from zero, e.g. 0.125 becomes 0.13 where banker's
        /// rounding would give 0.12.
        /// </summary>
        double round(double value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Combined message that calculate checks before computing; its text comes from GetError.
        /// </summary>
        public string Error
        {
            get { return this.GetError(); }
        }

        /// <summary>
        /// Per-field messages. Cost types need CostProfitRatio or FixedProfit above 0, sell types
        /// need SellingProfit above 0, and every type needs Cost and Freight above 0. Any other
        /// column name, or a rule that is met, returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "CostProfitRatio":
                    case "FixedProfit":
                        if ((((this.EstimateType == SelectEstimateType.cost_fixed ||
                               this.EstimateType == SelectEstimateType.cost_temp)) &&
                             (this.FixedProfit <= 0 && this.CostProfitRatio <= 0)))
                        {
                            return "成本利润率与固定利润必须填写一项！";
                        }
                        break;
                    case "SellingProfit":
                        if (this.EstimateType == SelectEstimateType.sell_fixed ||
                            this.EstimateType == SelectEstimateType.sell_temp)
                        {
                            if (this.SellingProfit <= 0)
                            {
                                return "请填写销售利润利润率！";
                            }
                        }
                        break;
                    case "Cost":
                        if (this.Cost <= 0)
                        {
                            return "请填写成本！";
                        }
                        break;
                    case "Freight":
                        if (this.Freight <= 0)
                        {
                            return "请填写运费！";
                        }
                        break;
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// 订单发货国家运费模型
    /// </summary>
    public class CountryShippingCost
    {
        /// <summary>
        /// Two-letter code from the intersection of CostCountrys and the chosen template's
        /// countries.
        /// </summary>
        public string CountryCode { get; set; }
        public double CNYCost { get; set; }
        public string CurrencyCode { get; set; }
        public double Cost { get; set; }
    }
}
