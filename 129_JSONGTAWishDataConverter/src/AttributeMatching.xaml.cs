/*
 * Runs a WPF dialog where products from another shop are matched to Wish colour and size
 * attributes and given a shared price rule before import. The window builds an
 * AttributeMatchingViewModel from the incoming categories and subscribes to the attribute store's
 * OnCommonlyChange while loaded. Initialize must run before AgainInitialize, since it fills
 * FrequentColorValues and FrequentSize. On confirm, each wrapper's chosen colour and size
 * attributes and the shared price settings are written back into its category and collected in
 * _datas for the caller.
 */
using JSON.GTA;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.ControlLibrary;
using System.Windows;

namespace JSON.GTA.Wish.DataConverter
{
    /// <summary>
    /// Equality comparer that delegates Equals to a supplied delegate but hashes with ToString.
    /// </summary>
    public class RecommendationCompare<T> : IEqualityComparer<T>
    {
        private EqualsComparer<T> _equalsComparer = null;
        public RecommendationCompare(EqualsComparer<T> equalsComparer)
        {
            _equalsComparer = equalsComparer;
        }
        public bool Equals(T x, T y)
        {
            // With no delegate, every pair counts as unequal, even the same object passed twice.
            return _equalsComparer != null && _equalsComparer(x, y);
        }

        public int GetHashCode(T obj)
        {
            // Hash-based callers such as HashSet or Distinct only call Equals when these hashes
            // match. Items the delegate treats as equal must therefore give equal ToString
            // results. A null obj throws here.
            return obj.ToString().GetHashCode();
        }
    }

    /// <summary>
    /// AttributeMatching.xaml 的交互逻辑
    /// </summary>
    public partial class AttributeMatching : BaseWindow
    {
        /// <summary>
        /// Filled only by a successful BtnYes_Click; the caller reads it after the dialog closes.
        /// </summary>
        public List<ProductDataCategory> _datas;
        private AttributeMatchingViewModel _viewModel;
        public EventHandler<RoutedEventArgs> OpenCommonAttriSet;
        public AttributeMatching(ProductDataCategory[] datas, JSON.GTA.Entity.ONLINE_SHOP fromShop, EventHandler<RoutedEventArgs> openCommonAttriSet)
        {
            InitializeComponent();
            OpenCommonAttriSet = openCommonAttriSet;
            // One view model serves as both the binding source and the holder of the state the
            // button handlers read.
            this.DataContext = _viewModel = new AttributeMatchingViewModel(datas);
            this.Title = string.Format("属性匹配    {0} 导入Wish平台", DisplayHelper.GetDisplayName(fromShop.ShopType));
            // The change subscription is attached on Loaded and detached on Unloaded, so the
            // handler is not left on AttrBLL after the window goes.
            this.Loaded += new RoutedEventHandler(AttributeMatching_Loaded);
            this.Unloaded += new RoutedEventHandler(AttributeMatching_Unloaded);
        }
        void AttributeMatching_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.AttrBLL.OnCommonlyChange -= _viewModel.AgainInitialize;
        }

