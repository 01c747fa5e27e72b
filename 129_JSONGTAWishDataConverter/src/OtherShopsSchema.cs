/*
 * Maps a supplier's product attributes onto Wish attributes as objects that raise PropertyChanged
 * whenever a property really changes. TemporaryProductDataCategory wraps one ProductDataCategory
 * and tracks the chosen Wish size attribute plus the supplier-side color and size converters.
 * Choosing either size side re-runs MatchingSizeAttrValues, which copies a Wish size value onto
 * each supplier size value whose text matches when spaces and case are ignored.
 * ProductAttributeConverter groups ProductAttrValueConverter entries, and each entry reports
 * itself invalid through IDataErrorInfo while its Wish value is blank. ProductDataCategory carries
 * the category name and id, its attribute converters, a rate and two nullable enum choices, and
 * WSInteractionLang supplies the localized message text that the validation returns.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.DataConverter
{
/// <summary>
        /// 临时产品数据种类
        /// </summary>
        public class TemporaryProductDataCategory : INotifyPropertyChanged
        {
            /// <summary>
            /// 属性变更事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 属性变更通知服务
            /// </summary>
            /// <param name="propertyName"></param>
            private void OnPropertyChanged(string propertyName)
            {
                // The null-conditional call makes raising a no-op while no handler is attached, so
                // every setter can notify without checking for subscribers first.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Holds whatever ProductAttribute.Copy returns for the assigned value; the IsCommon
            /// filtering in the setter is applied to that returned object.
            /// </summary>
            ProductAttribute _sizeSelected;

            /// <summary>
            /// 选择的尺寸
            /// </summary>
            public ProductAttribute SizeSelected
            {
                get { return _sizeSelected; }
                set
                {
                    // Assigning the value already held does nothing, so no notification is raised
                    // and no rematch runs.
                    if (_sizeSelected != value)
                    {
                        _sizeSelected = ProductAttribute.Copy(value);
                        // The notification is raised before the AttrValue filtering, so a handler
                        // that reads SizeSelected during the event still sees the unfiltered
                        // values.
                        OnPropertyChanged(nameof(SizeSelected));
                        // Keeps only the entries flagged IsCommon; for example values S (common),
                        // M (not common) and L (common) leave S and L.
                        _sizeSelected.AttrValue = _sizeSelected.AttrValue.Where(v => v.IsCommon).ToArray();
                        // OtherSizeSelected must already be set before SizeSelected is assigned,
                        // because it is dereferenced here without a null check.
                        OtherSizeSelected.WishShopAttributeName = value.AttrName;
                        // This assignment runs after the one above, so the size converter ends up
                        // with WishShopAttributeName "Size".
                        _otherSizeSelected.WishShopAttributeName = "Size";
                        // Built from the value passed in rather than the filtered copy, so the
                        // matching candidates also include entries whose IsCommon is false.
                        SizeSelectedValue = new System.Collections.ObjectModel.ObservableCollection<ProductAttrValue>(value.AttrValue);
                        // Runs after SizeSelectedValue has been replaced, so matching uses the new
                        // candidate list.
                        MatchingSizeAttrValues();
                    }
                }
            }

            /// <summary>
            /// Written only through the private setter, which the constructor uses; no change
            /// notification is raised for it.
            /// </summary>
            private ProductDataCategory _dataCategory;

            /// <summary>
            ///临时的产品数据
            /// </summary>
            public ProductDataCategory DataCategory
            {
                get { return _dataCategory; }
                private set
                {
                    if (_dataCategory != value)
                    {
                        _dataCategory = value;
                    }
                }
            }


            /// <summary>
            /// 选择其他颜色
            /// </summary>
            private ProductAttributeConverter _otherColorSelected;

            /// <summary>
            /// 选择其他颜色
            /// </summary>
            public ProductAttributeConverter OtherColorSelected
            {
                get { return _otherColorSelected; }
                set
                {
                    if (_otherColorSelected != value)
                    {
                        // Clears the Wish name on the converter being replaced, so only the
                        // current color selection carries "Color".
                        if (_otherColorSelected != null)
                        {
                            _otherColorSelected.WishShopAttributeName = null;
                        }
                        _otherColorSelected = value;
                        OnPropertyChanged(nameof(OtherColorSelected));
                        // Assigning null still raises PropertyChanged but gives no converter a
                        // name.
                        if (_otherColorSelected != null)
                        {
                            _otherColorSelected.WishShopAttributeName = "Color";
                        }
                        // The callback fires only when a delegate is assigned and the new
                        // selection is not null, so clearing the color selection reports nothing
                        // through it.
                        if (OnAttrSelectedChange != null && OtherColorSelected != null)
                        {
                            OnAttrSelectedChange(_otherColorSelected);
                        }
                    }
                }
            }


            /// <summary>
            /// 选择其他尺寸
            /// </summary>
            private ProductAttributeConverter _otherSizeSelected;

            /// <summary>
            /// 选择其他尺寸
            /// </summary>
            public ProductAttributeConverter OtherSizeSelected
            {
                get { return _otherSizeSelected; }
                set
                {
                    if (_otherSizeSelected != value)
                    {
                        // Clears the Wish name on the outgoing converter; the incoming one is not
                        // named here, because only the SizeSelected setter writes "Size".
                        if (_otherSizeSelected != null)
                        {
                            _otherSizeSelected.WishShopAttributeName = null;
                        }
                        _otherSizeSelected = value;
                        OnPropertyChanged(nameof(OtherSizeSelected));
                        // Rematches against the current SizeSelectedValue; it does nothing until
                        // SizeSelected has also been set.
                        MatchingSizeAttrValues();
                    }
                }
            }

            /// <summary>
            /// Candidate Wish size values used by MatchingSizeAttrValues; the SizeSelected setter
            /// replaces the whole collection instead of editing it in place.
            /// </summary>
            private System.Collections.ObjectModel.ObservableCollection<ProductAttrValue> _sizeSelectedValue;

            public System.Collections.ObjectModel.ObservableCollection<ProductAttrValue> SizeSelectedValue
            {
                get { return _sizeSelectedValue; }
                set
                {
                    if (_sizeSelectedValue != value)
                    {
                        _sizeSelectedValue = value;
                        OnPropertyChanged(nameof(SizeSelectedValue));
                    }
                }
            }

            /// <summary>
            /// 属性选项变化事件
            /// </summary>
            public AttrSelectedChangedelegate OnAttrSelectedChange { get; set; }

            /// <summary>
            /// Receives the newly selected color converter from the OtherColorSelected setter.
            /// </summary>
            public delegate void AttrSelectedChangedelegate(ProductAttributeConverter attr);

            /// <summary>
            /// Only the category is supplied, so both size selections start null and
            /// MatchingSizeAttrValues returns without work until both have been assigned.
            /// </summary>
            public TemporaryProductDataCategory(ProductDataCategory dataCategory)
            {
                DataCategory = dataCategory;
            }

            /// <summary>
            /// 匹配尺寸属性
            /// </summary>
            public void MatchingSizeAttrValues()
            {
                // Both sides are required: OtherSizeSelected supplies the supplier values to fill,
                // and SizeSelected being set means its setter has filled SizeSelectedValue.
                if (OtherSizeSelected != null && SizeSelected != null)
                {
                    if (OtherSizeSelected.AttrValue != null)
                    {
                        foreach (var item in OtherSizeSelected.AttrValue)
                        {
                            // Both sides have spaces removed and are lower-cased, and the first
                            // matching candidate wins; for example a supplier value "x l" and a
                            // Wish value "XL" both reduce to "xl", so the item receives "XL".
                            var match = SizeSelectedValue.FirstOrDefault(val => val.Value.Replace(" ", "").ToLower() == item.OtherShopValue.Replace(" ", "").ToLower());
                            // Items without a match keep any WishShopAttrValue they already had,
                            // so earlier or manual choices survive a rematch.
                            if (match != null)
                            {
                                item.WishShopAttrValue = match.Value;
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// 产品属性2
        /// </summary>
        public class ProductAttributeConverter:INotifyPropertyChanged
        {
            /// <summary>
            /// The handler list is kept in an explicit field so that it can carry NonSerialized,
            /// which makes serializers that honor that attribute skip the subscribers.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// 属性变更事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                // Subscriptions are combined into, and removed from, the marked field.
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 属性变更通知服务
            /// </summary>
            /// <param name="propertyName"></param>
            protected void OnPropertyChanged(string propertyName)
            {
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Each property below follows the same pattern: it stores the value and raises
            /// PropertyChanged only when the new value differs.
            /// </summary>
            private string _otherShopAttributeName;
            /// <summary>
            /// 获取或设置其他供应商的属性名称
            /// </summary>
            /// <value>属性名称</value>
            public string OtherShopAttributeName
            {
                get { return _otherShopAttributeName; }
                set
                {
                    if (_otherShopAttributeName != value)
                    {
                        _otherShopAttributeName = value;
                        OnPropertyChanged(nameof(OtherShopAttributeName));
                    }
                }
            }

            private string _otherShopAttributeCn;
            /// <summary>
            /// 获取或设置其他供应商的属性名称(中文)
            /// </summary>
            /// <value>属性名称</value>
            public string OtherShopAttributeNameCn
            {
                get { return _otherShopAttributeCn; }
                set
                {
                    if (_otherShopAttributeCn != value)
                    {
                        _otherShopAttributeCn = value;
                        OnPropertyChanged(nameof(OtherShopAttributeNameCn));
                    }
                }
            }

            private string _otherShopAttributeNameID;
            /// <summary>
            /// 获取或设置其他供应商的属性ID
            /// </summary>
            /// <value>属性名称</value>
            public string OtherShopAttributeID
            {
                get { return _otherShopAttributeNameID; }
                set
                {
                    if (_otherShopAttributeNameID != value)
                    {
                        _otherShopAttributeNameID = value;
                        OnPropertyChanged(nameof(OtherShopAttributeID));
                    }
                }
            }

            /// <summary>
            /// TemporaryProductDataCategory sets this to "Color" or "Size" when the converter is
            /// selected, and back to null when the converter is replaced.
            /// </summary>
            private string _wishShopAttributeName;

            /// <summary>
            /// 获取或设置WISH的商城属性名称
            /// </summary>
            /// <value>属性名称</value>
            public string WishShopAttributeName
            {
                get { return _wishShopAttributeName; }
                set
                {
                    if (_wishShopAttributeName != value)
                    {
                        _wishShopAttributeName = value;
                        OnPropertyChanged(nameof(WishShopAttributeName));
                    }
                }
            }

            /// <summary>
            /// MatchingSizeAttrValues fills these entries with Wish values. Replacing the array
            /// raises a notification here, while editing an entry in place notifies only through
            /// that entry.
            /// </summary>
            private ProductAttrValueConverter[] _attrValue;

            /// <summary>
            /// 属性值集合
            /// </summary>
            public ProductAttrValueConverter[] AttrValue
            {
                get { return _attrValue; }
                set
                {
                    if (_attrValue != value)
                    {
                        _attrValue = value;
                        OnPropertyChanged(nameof(AttrValue));
                    }
                }
            }

           
        }


        /// <summary>
        /// 商品属性值2
        /// </summary>
        public class  ProductAttrValueConverter:INotifyPropertyChanged,IDataErrorInfo
        {
            /// <summary>
            /// As in ProductAttributeConverter, the subscriber list is kept out of serializers that
            /// honor NonSerialized.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 属性变更事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 属性变更通知服务
            /// </summary>
            /// <param name="propertyName"></param>
            protected void OnPropertyChanged(string propertyName)
            {
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// MatchingSizeAttrValues compares this text against the Wish size values after
            /// removing spaces and lower-casing it.
            /// </summary>
            private string _otherShopValue;

            /// <summary>
            /// 获取或设置其他供应商的属性值
            /// </summary>
            /// <value>属性值</value>
            public string OtherShopValue
            {
                get { return _otherShopValue; }
                set
                {
                    if (_otherShopValue != value)
                    {
                        _otherShopValue = value;
                        OnPropertyChanged(nameof(OtherShopValue));
                    }
                }
            }

            private string _otherShopValueID;
            /// <summary>
            /// 获取或设置其他供应商的属性ID
            /// </summary>
            /// <value>属性ID</value>
            public string OtherShopValueID
            {
                get { return _otherShopValueID; }
                set
                {
                    if (_otherShopValueID != value)
                    {
                        _otherShopValueID = value;
                        OnPropertyChanged(nameof(OtherShopValueID));
                    }
                }
            }

            private string _otherShopValueCn;
            /// <summary>
            /// 获取或设置其他供应商的属性值(中文)
            /// </summary>
            /// <value>属性值</value>
            public string OtherShopValueCn
            {
                get { return _otherShopValueCn; }
                set
                {
                    if (_otherShopValueCn != value)
                    {
                        _otherShopValueCn = value;
                        OnPropertyChanged(nameof(OtherShopValueCn));
                    }
                }
            }




            /// <summary>
            /// MatchingSizeAttrValues writes this when it finds a match; it is the only property
            /// the validation below checks.
            /// </summary>
            private string _wishShopAttrValue;

            /// <summary>
            /// 获取或设置WISH的商城属性值
            /// </summary>
            /// <value>属性值</value>
            public string WishShopAttrValue
            {
                get { return _wishShopAttrValue; }
                set
                {
                    if (_wishShopAttrValue != value)
                    {
                        _wishShopAttrValue = value;
                        OnPropertyChanged(nameof(WishShopAttrValue));
                    }
                }
            }

            #region 数据验证

            /// <summary>
            /// 错误信息
            /// </summary>
            public string Error
            {
                // Combines the per-property messages, drops blank ones and joins the rest with
                // newlines; with one checked property the result is either the empty-value message
                // or an empty string.
                get
                {
                    var error = new string[]
                    {
                       
                        this["WishShopAttrValue"]
                    };
                    // Filtering blanks keeps the result free of stray empty lines when some checks
                    // pass.
                    return string.Join(Environment.NewLine, error.Where(val => !string.IsNullOrWhiteSpace(val)));
                }
            }



            /// <summary>
            /// Data binding that reads IDataErrorInfo calls this with a property name; any name
            /// other than WishShopAttrValue returns an empty string, which means no error.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "WishShopAttrValue":
                            {
                                // Null, empty and whitespace-only values such as "  " all count as
                                // missing.
                                if (string.IsNullOrWhiteSpace(WishShopAttrValue))
                                {
                                    // The message comes from the resource lookup, so it follows
                                    // WSInteractionLang.Culture, or the current UI culture when
                                    // that is null.
                                    return WSInteractionLang.AttrValueEmpty;
                                }
                                
                                return string.Empty;
                            }
                       
                    }
                    return string.Empty;
                }
            }
            #endregion
        }


        /// <summary>
        /// 产品数据种类
        /// </summary>
        public class ProductDataCategory:INotifyPropertyChanged
        {
            /// <summary>
            /// The subscriber list is kept out of serializers that honor NonSerialized, as in the
            /// converter classes.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// 属性变更事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 属性变更通知服务
            /// </summary>
            /// <param name="propertyName"></param>
            protected void OnPropertyChanged(string propertyName)
            {
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            /// <summary>
            /// Like the other properties of this class, a change is notified only when the value
            /// actually differs.
            /// </summary>
            private string _categoryName;
            /// <summary>
            /// 获取或设置种类名称
            /// </summary>
            /// <value>种类名称</value>
            public string CategoryName
            {
                get { return _categoryName; }
                set
                {
                    if (_categoryName != value)
                    {
                        _categoryName = value;
                        OnPropertyChanged(nameof(CategoryName));
                    }
                }
            }

            /// <summary>
            /// Starts at zero until assigned; a change is notified only when the number differs.
            /// </summary>
            private Int64 _categoryId;
            /// <summary>
            /// 获取或设置种类ID
            /// </summary>
            /// <value>种类ID</value>
            public Int64 CategoryId
            {
                get { return _categoryId; }
                set
                {
                    if (_categoryId != value)
                    {
                        _categoryId = value;
                        OnPropertyChanged(nameof(CategoryId));
                    }

                }
            }

            /// <summary>
            /// Holds the category's attribute converters; replacing the array notifies, but changes
            /// inside its converters notify only through those converters.
            /// </summary>
            private ProductAttributeConverter[] _dataAttribute;
            /// <summary>
            /// 产品属性
            /// </summary>
            public ProductAttributeConverter[] DataAttribute
            {
                get { return _dataAttribute; }
                set
                {
                    if (_dataAttribute != value)
                    {
                        _dataAttribute = value;
                        OnPropertyChanged(nameof(DataAttribute));
                    }
                }
            }

            /// <summary>
            /// Starts at zero; this type only stores and notifies, and performs no calculation with
            /// the rate.
            /// </summary>
            private double _valueRate;

            /// <summary>
            /// 价格系数
            /// </summary>
            public double ValueRate
            {
                get { return _valueRate; }
                set
                {
                    // Compares doubles exactly, so any difference at all counts as a change and
                    // raises the notification.
                    if (_valueRate != value)
                    {
                        _valueRate = value;
                        OnPropertyChanged(nameof(ValueRate));
                    }
                }
            }

            /// <summary>
            /// Nullable, so an unset value reads as null rather than as Add, the member whose value
            /// is 0.
            /// </summary>
            private Operation? _operation;

            /// <summary>
            /// 运营类型
            /// </summary>
            public Operation? Operation
            {
                get { return _operation; }
                set
                {
                    if (_operation != value)
                    {
                        _operation = value;
                        OnPropertyChanged(nameof(Operation));
                    }
                }
            }

            /// <summary>
            /// Nullable likewise; PriceOperation's zero value is Max, so without null an unset
            /// field would read as Max.
            /// </summary>
            private PriceOperation? _priceOperationType;

            /// <summary>
            /// 价格运营类别
            /// </summary>

            public PriceOperation? PriceOperationType
            {
                get { return _priceOperationType; }
                set
                {
                    if (_priceOperationType != value)
                    {
                        _priceOperationType = value;
                        OnPropertyChanged(nameof(PriceOperationType));
                    }
                }
            }
        }



        /// <summary>
        /// 价格运营
        /// </summary>
        public enum PriceOperation
        {
            /// <summary>
            /// 平均价
            /// </summary>
            [Display(Name = "平均价")]
            Average = 1,
            /// <summary>
            /// 最低价
            /// </summary>
            [Display(Name = "最低价")]
            Min = 2,
            /// <summary>
            /// 最高价
            /// </summary>
            [Display(Name = "最高价 ")]
            Max = 0,
        }


        /// <summary>
        /// 氪点计算方法
        /// </summary>
        public enum Operation
        {
            /// <summary>
            /// 加
            /// </summary>
            [Display(Name = "加")]
            Add = 0,
            /// <summary>
            /// 减
            /// </summary>
            [Display(Name = "减")]
            Subtract = 1,
            /// <summary>
            /// 乘
            /// </summary>
            [Display(Name = "乘")]
            Multiply = 2,
            /// <summary>
            /// 除
            /// </summary>
            [Display(Name = "除")]
            Divide = 3,
        }

        /// <summary>
        /// Compares instances of type T for equality.
        /// </summary>
        /// <typeparam name="T">The type of the instances to compare.</typeparam>
        /// <param name="x">The first instance.</param>
        /// <param name="y">The second instance.</param>
        /// <returns>Returns true if the given instances are conidered equal; otherwise, false.</returns>
        public delegate Boolean EqualsComparer<T>(T x, T y);
        
        
    
    /// <summary>
    /// Strongly typed accessor for the WSInteractionLang resources; each property looks up one key
    /// through a ResourceManager that is created on first use and then cached.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        internal class WSInteractionLang {

            /// <summary>
            /// Created on the first read of ResourceManager and reused by every later lookup.
            /// </summary>
            private static global::System.Resources.ResourceManager resourceMan;

            /// <summary>
            /// Null by default, and in that case lookups use the current thread's UI culture.
            /// </summary>
            private static global::System.Globalization.CultureInfo resourceCulture;

            [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            internal WSInteractionLang() {
            }

            /// <summary>
            ///   返回此类使用的缓存的 ResourceManager 实例。
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager ResourceManager {
                get {
                    // Creation happens without locking, so concurrent first calls may each build a
                    // manager, and whichever is stored last is kept.
                    if (object.ReferenceEquals(resourceMan, null)) {
                        // The base name has to match the embedded resource name in the assembly
                        // that contains this class; otherwise lookups throw
                        // MissingManifestResourceException.
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSON.GTA.Wish.DataConverter.WSInteractionLang", typeof(WSInteractionLang).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }

            /// <summary>
            ///   使用此强类型资源类，为所有资源查找
            ///   重写当前线程的 CurrentUICulture 属性。
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Globalization.CultureInfo Culture {
                get {
                    return resourceCulture;
                }
                set {
                    // Setting this changes the culture for every later lookup through the
                    // properties below.
                    resourceCulture = value;
                }
            }
        
            /// <summary>
            ///   查找类似 您输入的属性值不能为空！ 的本地化字符串。
            /// </summary>
            internal static string AttrValueEmpty {
                get {
                    // Returns null when the key is missing for the chosen culture and all of its
                    // fallbacks; the validation in ProductAttrValueConverter returns this text.
                    return ResourceManager.GetString("AttrValueEmpty", resourceCulture);
                }
            }
        
            /// <summary>
            ///   查找类似 导入供应商 的本地化字符串。
            /// </summary>
            internal static string ImportShops {
                get {
                    // Uses the same lookup as AttrValueEmpty, with this key and the shared
                    // culture.
                    return ResourceManager.GetString("ImportShops", resourceCulture);
                }
            }
        
            /// <summary>
            ///   查找类似 您选择的属性不能为空！ 的本地化字符串。
            /// </summary>
            internal static string PricesTypeEmpty {
                get {
                    // Same lookup with its own key; like the others, it is read fresh from the
                    // cached manager on every access.
                    return ResourceManager.GetString("PricesTypeEmpty", resourceCulture);
                }
            }
        
            /// <summary>
            ///   查找类似 产品交互 的本地化字符串。
            /// </summary>
            internal static string ShopInteraction {
                get {
                    // Same lookup pattern, keyed by the property's name.
                    return ResourceManager.GetString("ShopInteraction", resourceCulture);
                }
            }
        
            /// <summary>
            ///   查找类似 产品数据转换完成 的本地化字符串。
            /// </summary>
            internal static string ShopInteractionComplete {
                get {
                    // Same lookup pattern, keyed by the property's name.
                    return ResourceManager.GetString("ShopInteractionComplete", resourceCulture);
                }
            }
        
            /// <summary>
            ///   查找类似 数据转换完成。。。 的本地化字符串。
            /// </summary>
            internal static string ShopInteractionEnd {
                get {
                    // Same lookup pattern, keyed by the property's name.
                    return ResourceManager.GetString("ShopInteractionEnd", resourceCulture);
                }
            }
        
            /// <summary>
            ///   查找类似 产品名称 的本地化字符串。
            /// </summary>
            internal static string ShopInteractionProductName {
                get {
                    // Same lookup pattern, keyed by the property's name; changing Culture
                    // beforehand switches the language of the text returned.
                    return ResourceManager.GetString("ShopInteractionProductName", resourceCulture);
                }
            }
        }
}
