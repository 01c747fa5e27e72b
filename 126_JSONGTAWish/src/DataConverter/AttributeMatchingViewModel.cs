/*
 * Holds the state behind the attribute-matching dialog. That state is a list of common color
 * values, a set of non-color attributes offered as target sizes, and one
 * TemporaryProductDataCategory per incoming product recording which source attributes act as its
 * color and its size. Choosing a row's color attribute calls back into the view model, which maps
 * each source value to a common color. Choosing size attributes maps values inside the row itself.
 * Initialize must run first to fill FrequentColorValues and FrequentSize; AgainInitialize later
 * resynchronises those lists and every row with the BLL's current common values, and batch price
 * and operation settings are copied onto each row's ProductDataCategory on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;
using GTA.Wish.DataConverter;
using JSON.DataTableConverter;
using System.Windows;
using System.Data;
using GTA.Wish.DataConverter.TransformWish;
using GTA.Wish.DataConverter.WishDataConvert;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Linq;
namespace JSON.GTA.Wish.DataConverter
{
    /// <summary>
    /// Adapts a comparison delegate to IEqualityComparer, so it can be passed wherever LINQ or a
    /// collection accepts a comparer.
    /// </summary>
    public class RecommendationCompare<T> : IEqualityComparer<T>
    {
        private EqualsComparer<T> _equalsComparer;

        public RecommendationCompare(EqualsComparer<T> equalsComparer)
        {
            this._equalsComparer = equalsComparer;
        }

        public bool Equals(T x, T y)
        {
            // With no delegate, no two items count as equal, not even the same reference.
            return this._equalsComparer != null && this._equalsComparer(x, y);
        }

        public int GetHashCode(T obj)
        {
            // Because the hash comes from ToString, items the delegate treats as equal must also
            // produce equal strings, or hash-based callers never compare them. A null obj throws
            // here.
            return obj.ToString().GetHashCode();
        }
    }
    public class AttributeMatchingViewModel : INotifyPropertyChanged,IDataErrorInfo
    {
        #region 构造函数
        /// <summary>
        /// Runs once for the type, so both lookup tables are shared by every dialog.
        /// </summary>
        static AttributeMatchingViewModel()
        {
            DicOperation = new Dictionary<string, Nullable<Operation>>();

            // The leading "请选择" key maps to null, giving a choice that leaves SetOperation empty.
            DicOperation.Add("请选择", null);
            foreach (Operation operation in Enum.GetValues(typeof(Operation)))
            {
                // Keys are display names. Two enum members with the same display name would make
                // Dictionary.Add throw while the type initializes.
                DicOperation.Add(DisplayHelper.GetDisplayName(operation), operation);
            }
            DicPriceOperation = new Dictionary<string, Nullable<PriceOperation>>();

            // Unlike DicOperation, this table has no null entry, which fits SetPriceOperation
            // being non-nullable.
            foreach (PriceOperation priceoperation in Enum.GetValues(typeof(PriceOperation)).Cast<PriceOperation>())
            {
                DicPriceOperation.Add(DisplayHelper.GetDisplayName(priceoperation), priceoperation);
                
            }
        }
        public AttributeMatchingViewModel(ProductDataCategory[] datas)
        {
            // Both BLL instances are taken for the shop that is current when the dialog is built.
            // A null datas array throws in the loop below.
            this.AttrBLL = ProductAttrBLL.Instances(AppContext.CurrentShop);
            List<TemporaryProductDataCategory> _Category = new List<TemporaryProductDataCategory>();
            foreach (ProductDataCategory item in datas)
            {
                // Every row reports its color choice back to MatchingColorAttrValues, so all rows
                // map against the same FrequentColorValues.
                _Category.Add(new TemporaryProductDataCategory(item) { OnAttrSelectedChange = this.MatchingColorAttrValues });
            }
            this.InteractionAttrs = _Category.ToArray();

            this.WishShopBLL = ShopBLL.CreateInstance(AppContext.CurrentShop);
        }
        #endregion
        #region INotifyPropertyChanged接口

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the event to a local keeps the null check and the call on the same delegate,
            // even if a handler unsubscribes in between.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }


        }
        #endregion
        #region 公共属性

        public static Dictionary<String, Nullable<Operation>> DicOperation { get; private set; }

        public static Dictionary<string, Nullable<PriceOperation>> DicPriceOperation { get; private set; }

        /// <summary>
        /// Filled by Initialize and then edited in place by AgainInitialize, so views bound to it
        /// see item additions and removals.
        /// </summary>
        private ObservableCollection<ProductAttrValue> _frequentColorValues;

        /// <summary>
        /// 常用颜色
        /// </summary>
        public ObservableCollection<ProductAttrValue> FrequentColorValues 
        {
            get { return this._frequentColorValues; }
            set
            {
                if (this._frequentColorValues != value)
                {
                    this._frequentColorValues = value;
                    this.OnPropertyChanged("FrequentColorValues");
                }
            }
        }

        

        /// <summary>
        /// Every attribute other than Color, each with its AttrValue narrowed to common values by
        /// AgainInitialize. Rows look up their allowed size values here by attribute name.
        /// </summary>
        private ProductAttribute[] _frequentSize;

        /// <summary>
        /// 常用尺码
        /// </summary>
        public ProductAttribute[] FrequentSize 
        {
            get { return this._frequentSize; }
            set
            {
                if (this._frequentSize != value)
                {
                    this._frequentSize = value;
                    this.OnPropertyChanged("FrequentSize");
                }
            }
        }

        /// <summary>
        /// One entry per category passed to the constructor, in the same order.
        /// </summary>
        private TemporaryProductDataCategory[] _interactionAttrs;

        /// <summary>
        /// 交互属性
        /// </summary>
        public TemporaryProductDataCategory[] InteractionAttrs 
        {
            get { return this._interactionAttrs; }
            set
            {
                if (this._interactionAttrs != value)
                {
                    this._interactionAttrs = value;
                    this.OnPropertyChanged("InteractionAttrs");
                }
            }
        }

        /// <summary>
        /// Its OnCommonlyChange event drives AgainInitialize while the window is loaded.
        /// </summary>
        private ProductAttrBLL _attrBLL;

        /// <summary>
        /// 属性BLL
        /// </summary>
        public ProductAttrBLL AttrBLL 
        {
            get { return this._attrBLL; }
            private set
            {
                if (this._attrBLL != value)
                {
                    this._attrBLL = value;
                    this.OnPropertyChanged("AttrBLL");
                }
            }
        }

        private ProductAttribute _selectedAttr;

        /// <summary>
        /// 被选中的属性
        /// </summary>
        public ProductAttribute SelectedAttr 
        {
            get { return this._selectedAttr; }
            set
            {
                if (this._selectedAttr != value)
                {
                    this._selectedAttr = value;
                    this.OnPropertyChanged("SelectedAttr");
                }
            }
        }

        /// <summary>
        /// Copied into each category's PriceOperationType, both by
        /// SetOperationAndPriceOperationType and on confirm.
        /// </summary>
        private PriceOperation _setPriceOperation;

        /// <summary>
        /// 批量设置价格单位
        /// </summary>
        public PriceOperation SetPriceOperation
        {
            get { return this._setPriceOperation; }
            set
            {
                if (this._setPriceOperation != value)
                {
                    this._setPriceOperation = value;
                    this.OnPropertyChanged("SetPriceOperation");
                }
            }
        }

        /// <summary>
        /// Null stands for the "请选择" entry of DicOperation.
        /// </summary>
        private Nullable<Operation> _setOperation;

        /// <summary>
        /// 批量设置操作
        /// </summary>
        public Nullable<Operation> SetOperation
        {
            get { return this._setOperation; }
            set
            {
                if (this._setOperation != value)
                {
                    this._setOperation = value;
                }
            }
        }

        private WishShop _selectShop;

        /// <summary>
        /// 选择的Wish店铺(目标店铺)
        /// </summary>
        public WishShop SelectShop 
        {
            get { return this._selectShop; }
            set
            {
                if (this._selectShop != value)
                {
                    this._selectShop = value;
                    this.OnPropertyChanged("SelectShop");
                }
            }
        }

        public ShopBLL WishShopBLL { get; private set; }

        /// <summary>
        /// Copied into each category's ValueRate alongside the two operation settings.
        /// </summary>
        private double _multiples;

        public double Multiples 
        {
            get { return this._multiples; }
            set
            {
                if (this._multiples != value)
                {
                    this._multiples = value;
                    this.OnPropertyChanged("Multiples");
                }
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 更改公共属性集合
        /// </summary>
        public void AgainInitialize(object sender, EventArgs e)
        {
            //颜色是否有修改的标志
            Boolean same = false;
            // Runs whenever the BLL reports a change to common values. First throws
            // InvalidOperationException if AttrDatas has no attribute named "Color".
            ProductAttribute color = this.AttrBLL.AttrDatas.First(attr => attr.AttrName == "Color");

            //原有常用属性
            ProductAttrValue[] actives = color.AttrValue.Where(val => val.IsCommon == true).ToArray();
            //查找选择删除的属性
            ProductAttrValue[] temDels = this.FrequentColorValues.Where(val => actives.Contains(one => one.Value == val.Value) == false).ToArray();

            //查找需要增加的属性
            ProductAttrValue[] adds = actives.Where(val => this.FrequentColorValues.Contains(one => one.Value == val.Value) == false).ToArray();

            //删除或增加选中颜色
            foreach (var item in temDels)
            {
                // Worked example: the common values are now Red and Blue while the list holds Red
                // and Green. Green is removed and Blue is added, leaving Red and Blue. Values are
                // compared by their Value text, not by reference.
                this.FrequentColorValues.Remove(item);
            }
            foreach (var item in adds)
            {
                this.FrequentColorValues.Add(item);
            }
            // Any removal or addition sets same, which triggers color re-matching on every row
            // below.
            if (temDels.Length != 0 || adds.Length != 0)
            {
                same = true;
            }
           
            foreach (ProductAttribute item in this.FrequentSize)
            {
                // Each size attribute's values are replaced by the BLL's current common values
                // under the same name. First throws if that name no longer exists in AttrDatas.
                item.AttrValue = this.AttrBLL.AttrDatas.First(attr => attr.AttrName == item.AttrName).AttrValue.Where(val => val.IsCommon == true).ToArray();
            }

            foreach (TemporaryProductDataCategory item in this.InteractionAttrs)
            {
                // Rows with no size choice skip this step but can still be re-matched for color
                // below.
                if (item.SizeSelected != null && item.SizeSelectedValue != null)
                {
                    // Uses the same add/remove comparison as for colors, applied to the row's own
                    // SizeSelectedValue collection. First throws if the row's size attribute is
                    // missing from FrequentSize.
                    ProductAttrValue[] targetValue = this.FrequentSize.First(attr => attr.AttrName == item.SizeSelected.AttrName).AttrValue;

                    //修改前的交互属性值
                    ProductAttrValue[] temSelvalues = item.SizeSelectedValue.Where(val => targetValue.Contains(one => one.Value == val.Value) == false).ToArray();
                    //修改后的交互属性值
                    ProductAttrValue[] selvalues = targetValue.Where(val => item.SizeSelectedValue.Contains(one => one.Value == val.Value) == false).ToArray();

                    //删除或增加选中属性
                    foreach (var itemTem in temSelvalues)
                    {
                        item.SizeSelectedValue.Remove(itemTem);
                    }
                    foreach (var itemTem in selvalues)
                    {
                        item.SizeSelectedValue.Add(itemTem);
                    }
                    // Re-maps the row's source size values against the refreshed allowed list.
                    item.MatchingSizeAttrValues();
                }
                //只有在更改收集的颜色才会匹配颜色值
                if (same)
                {
                    // Uses the row's current color converter. MatchingColorAttrValues ignores a
                    // null converter.
                    this.MatchingColorAttrValues(item.OtherColorSelected);
                }
            }
        }
        /// <summary>
        /// 初始化属性
        /// </summary>
        public void Initialize()
        {
            // Attributes are loaded only when the BLL has none cached, so reopening the dialog
            // reuses the existing list.
            if (this.AttrBLL.AttrDatas == null || this.AttrBLL.AttrDatas.Count == 0)
            {
                this.AttrBLL.GetAllAttribute();
            }

            // Works from a ProductAttribute.Copy of the Color attribute. First throws if there is
            // none.
            ProductAttribute color = ProductAttribute.Copy(this.AttrBLL.AttrDatas.First(attr => attr.AttrName == "Color"));
            this.FrequentColorValues = new ObservableCollection<ProductAttrValue>(ProductAttrValue.Copys(color, color.AttrValue));

            List<ProductAttribute> sizes = new List<ProductAttribute>(ProductAttribute.Copys(this.AttrBLL.AttrDatas.ToArray(), null));
            // List.Remove drops the first element equal to color under ProductAttribute's
            // equality. If none is equal, the list keeps all its entries.
            sizes.Remove(color);
            this.FrequentSize = sizes.ToArray();
        }

        /// <summary>
        /// 匹配颜色值
        /// </summary>
        private void MatchingColorAttrValues(ProductAttributeConverter attr)
        {
            // A null converter, or one without values, leaves everything unchanged.
            if (attr != null && attr.AttrValue != null)
            {
                foreach (ProductAttrValueConverter value in attr.AttrValue)
                {
                    // The comparison ignores spaces and case, so source "Light Blue" matches the
                    // common value "LightBlue" and the common spelling is written back.
                    ProductAttrValue temValue = this.FrequentColorValues.FirstOrDefault(val => val.Value.Replace(" ", "").ToLower() == value.OtherShopValue.Replace(" ", "").ToLower());
                    if (temValue != null)
                    {
                        value.WishShopAttrValue = temValue.Value;
                    }
                    else
                    {
                        // With no common match, the normalized source text is used instead, so
                        // "Dark Red" becomes "darkred".
                        value.WishShopAttrValue = value.OtherShopValue.Replace(" ", "").ToLower();
                    }
                }
            }
        }

        /// <summary>
        /// 设置批量操作，以及价格 （用在“对话框确认”按钮）
        /// </summary>
        public void SetOperationAndPriceOperationType()
        {
            // Performs the same copying that BtnYes_Click does when confirming, but for the
            // separate set-up button.
            foreach (TemporaryProductDataCategory item in this.InteractionAttrs)
            {
                item.DataCategory.PriceOperationType = this._setPriceOperation;
                item.DataCategory.Operation = this._setOperation;
                item.DataCategory.ValueRate = this.Multiples;
            }
        }
        #endregion

        #region IDataErrorInfo接口
        public string Error 
        {
            get 
            {
                // Only SelectShop is checked.
                string[] errors = new string[] { this["SelectShop"]};
                // Blank messages are dropped before joining with new lines, so when there are no
                // messages the result is an empty string.
                return string.Join(Environment.NewLine, errors.Where(val => string.IsNullOrWhiteSpace(val) == false));
            }
        }

        public string this[string columnName]
        {
            get 
            {
                // Every column reports no error.
                return string.Empty;
            }
        } 
        #endregion
    }

    /// <summary>
    /// Wraps one incoming ProductDataCategory as a dialog row. It pairs the category's source
    /// attributes chosen as color and as size with the target size attribute and its allowed
    /// values.
    /// </summary>
    public class TemporaryProductDataCategory : INotifyPropertyChanged
    {
        #region 构造函数
        public TemporaryProductDataCategory(ProductDataCategory dataCategory)
        {
            this.DataCategory = dataCategory;
        }
        #endregion

        #region INotifyPropertyChanged接口
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 公共属性

        private ProductAttribute _sizeSelected;
        /// <summary>
        /// 尺码属性
        /// </summary>
        public ProductAttribute SizeSelected
        {
            get { return this._sizeSelected; }
            set
            {
                if (this._sizeSelected != value)
                {
                    // The row keeps a copy of the chosen attribute with its values narrowed to
                    // common ones. value must not be null, and OtherSizeSelected must already be
                    // set, or the lines below throw.
                    this._sizeSelected = ProductAttribute.Copy(value);
                    this.OnPropertyChanged("SizeSelected");
                    this._sizeSelected.AttrValue = this._sizeSelected.AttrValue.Where(v => v.IsCommon == true).ToArray();
                    this.OtherSizeSelected.WishShopAttributeName = value.AttrName;
                    // Whatever name was assigned on the line above, the source size converter ends
                    // up named "Size".
                    this._otherSizeSelected.WishShopAttributeName = "Size";
                    // SizeSelectedValue is built from value.AttrValue, the attribute passed in.
                    this.SizeSelectedValue = new ObservableCollection<ProductAttrValue>(value.AttrValue);
                    this.MatchingSizeAttrValues();
                }
            }
        }


        private ProductDataCategory _dataCategory;

        /// <summary>
        /// 商品数据
        /// </summary>
        public ProductDataCategory DataCategory
        {
            get { return this._dataCategory; }
            private set
            {
                if (this._dataCategory != value)
                {
                    this._dataCategory = value;
                }
            }
        }

        private ProductAttributeConverter _otherColorSelected;

        /// <summary>
        /// 被选中的色彩的属性
        /// </summary>
        public ProductAttributeConverter OtherColorSelected
        {
            get { return this._otherColorSelected; }
            set
            {
                // The comparison is by reference, so reselecting the same converter does nothing.
                if (this._otherColorSelected != value)
                {
                    //将保存颜色属性的属性名设为空，保证其他属性不比颜色匹配来的快
                    if (this._otherColorSelected != null)
                    {
                        this._otherColorSelected.WishShopAttributeName = null;
                    }
                    this._otherColorSelected = value;
                    this.OnPropertyChanged("OtherColorSelected");
                    // value must not be null: this line throws after the field has already been
                    // replaced.
                    value.WishShopAttributeName = "Color";
                    if (this.OnAttrSelectedChange != null && this.OtherColorSelected !=null)
                    {
                        // Lets the view model map this converter's values to the common colors
                        // right away.
                        this.OnAttrSelectedChange(this._otherColorSelected);
                    }
                }
            }
        }

        private ProductAttributeConverter _otherSizeSelected;

        /// <summary>
        /// 被选中的大小的属性
        /// </summary>
        public ProductAttributeConverter OtherSizeSelected
        {
            get { return this._otherSizeSelected; }
            set
            {
                if (this._otherSizeSelected != value)
                {
                    //将保存尺寸的属性名设为空，保证其他属性不比尺寸匹配来的快
                    if (this._otherSizeSelected != null)
                    {
                        this._otherSizeSelected.WishShopAttributeName = null;
                    }
                    this._otherSizeSelected = value;
                    this.OnPropertyChanged("OtherSizeSelected");
                   
                    // The name "Size" is assigned in the SizeSelected setter, not here. Matching
                    // does nothing until SizeSelected is also set.
                    this.MatchingSizeAttrValues();
                }
            }
        }

        private ObservableCollection<ProductAttrValue> _sizeSelectedValue;

        /// <summary>
        /// 尺码属性下的属性值
        /// </summary>
        public ObservableCollection<ProductAttrValue> SizeSelectedValue
        {
            get { return this._sizeSelectedValue; }
            set
            {
                if (this._sizeSelectedValue != value)
                {
                    this._sizeSelectedValue = value;
                    this.OnPropertyChanged("SizeSelectedValue");
                }
            }
        }
        /// <summary>
        /// Set by the view model to MatchingColorAttrValues for every row.
        /// </summary>
        public AttrSelectedChangedelegate OnAttrSelectedChange { get; set; }
        #endregion
        #region 公共方法
       
        /// <summary>
        /// 匹配尺寸属性值
        /// </summary>
        public void MatchingSizeAttrValues()
        {
            // Both sides must be chosen. SizeSelectedValue is assumed to be filled, which the
            // SizeSelected setter does.
            if (this.OtherSizeSelected != null && this.SizeSelected!=null && this.OtherSizeSelected.AttrValue != null)
            {
                foreach (ProductAttrValueConverter value in this.OtherSizeSelected.AttrValue)
                {
                    // Uses the same space- and case-insensitive comparison as colors, so "X L"
                    // matches "XL" and receives the target's spelling.
                    ProductAttrValue temValue = this.SizeSelectedValue.FirstOrDefault(val => val.Value.Replace(" ", "").ToLower() == value.OtherShopValue.Replace(" ", "").ToLower());
                    if (temValue != null)
                    {
                        value.WishShopAttrValue = temValue.Value;
                    }
                    else if (this.SizeSelected.IsCustom == true)
                    {
                        value.WishShopAttrValue = value.OtherShopValue;
                    }
                }

            }
        }

        #endregion

        /// <summary>
        /// Signature of the callback a row raises when its color attribute changes.
        /// </summary>
        public delegate void AttrSelectedChangedelegate(ProductAttributeConverter attr);
    }
}