        void AttributeMatching_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing before Initialize is safe only because both run synchronously on the UI
            // thread. AgainInitialize needs the collections that Initialize creates.
            _viewModel.AttrBLL.OnCommonlyChange += _viewModel.AgainInitialize;
            _viewModel.Initialize();
        }

        public static bool? ShowMatching(ProductDataCategory[] datas, JSON.GTA.Entity.ONLINE_SHOP fromShop, EventHandler<RoutedEventArgs> openCommonAttriSet)
        {
            return true;
        }

        private void CommonAttr_Click(object sender, RoutedEventArgs e)
        {
            if (OpenCommonAttriSet != null)
            {
                OpenCommonAttriSet(this, new RoutedEventArgs());
            }
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            // The Error property gates confirmation; any non-blank text is shown and the dialog
            // stays open.
            if (string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                // Setting DialogResult closes a window opened with ShowDialog, but the rest of
                // this handler still runs first, so _datas is complete when ShowDialog returns.
                this.DialogResult = true;
                _datas = new List<ProductDataCategory>();
                foreach (var item in _viewModel.InteractionAttrs)
                {
                    var one = item.DataCategory;
                    // Colour comes before size when both are chosen. For example, size only gives
                    // a one-element array. With neither chosen, the category's existing
                    // DataAttribute is kept.
                    if (item.OtherSizeSelected != null && item.OtherColorSelected != null)
                    {
                        one.DataAttribute = new[] { item.OtherColorSelected, item.OtherSizeSelected };
                    }
                    else if (item.OtherSizeSelected != null)
                    {
                        one.DataAttribute = new[] { item.OtherSizeSelected };
                    }
                    else if (item.OtherColorSelected != null)
                    {
                        one.DataAttribute = new[] { item.OtherColorSelected };
                    }

                    // The same price settings are applied to every category, overriding anything
                    // SetUp_Click wrote earlier.
                    one.PriceOperationType = _viewModel.SetPriceOperation;
                    one.Operation = _viewModel.SetOperation;
                    one.ValueRate = _viewModel.Multiples;
                    _datas.Add(one);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SetUp_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the current operation, price operation and rate into every category without
            // closing the dialog.
            _viewModel.SetOperationAndPriceOperationType();
        }
    }

    public class AttributeMatchingViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        static AttributeMatchingViewModel()
        {
            // The "请选择" entry maps to null so the operation choice can be left unset. Enum values
            // are keyed by display name, so two values sharing a display name would make Add
            // throw.
            DicOperation = new Dictionary<string, Operation?>();
            DicOperation.Add("请选择", null);
            foreach (Operation value in Enum.GetValues(typeof(Operation)).Cast<Operation>())
            {
                DicOperation.Add(DisplayHelper.GetDisplayName(value), value);
            }
            // This map has no unset entry, which matches SetPriceOperation being non-nullable.
            DicPriceOperation = new Dictionary<string, PriceOperation?>();
            foreach (PriceOperation value in Enum.GetValues(typeof(PriceOperation)).Cast<PriceOperation>())
            {
                DicPriceOperation.Add(DisplayHelper.GetDisplayName(value), value);
            }
        }

        public AttributeMatchingViewModel(ProductDataCategory[] datas)
        {
            AttrBLL = ProductAttrBLL.Instances(AppContext.CurrentShop);
            List<TemporaryProductDataCategory> temps = new List<TemporaryProductDataCategory>();
            foreach (var item in datas)
            {
                // Each wrapper gets MatchingColorAttrValues as its callback, so colour matching
                // runs against this view model's FrequentColorValues.
                temps.Add(new TemporaryProductDataCategory(item) { OnAttrSelectedChange = MatchingColorAttrValues });
            }
            InteractionAttrs = temps.ToArray();
            WishShopBLL = ShopBLL.CreateInstance(AppContext.CurrentShop);
        }

        #region INotifyPropertyChanged 成员
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Property
        public static Dictionary<string, Operation?> DicOperation { get; private set; }
        public static Dictionary<string, PriceOperation?> DicPriceOperation { get; private set; }

        private ObservableCollection<ProductAttrValue> _frequentColorValues;
        public ObservableCollection<ProductAttrValue> FrequentColorValues
        {
            get { return _frequentColorValues; }
            set { if (_frequentColorValues != value)
                {
                    _frequentColorValues = value;
                    OnPropertyChanged("FrequentColorValues");
                }
            }
        }

        private ProductAttribute[] _frequentSize;
        public ProductAttribute[] FrequentSize
        {
            get { return _frequentSize; }
            set
            {
                if (_frequentSize != value)
                {
                    _frequentSize = value;
                    OnPropertyChanged("FrequentSize");
                }
            }
        }

        private TemporaryProductDataCategory[] _interactionAttrs;
        public TemporaryProductDataCategory[] InteractionAttrs
        {
            get
            {
                return _interactionAttrs;
            }
            set
            {
                if (_interactionAttrs != value)
                {
                    _interactionAttrs = value;
                    OnPropertyChanged("InteractionAttrs");
                }
            }
        }

        private ProductAttrBLL _attrBLL;
        public ProductAttrBLL AttrBLL
        {
            get
            {
                return _attrBLL;
            }
            private set
            {
                if (_attrBLL != value)
                {
                    _attrBLL = value;
                    OnPropertyChanged("AttrBLL");
                }
            }
        }
        private ProductAttribute _selectedAttr;
        public ProductAttribute SelectedAttr
        {
            get
            {
                return _selectedAttr;
            }
            set
            {
                if (_selectedAttr != value)
                {
                    _selectedAttr = value;
                    OnPropertyChanged("SelectedAttr");
                }
            }
        }

        private PriceOperation _setPriceOperation;
        public PriceOperation SetPriceOperation
        {
            get { return _setPriceOperation; }
            set
            {
                if (_setPriceOperation != value)
                {
                    _setPriceOperation = value;
                    OnPropertyChanged("SetPriceOperation");
                }
            }
        }

        private Operation? _setOperation;
        public Operation? SetOperation
        {
            get { return _setOperation; }
            set
            {
                if (_setOperation != value)
                {
                    _setOperation = value;
                }
            }
        }

        private WishShop _selectShop;
        public WishShop SelectShop
        {
            get
            {
                return _selectShop;
            }
            set
            {
                if (_selectShop != value)
                {
                    _selectShop = value;
                    OnPropertyChanged("SelectShop");
                }
            }
        }

        /// <summary>
        /// Created from the current shop in the constructor and not read elsewhere in this class.
        /// </summary>
        public ShopBLL WishShopBLL { get; private set; }
        private double _multiples;
        public double Multiples
        {
            get { return _multiples; }
            set
            {
                if (_multiples != value)
                {
                    _multiples = value;
                    OnPropertyChanged("Multiples");
                }
            }
        }
        #endregion

        /// <summary>
        /// Handler for OnCommonlyChange. It brings the common colour and size lists in line with
        /// the attribute store and then re-matches every wrapper.
        /// </summary>
        public void AgainInitialize(object sender, EventArgs e)
        {
            bool flag = false;
            // First throws if the store has no attribute named "Color".
            var colorAttrDef = AttrBLL.AttrDatas.First(attr => attr.AttrName == "Color");
            var actives = colorAttrDef.AttrValue.Where(val => val.IsCommon).ToArray();
            // Values are compared by Value, and the collection is edited in place rather than
            // replaced, so bound views keep their collection instance.
            var removes = FrequentColorValues.Where(val => !actives.Contains(v => v.Value == val.Value)).ToArray();
            var appends = actives.Where(val => !FrequentColorValues.Contains(one => one.Value == val.Value)).ToArray();
            foreach (var item in removes)
            {
                FrequentColorValues.Remove(item);
            }
            foreach (var item in appends)
            {
                FrequentColorValues.Add(item);
            }
            // The flag records whether the set of common colours changed; colour re-matching below
            // runs only in that case.
            if (removes.Length > 0 || appends.Length > 0)
            {
                flag = true;
            }
            foreach (var item in FrequentSize)
            {
                // Each size attribute's values are reset to the common values of the same-named
                // attribute in the store. First throws if that name is gone.
                item.AttrValue = AttrBLL.AttrDatas.First(attr => attr.AttrName == item.AttrName).AttrValue.Where(val => val.IsCommon).ToArray();
            }
            foreach (var item in InteractionAttrs)
            {
                // Only wrappers with both a size attribute and a value list are synced. Their list
                // is edited in place to equal the refreshed common values, and size matching then
                // runs again.
                if (item.SizeSelected != null && item.SizeSelectedValue != null)
                {
                    var vals = FrequentSize.First(attr => attr.AttrName == item.SizeSelected.AttrName).AttrValue;
                    ProductAttrValue[] removeVal = item.SizeSelectedValue.Where(val => !vals.Contains(one => one.Value == val.Value)).ToArray();
                    ProductAttrValue[] appendVal = vals.Where(val => !item.SizeSelectedValue.Contains(one => one.Value == val.Value)).ToArray();
                    foreach (var val in removeVal)
                    {
                        item.SizeSelectedValue.Remove(val);
                    }
                    foreach (var val in appendVal)
                    {
                        item.SizeSelectedValue.Add(val);
                    }
                    item.MatchingSizeAttrValues();
                }
                if (flag) MatchingColorAttrValues(item.OtherColorSelected);
            }
        }
        public void Initialize()
        {
            // Attributes are fetched only when the store has none loaded yet, so repeat calls
            // reuse the cached data.
            if (AttrBLL.AttrDatas == null || AttrBLL.AttrDatas.Count == 0)
            {
                AttrBLL.GetAllAttribute();
            }
            #region Frequent
            //Frequent Color
            var colorAttrDef = ProductAttribute.Copy(AttrBLL.AttrDatas.First(attr => attr.AttrName == "Color"));
            // Works on copies, so later edits to these lists do not touch the store's own
            // attribute objects.
            FrequentColorValues = new ObservableCollection<ProductAttrValue>(ProductAttrValue.Copys(colorAttrDef, colorAttrDef.AttrValue));

            // Size candidates are copies of every stored attribute, with the colour copy passed to
            // Remove to drop it. Remove relies on ProductAttribute's equality.
            var sizeAttrs = new List<ProductAttribute>(ProductAttribute.Copys(AttrBLL.AttrDatas.ToArray()));
            sizeAttrs.Remove(colorAttrDef);
            FrequentSize = sizeAttrs.ToArray();
            #endregion
        }

        /// <summary>
        /// Sets each source value's Wish colour to the common colour whose text matches when spaces
        /// are removed and case is ignored. For example, "Light Blue" matches "lightblue". Values
        /// with no match keep their previous WishShopAttrValue.
        /// </summary>
        private void MatchingColorAttrValues(ProductAttributeConverter attr)
        {
            if (attr != null && attr.AttrValue != null)
            {
                ProductAttrValue val;
                foreach (var item in attr.AttrValue)
                {
                    // A null OtherShopValue would throw here.
                    val = FrequentColorValues.FirstOrDefault(val1 => val1.Value.Replace(" ", "").ToLower() == item.OtherShopValue.Replace(" ", "").ToLower());
                    if (val != null)
                    {
                        item.WishShopAttrValue = val.Value;
                    }
                }
            }
        }

        public void SetOperationAndPriceOperationType()
        {
            foreach (var item in InteractionAttrs)
            {
                item.DataCategory.PriceOperationType = _setPriceOperation;
                item.DataCategory.Operation = _setOperation;
                item.DataCategory.ValueRate = Multiples;
            }
        }

        #region IDataErrorInfo
        public string Error
        {
            get
            {
                // Only "SelectShop" is checked. The indexer returns an empty string for every
                // column, so this join yields an empty string.
                var errors = new[] { this["SelectShop"] };
                return string.Join(Environment.NewLine, errors.Where(val => !string.IsNullOrWhiteSpace(val)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion
    }

}
