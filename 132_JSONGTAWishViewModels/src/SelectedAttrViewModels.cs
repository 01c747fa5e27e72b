/*
 * Backs an attribute picker that turns checked colour and size values into a product's variant
 * list. A shared attribute service, loaded once in the static constructor, supplies every
 * attribute. Initialize splits them into the "Color" attribute, a frequent-colour subset and the
 * remaining size attributes, and it reruns whenever the service raises OnCommonlyChange. Choosing
 * a size attribute fills SelectedAttrSize, and users may add size or colour values.
 * GenerateVariants takes the checked values, forms every colour-by-size combination and merges the
 * new combinations into Product.Variants, while IDataErrorInfo validates the custom size text
 * against the selected attribute.
 */
using JSON.GTA.UserInterfaceFactory;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.ViewModels
{
    public class SelectedAttrViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Shared by all instances and loaded in the static constructor, so AttrDatas is already
        /// filled when any instance initializes.
        /// </summary>
        static ProductAttrBLL proAttrBLL;

        /// <summary>
        /// Values that CombinationSizeAttrVal merges into SelectedAttrSize; Initialize resets it to
        /// an empty array.
        /// </summary>
        private ProductAttrValue[] _proSizeVal;

        /// <summary>
        /// Runs once, before the first instance is built; the shop is read from
        /// AppContext.CurrentShop at that moment, so later instances use that shop's attributes.
        /// </summary>
        static SelectedAttrViewModels()
        {
            proAttrBLL = ProductAttrBLL.Instances(AppContext.CurrentShop);
            proAttrBLL.GetAllAttribute();
        }
        public SelectedAttrViewModels(WishProduct product)
        {
            Product = product;
            // Each instance re-initializes whenever the shared service raises OnCommonlyChange;
            // the handler stays attached to that static event.
            proAttrBLL.OnCommonlyChange += AgainInitialize;
            Initialize(product);
        }


        Boolean _isWaiting;
        /// <summary>
        /// Rebuilds all attribute sources from the service data and empties the size value list;
        /// any exception is rethrown after IsWaiting is reset.
        /// </summary>
        private void Initialize(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                Message = WishLang.LoadingData;
                // Works on a new list, so removing the colour attribute below leaves the service's
                // AttrDatas as it was.
                var attrs = proAttrBLL.AttrDatas.ToList();

                // ColorAttr is static, so each instance's Initialize replaces the value every
                // instance sees. Initialize requires an attribute named exactly "Color", because
                // the next line reads its values.
                ColorAttr = attrs.FirstOrDefault(a => a.AttrName == "Color");

                var fAttrs = new List<ProductAttrValue>();
                // Only colour values flagged IsCommon go into the frequent list, produced through
                // ProductAttrValue.Copys.
                fAttrs.AddRange(ProductAttrValue.Copys(ColorAttr, ColorAttr.AttrValue.Where(v => v.IsCommon).ToArray()));
                // A new attribute with the colour attribute's name, help text, custom flag and
                // validation rule, but holding only the common values; AddColorAtrtValue can grow
                // it later.
                FrequentColorAttr =new ProductAttribute() { 
                 AttrName=ColorAttr.AttrName,HelpDescribe=ColorAttr.HelpDescribe, IsCustom=ColorAttr.IsCustom,
                  RegularValidation=ColorAttr.RegularValidation,AttrValue=fAttrs.ToArray() };

                attrs.Remove(ColorAttr);
                // The size sources come from ProductAttribute.Copys over the remaining attributes,
                // while AttrsSource below wraps the remaining array itself.
                SizeAttrsSource = ProductAttribute.Copys(attrs.ToArray());

                var _sources = new List<object>();
                // The list holds one element, the whole array, not the attributes one by one.
                _sources.Add(attrs.ToArray());
                AttrsSource = _sources;

                List<ProductAttrValue> ss = new List<ProductAttrValue>();

                // The merge base and the visible size values both start empty until a size
                // attribute is selected.
                _proSizeVal = SelectedAttrSize = ss.ToArray();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.IsWaiting = false;
            }
        }

        /// <summary>
        /// Handles OnCommonlyChange. It rebuilds the sources and reselects the same-named attribute
        /// from the fresh SizeAttrsSource, and that setter then rebuilds SelectedAttrSize and
        /// clears CustomSizeValue.
        /// </summary>
        public void AgainInitialize(object sender, EventArgs e)
        {
            try
            {
                IsWaiting = true;
                Message = WishLang.LoadingData;
                Initialize(Product);
                if (SelectedAttr != null)
                {
                    // First throws if the refreshed data no longer has an attribute with this
                    // name.
                    SelectedAttr = SizeAttrsSource.First(v => v.AttrName == SelectedAttr.AttrName);

                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.IsWaiting = false;
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, as Message does
        /// too.
        /// </summary>
        public Boolean IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                }
                OnPropertyChanged("IsWaiting");
            }
        }
        String _message;
        public String Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                }
                OnPropertyChanged("Message");
            }
        }

        ProductAttrValue[] _selectedAttrSize;
        public ProductAttrValue[] SelectedAttrSize
        {
            get { return _selectedAttrSize; }
            set {if(_selectedAttrSize!=value) {
                _selectedAttrSize=value;
                OnPropertyChanged("SelectedAttrSize");
            } }
        }
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        private ProductAttribute _frequentColorAttr;
        public ProductAttribute FrequentColorAttr
        {
            get { return _frequentColorAttr; }
            set { if (_frequentColorAttr != value) { _frequentColorAttr = value; OnPropertyChanged("FrequentColorAttr"); } }
        }

        private static ProductAttribute _colorAttr;
        /// <summary>
        /// Static and raises no notification; AddColorAtrtValue looks up colours here that
        /// FrequentColorAttr does not yet hold.
        /// </summary>
        public static ProductAttribute ColorAttr { get { return _colorAttr; } set {if(_colorAttr!=value){_colorAttr=value; } } }

        private List<Object> _attrsSource;
        /// <summary>
        /// Raises no notification; Initialize replaces it with a fresh list.
        /// </summary>
        public List<Object> AttrsSource { get { return _attrsSource; } set {if(_attrsSource!=value){_attrsSource=value; } } }

        ProductAttribute[] _sizeattrsSource;
        public ProductAttribute[] SizeAttrsSource
        {
            get { return _sizeattrsSource; }
            set {
                if (_sizeattrsSource != value)
                {
                    _sizeattrsSource = value;
                    OnPropertyChanged("SizeAttrsSource");
                }
            }
        }

        WishProduct _product;
        public WishProduct Product
        {
            get { return _product; }
            set {if(_product!=value){_product=value;
            OnPropertyChanged("Product");           
            }}
        }

        String _customSizeValue;
        public String CustomSizeValue { get { return _customSizeValue; } 
        set {if(_customSizeValue!=value){
            _customSizeValue=value;
            OnPropertyChanged("CustomSizeValue");
        }  } }

        /// <summary>
        /// Reports only the custom size check, so a non-blank Error makes AddSizeAtrtValue refuse.
        /// </summary>
        public string Error
        {
            get { return this["CustomSizeValue"]; }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "CustomSizeValue":
                        {
                            // Blank input counts as valid, so an empty box shows no error.
                            if (String.IsNullOrWhiteSpace(CustomSizeValue))
                            {
                                return string.Empty;
                            }
                            // Non-blank text is checked by the selected attribute's VerifyValues,
                            // and the text it returns is the error message.
                            return SelectedAttr.VerifyValues(CustomSizeValue);
                        }
                    default:
                        return string.Empty;

                }
            }

        }

        ProductAttribute _selectedAttr;
        public ProductAttribute SelectedAttr
        {
            get { return _selectedAttr; }
            set {
                // Null and the current attribute are ignored, so the size values and custom text
                // reset only on a real change.
                if(_selectedAttr!=value&&value!=null){
                    _selectedAttr=value;
                    OnPropertyChanged("SelectedAttr");
                    //获取选择尺寸属性得值集合
                    CombinationSizeAttrVal(_selectedAttr);
                    CustomSizeValue = null;
                }            
            }
        }


        /// <summary>
        /// 获取选择尺寸属性得值集合
        /// </summary>
        /// <param name="attr"></param>
        void CombinationSizeAttrVal(ProductAttribute attr)
        {
            // Uses the attribute's common values, or all of its values when none is common. It
            // then lets _proSizeVal entries replace entries with the same Value and appends them
            // last. For example, commons S and M with _proSizeVal holding another M give S, then
            // that M.
            if (attr != null)
            {
                var ss = new List<ProductAttrValue>();

                if (attr.AttrValue != null)
                {
                    // Adding one common value to an attribute that had none switches the list from
                    // all values to the common ones only.
                    var commons = attr.AttrValue.Where(v => v.IsCommon).ToArray();
                    if (commons.Length > 0)
                    {
                        ss.AddRange(commons);
                    }
                    else
                    {
                        ss.AddRange(attr.AttrValue);
                    }
                }

                if (_proSizeVal != null)
                {
                    foreach (var item in _proSizeVal)
                    {
                        if (ss.Contains(v => v.Value == item.Value))
                        {
                            ss.RemoveAll(v => v.Value == item.Value);
                        }
                    }

                    ss.AddRange(_proSizeVal);
                }

                SelectedAttrSize = ss.ToArray();
            }
        }

        ProductAttrValue[] _selectSizeValues;
        public ProductAttrValue[] SelectSizeValues { get { return _selectSizeValues; } set {if(_selectSizeValues!=value){_selectSizeValues=value; } } }

        ProductAttrValue[] _selectColorValues;

        public ProductAttrValue[] SelectColorValues { get { return _selectColorValues; } set {if(_selectColorValues!=value){_selectColorValues=value; } } }
        

        /// <summary>
        /// Takes the checked values of the selected attribute; SelectedAttr must be set first.
        /// </summary>
        public void GetSizeValue()
        {
            SelectSizeValues = SelectedAttr.AttrValue.Where(v => v.IsCheck).ToArray();
        }

        /// <summary>
        /// Scans AttrsSource for ProductAttribute items named "Color" and keeps the checked values
        /// of the first match. Other items are skipped, and SelectColorValues stays as it was when
        /// none matches.
        /// </summary>
        public void GetColorValue()
        {
            foreach (var item in AttrsSource)
            {

                if (item is ProductAttribute)
                {
                    if (((ProductAttribute)item).AttrName == "Color")
                    {
                        SelectColorValues = ((ProductAttribute)item).AttrValue.Where(v => v.IsCheck).ToArray();
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// 生成变体
        /// </summary>
        public void GenerateVariants()
        {
            // Builds attributes from the checked values, expands them into combinations and writes
            // the merged variants to Product.Variants.
            VariationsComputing(GenerateVariantsAttrs());
        }

        /// <summary>
        /// 生成属性
        /// </summary>
        /// <returns></returns>
        ProductAttribute[] GenerateVariantsAttrs()
        {
            // Holds at most two attributes, colour first and then size, so each combination lists
            // colour before size.
            var list = new List<ProductAttribute>();
            var selectColors = FrequentColorAttr.AttrValue.Where(v => v.IsCheck);
            if (selectColors.Count() > 0)
            {
                var colorAttr = new ProductAttribute();
                colorAttr.AttrName = FrequentColorAttr.AttrName;
                colorAttr.AttrValue = FrequentColorAttr.AttrValue.Where(v => v.IsCheck).ToArray();
                list.Add(colorAttr);
            }



            if (SelectedAttrSize != null)
            {
                if (SelectedAttrSize.Where(v => v.IsCheck).Count() > 0)
                {

                    var sizeAttr = new ProductAttribute();
                    // VariationsComputing treats every attribute not named "Color" as the size,
                    // whatever this name is.
                    sizeAttr.AttrName = "尺码";
                    sizeAttr.AttrValue = SelectedAttrSize.Where(v => v.IsCheck).ToArray();
                    list.Add(sizeAttr);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// 生成变体列表
        /// </summary>
        /// <param name="attrs">产品属性源数据</param>
        /// <returns></returns>
        List<ProductAttribute[]> GenerateVariants(ProductAttribute[] attrs)
        {
            // Returns the Cartesian product of the attributes' values, each combination an array
            // of single-value attributes in input order; empty input gives an empty list.
            List<ProductAttribute[]> list = new List<ProductAttribute[]>();
            List<ProductAttribute> eachlist = new List<ProductAttribute>();
            StartGenerating(eachlist, attrs, 0, list);
            return list;
        }

        /// <summary>
        /// 开始生成
        /// </summary>
        /// <param name="eachlist"></param>
        /// <param name="attrs"></param>
        /// <param name="index"></param>
        /// <param name="ss"></param>
        void StartGenerating(List<ProductAttribute> eachlist, ProductAttribute[] attrs, int index, List<ProductAttribute[]> ss)
        {
            // eachlist is the partial combination built so far, shared across the recursion; index
            // is the attribute being expanded.
            if (eachlist == null)
                return;
            if (attrs == null || attrs.Length <= 0)
                return;
            // Snapshot of the prefix, so each loop pass can restore eachlist after appending one
            // value.
            List<ProductAttribute> tempeachlist = new List<ProductAttribute>();
            foreach (ProductAttribute each in eachlist)
            {
                tempeachlist.Add(each);
            }
            // For attributes before the last, each value is appended and the next index is
            // expanded. Color {Red, Blue} with 尺码 {S, M, L} yields six combinations: Red-S, Red-M,
            // Red-L, then Blue-S, Blue-M, Blue-L.
            if (index < attrs.Length - 1)
            {
                for (int i = 0; i < attrs[index].AttrValue.Length; ++i)
                {
                    eachlist.Add(new ProductAttribute() { AttrName = attrs[index].AttrName, AttrValue = new ProductAttrValue[] { attrs[index].AttrValue[i] } });
                    StartGenerating(eachlist, attrs, index + 1, ss);
                    eachlist.Clear();
                    eachlist.AddRange(tempeachlist);
                }
            }
            else if (index == attrs.Length - 1)
            {
                // For the last attribute, each value completes one combination, stored as an array
                // so the later clear of eachlist does not change it.
                for (int i = 0; i < attrs[index].AttrValue.Length; ++i)
                {
                    eachlist.Add(new ProductAttribute() { AttrName = attrs[index].AttrName, AttrValue = new ProductAttrValue[] { attrs[index].AttrValue[i] } });
                    ss.Add(eachlist.ToArray());
                    eachlist.Clear();
                    eachlist.AddRange(tempeachlist);
                }
            }

        }

        void VariationsComputing(ProductAttribute[] attrs)
        {

            // Merges the combinations into Product.Variants: existing variants are kept,
            // combinations already present are skipped, and new ones copy price, shipping and
            // inventory from the first existing variant.
            if (attrs != null)
            {
                //变体属性列表
                var GenerateVariants = this.GenerateVariants(attrs);

                var varList = new List<WishProductVariants>();

                WishProductVariants varOrg = null;
                if (Product.Variants != null && Product.Variants.Length > 0)
                {
                    // A lone variant with blank Color and Size is left out of the result, though
                    // it still supplies the copied values.
                    if (Product.Variants.Length != 1 || (!string.IsNullOrWhiteSpace(Product.Variants[0].Color)
                        || !string.IsNullOrWhiteSpace(Product.Variants[0].Size)))
                    { varList.AddRange(Product.Variants); }
                    varOrg = Product.Variants[0];
                }



                foreach (var sizes in GenerateVariants)
                {
                    // Any attribute not named "Color" sets Size.
                    var varOne = new WishProductVariants(Product) { isNew = true };
                    foreach (var item in sizes)
                    {
                        if (item.AttrName == "Color")
                        {
                            varOne.Color = item.AttrValue[0].Value;
                        }
                        else
                        {
                            varOne.Size = item.AttrValue[0].Value;
                        }
                    }
                    // Matches on Color and Size, ignoring case under the current culture. New
                    // variants also enter varList, so a repeated combination is added only once.
                    var orgOne = varList.FirstOrDefault(x => String.Equals(x.Color, varOne.Color, StringComparison.CurrentCultureIgnoreCase) && String.Equals(x.Size, varOne.Size, StringComparison.CurrentCultureIgnoreCase));
                    if (orgOne == null)
                    {
                        // For example, one blank variant priced 10 with Red, S and M checked gives
                        // Red/S and Red/M, both priced 10, and the blank variant is dropped.
                        if (varOrg != null)
                        {
                            varOne.Msrp = varOrg.Msrp;
                            varOne.Price = varOrg.Price;
                            varOne.ShippingCost = varOrg.ShippingCost;
                            varOne.ShippingMaxTime = varOrg.ShippingMaxTime;
                            varOne.ShippingMinTime = varOrg.ShippingMinTime;
                            varOne.Inventory = varOrg.Inventory;
                        }
                        varList.Add(varOne);
                    }
                    else
                        continue;
                }

                // With nothing kept or generated, such as no checked values and only a blank
                // variant before, one new default variant is added so the result is never empty.
                if (varList.Count == 0)
                {
                    varList.Add(new WishProductVariants(Product));
                }

                // Sorted by VariantsID, highest first.
                Product.Variants = varList.OrderByDescending(v => v.VariantsID).ToArray();
            }
        }

        //添加一个属性值
        public bool AddSizeAtrtValue(String val)
        {
            // Error checks CustomSizeValue, not val; on failure a message is shown and nothing
            // changes.
            if (!String.IsNullOrWhiteSpace(Error))
            {
                Factory.Message.ShowMessage(WishLang.InputSizeError);
                return false;
            }

            if (SelectedAttr != null && !String.IsNullOrWhiteSpace(val))
            {
                List<ProductAttrValue> values;
                if (SelectedAttr.AttrValue != null)
                {
                    values = new List<ProductAttrValue>(SelectedAttr.AttrValue);
                }
                else
                {
                    values = new List<ProductAttrValue>();
                }

                // Exact, case-sensitive match on Value; a value that already exists is only
                // checked.
                var OrgAttr = values.FirstOrDefault(v => v.Value == val);
                if (OrgAttr == null)
                {
                    // New values are flagged common, so the rebuild below shows them in
                    // SelectedAttrSize.
                    var newVal = new ProductAttrValue(SelectedAttr) { Value = val, IsUserIncrease = true, IsCommon = true };

                    values.Add(newVal);
                    SelectedAttr.AttrValue = values.ToArray();
                    //获取选择尺寸属性得值集合
                    CombinationSizeAttrVal(SelectedAttr);
                    // Checks the new value after a 200 ms delay through ThreadProxy.Execute, once
                    // the rebuilt list is in place.
                    ThreadProxy.Execute<ProductAttrValue>(x =>
                    {
                        System.Threading.Thread.Sleep(200);
                        x.IsCheck = true;
                    }, newVal, null, null);


                }
                else
                {
                    OrgAttr.IsCheck = true;
                }

                // Returns true also when the value already existed.
                return true;
            }


            return false;

        }


        public bool AddColorAtrtValue(String val)
        {

            // Only colours that the full ColorAttr already has can be added. Unknown text shows
            // WishLang.NoCustom, yet the method still returns true.
            if (FrequentColorAttr != null && !String.IsNullOrWhiteSpace(val))
            {
                List<ProductAttrValue> values;
                if (FrequentColorAttr.AttrValue != null)
                {
                    values = new List<ProductAttrValue>(FrequentColorAttr.AttrValue);
                }
                else
                {
                    values = new List<ProductAttrValue>();
                }
                var OrgAttr = values.FirstOrDefault(v => v.Value == val);
                if (OrgAttr == null)
                {
                    // The value object comes from the static ColorAttr itself, so checking it also
                    // sets IsCheck on that shared instance.
                    var copy = ColorAttr.AttrValue.FirstOrDefault(v => v.Value == val);
                    if (copy != null)
                    {
                        values.Add(copy);
                        FrequentColorAttr.AttrValue = values.ToArray();
                        ThreadProxy.Execute<ProductAttrValue>(x =>
                        {
                            System.Threading.Thread.Sleep(200);
                            x.IsCheck = true;
                        }, copy, null, null);
                    }
                    else
                    {
                        Factory.Message.ShowMessage(WishLang.NoCustom);
                    }
                }
                else
                {
                    OrgAttr.IsCheck = true;
                }

                return true;
            }
            return false;
        }
    }
}
