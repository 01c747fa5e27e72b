/*
 * Maps captured SKU property values to 1688 attribute values for one SKU attribute, with change
 * notification and validation for data binding. Setting CaptureSkuPricePro collects the property
 * values that carry images into Images. Setting SelectProperty then rebuilds MatchAttributeValue:
 * it makes one CaptureValues entry per captured value, or per combination of values when several
 * properties are selected, and tries to pre-select a 1688 value for each. SkuAttribute and a
 * non-empty CaptureSkuPricePro must be set before SelectProperty, because its setter reads
 * SkuAttribute.Values, Images and the SKU list. Each entry keeps a reference to its owner so it
 * can check the owner's list for duplicate selections, and the owner's Error gathers the entries'
 * errors.
 */
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Ali.CaptureData;
using JSON.GTA.Ali.Entity;
using JSON.GTA.CaptureData;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali
{
    /// <summary>
    /// Sku属性匹配
    /// </summary>
    public class MatchSkuPropertyData : INotifyPropertyChanged, IDataErrorInfo, ITranslate
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Property values from the captured SKUs that have a non-blank image, in SKU order.
        /// Duplicates are kept. SelectProperty reads this to give each entry its CustomImage.
        /// </summary>
        private ProductProperty[] _images;
        public ProductProperty[] Images
        {
            get { return _images; }
            set
            {
                if (_images != value)
                {
                    _images = value;
                    OnPropertyChanged("Images");
                }
            }
        }

        private SkuPriceProperty[] _captureSkuPricePro;
        /// <summary>
        /// 采集的Sku列表
        /// </summary>
        public SkuPriceProperty[] CaptureSkuPricePro
        {
            get { return _captureSkuPricePro; }
            set
            {
                if (_captureSkuPricePro != value)
                {
                    _captureSkuPricePro = value;
                    OnPropertyChanged("CaptureSkuPricePro");
                    // Images is rebuilt only when the new SKU list has elements. A null or empty
                    // list leaves the previous Images in place, or null if none was ever built.
                    if (CaptureSkuPricePro?.Length > 0)
                    {
                        List<ProductProperty> propertys = new List<ProductProperty>();
                        foreach (var sku in CaptureSkuPricePro)
                        {
                            if (sku.SkuPropertyList?.Length > 0)
                            {
                                foreach (var skuValue in sku.SkuPropertyList)
                                {
                                    // A value is kept only if its AttrValueImage is not blank, so
                                    // entries without an image never reach Images.
                                    if (!string.IsNullOrWhiteSpace(skuValue.AttrValueImage))
                                        propertys.Add(skuValue);
                                }
                            }
                        }
                        Images = propertys.ToArray();
                    }
                }
            }
        }

        private AliProductAttribute2ForSku _skuAttribute;
        /// <summary>
        /// 1688属性明细
        /// </summary>
        public AliProductAttribute2ForSku SkuAttribute
        {
            get { return _skuAttribute; }
            set
            {
                if (_skuAttribute != value)
                {
                    _skuAttribute = value;
                    OnPropertyChanged("SkuAttribute");
                }
            }
        }

        private ProductProperty[] _capturePropertyList;
        public ProductProperty[] CapturePropertyList
        {
            get { return _capturePropertyList; }
            set
            {
                if (_capturePropertyList != value)
                {
                    _capturePropertyList = value;
                    OnPropertyChanged("CapturePropertyList");
                }
            }
        }
        private ProductProperty[] _selectProperty;
        /// <summary>
        /// 选择的采集属性
        /// </summary>
        public ProductProperty[] SelectProperty
        {
            get { return _selectProperty; }
            set
            {
                if (_selectProperty != value)
                {
                    _selectProperty = value;
                    OnPropertyChanged("SelectProperty");
                    // A non-empty selection replaces the collection with a new instance, so
                    // bindings get one MatchAttributeValue change. An empty selection clears the
                    // existing instance instead.
                    if (SelectProperty.Length > 0)
                    {
                        MatchAttributeValue = new ObservableCollection<CaptureValues>();
                        if (SelectProperty.Length == 1)
                        {
                            // With a single property, each comma-separated value becomes one
                            // entry. Its 1688 value is chosen directly by an exact match on either
                            // the Chinese or the English name.
                            foreach (var val in SelectProperty[0].PropertyValueName.Split(','))
                            {
                                // Each entry gets this owner, a copy of SkuAttribute.Values made
                                // by ToArray, and the whole captured SKU list.
                                MatchAttributeValue.Add(new CaptureValues(this, val, SkuAttribute.Values.ToArray(), CaptureSkuPricePro));
                                // The entry is found again by its value. If the list repeats a
                                // value, this finds the first entry with it, so the later
                                // duplicate is left unmatched here and is handled by the passes
                                // below.
                                var temp = MatchAttributeValue.FirstOrDefault(v => v.CaptureAttributeValue == val);
                                temp.SelectAliAttributeValue = temp.AliAttributeValue.FirstOrDefault(a => a.Names?.NameCn == val || a.Names?.NameEn == val);
                                // The image comes from the first Images entry whose value name
                                // equals this value exactly. Create receives null when there is no
                                // such entry.
                                temp.CustomImage = AliProductImage.Create(Images.FirstOrDefault(i => val == i.PropertyValueName)?.AttrValueImage);
                            }
                        }
                        else
                        {
                            // Sorting by PropertyName makes the order of the combinations and of
                            // the joined values independent of the order in which properties were
                            // selected.
                            var childProperty = SelectProperty.OrderBy(o => o.PropertyName).ToArray();
                            List<List<int>> loop = new List<List<int>>();
                            foreach (var attri in childProperty)
                            {
                                // One list is built per property from that property's count of
                                // comma-separated values. The list for the property at position j
                                // in childProperty stays at position j in loop.
                                loop.Add(CaptureBLL.Conversion(attri.PropertyValueName.Split(',').Count()));
                            }
                            var tar = CaptureBLL.AllCombinationsOf(loop);
                            // Each combination is read as one index per property. For example,
                            // with Color "Red,Blue" and Size "S,M" sorted in that order, a
                            // combination [1,0] gives vals Blue and S, and the entry value
                            // "Blue,S".
                            foreach (var item in tar)
                            {
                                //属性值列表
                                List<string> vals = new List<string>();
                                for (int j = 0; j < loop.Count; j++)
                                {
                                    int th = item[j];
                                    vals.Add(childProperty[j].PropertyValueName.Split(',')[th]);
                                }
                                CaptureValues _tempValue;
                                _tempValue = new CaptureValues(this, string.Join(",",vals), SkuAttribute.Values.ToArray(), CaptureSkuPricePro);
                                // The image is taken from the first Images entry whose value name
                                // equals any single part of the combination. For "Blue,S", an
                                // image on Blue is used.
                                _tempValue.CustomImage = AliProductImage.Create(Images.FirstOrDefault(i => vals.Contains(i.PropertyValueName))?.AttrValueImage);
                                MatchAttributeValue.Add(_tempValue);
                            }
                        }

                        //尝试通过 CaptureAttributeValue 映射 AliProductAttributeValue2
                        foreach (var item in MatchAttributeValue)
                        {
                            // This second pass matches the whole entry value against NameCn only.
                            // A combined value such as "Blue,S" therefore matches only a 1688
                            // value whose Chinese name is exactly that joined string. Entries
                            // already matched are skipped.
                            if (item.SelectAliAttributeValue == null && item.AliAttributeValue.FirstOrDefault(o => o?.Names?.NameCn == item.CaptureAttributeValue) != null)
                            {
                                item.SelectAliAttributeValue = item.AliAttributeValue.FirstOrDefault(o => o?.Names?.NameCn == item.CaptureAttributeValue);
                            }
                        }
                        // This last pass runs in collection order. An entry earlier in the list
                        // gets first pick of the free 1688 values.
                        foreach (var attrie in MatchAttributeValue)
                        {
                            //如果没有找到匹配
                            if (attrie.SelectAliAttributeValue == null)
                            {
                                //则尝试直接将1688属性值的属性值作为选中值去映射。 但需要排除已经选中的其他采集Value属性去自动匹配（只是尝试自动匹配工具）因为选择1688属性值必须是唯一的。
                                foreach (var aliAttrValue in attrie.AliAttributeValue)
                                {
                                    //已经选中的属性
                                    var exist = MatchAttributeValue.FirstOrDefault(s => s.SelectAliAttributeValue == aliAttrValue);
                                    //刚好这个属性没有被选中且不是未映射Value
                                    if (exist == null && aliAttrValue.Id != 0)
                                    {
                                        //设置为选中属性
                                        attrie.SelectAliAttributeValue = aliAttrValue;
                                        // Stopping at the first free value means assignments
                                        // follow the order of AliAttributeValue.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                        MatchAttributeValue?.Clear();
                }
            }
        }

        private bool _isCustom;
        /// <summary>
        /// 自定义
        /// </summary>
        public bool IsCustom
        {
            get { return _isCustom; }
            set
            {
                if (_isCustom != value)
                {
                    _isCustom = value;
                    OnPropertyChanged("IsCustom");
                    // Turning IsCustom on fills a blank CustomAttrValName with the captured value,
                    // but only for entries that already have a 1688 value selected. Names someone
                    // has already set are kept, and turning IsCustom off changes nothing.
                    if (_isCustom &&
                        MatchAttributeValue != null && MatchAttributeValue.Count > 0)
                    {
                        List<CaptureValues> tt = MatchAttributeValue.ToList();
                        for (int i = 0; i < tt.Count(); i++)
                        {
                            if (tt[i].SelectAliAttributeValue != null)
                            {
                                if (tt[i].CustomAttrValName == null || tt[i].CustomAttrValName == "")
                                {
                                    tt[i].CustomAttrValName = tt[i].CaptureAttributeValue;
                                }
                            }
                        }
                    }
                }
            }
        }
        private ObservableCollection<CaptureValues> _matchAttributeValue;
        [TranslateAbleAttribute]
        public ObservableCollection<CaptureValues> MatchAttributeValue
        {
            get { return _matchAttributeValue; }
            set
            {
                if (_matchAttributeValue != value)
                {
                    _matchAttributeValue = value;
                    OnPropertyChanged("MatchAttributeValue");
                }
            }
        }

        /// <summary>
        /// Gathers validation errors for the whole object, which here is only the combined errors
        /// of the entries.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errors = new List<string>();
                errors.Add(this["MatchAttributeValue"]);

                // Blank messages are dropped, so the result is an empty string when nothing is
                // wrong.
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Only "MatchAttributeValue" is validated, by joining the non-blank Error of every entry
        /// with newlines. Any other column name, or a null or empty collection, returns an empty
        /// string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "MatchAttributeValue")
                {
                    if (MatchAttributeValue != null && MatchAttributeValue.Count > 0)
                    {
                        List<string> errors = new List<string>();
                        foreach (var item in MatchAttributeValue)
                        {
                            if (!string.IsNullOrWhiteSpace(item.Error))
                                errors.Add(item.Error);
                        }

                        return string.Join(Environment.NewLine, errors);
                    }
                }
                return string.Empty;
            }
        }
    }
    /// <summary>
    /// One captured value, or a comma-joined combination of values, together with the 1688 value
    /// chosen for it and an optional custom name and image. It is validated against its siblings in
    /// the owner's MatchAttributeValue.
    /// </summary>
    public class CaptureValues : INotifyPropertyChanged, IDataErrorInfo, ITranslate
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 采集属性值对象
        /// </summary>
        /// <param name="captureAttrValue">采集属性值</param>
        /// <param name="aliAttributeValue">1688属性明细</param>
        /// <param name="captureSkuPricePro">采集属性值所属Sku列表</param>
        public CaptureValues(MatchSkuPropertyData owner, string captureAttrValue, AliProductAttributeValue2[] aliAttributeValue, SkuPriceProperty[] captureSkuPricePro)
        {
            CaptureSkuPricePro = captureSkuPricePro;
            // The owner is kept so the duplicate-selection check can scan the owner's
            // MatchAttributeValue.
            OwnerSkuAttribute = owner;
            CaptureAttributeValue = captureAttrValue;
            AliAttributeValue = aliAttributeValue;
        }
        private SkuPriceProperty[] _captureSkuPricePro;
        /// <summary>
        /// 采集的属性值所属Sku列表
        /// </summary>
        public SkuPriceProperty[] CaptureSkuPricePro
        {
            get { return _captureSkuPricePro; }
            set
            {
                if (_captureSkuPricePro != value)
                {
                    _captureSkuPricePro = value;
                    OnPropertyChanged("CaptureSkuPricePro");
                }
            }
        }

        private MatchSkuPropertyData _ownerSkuAttribute;
        public MatchSkuPropertyData OwnerSkuAttribute
        {
            get { return _ownerSkuAttribute; }
            set
            {
                if (_ownerSkuAttribute != value)
                {
                    _ownerSkuAttribute = value;
                    OnPropertyChanged("OwnerSkuAttribute");
                }
            }
        }

        private string _captureAttributeValue;
        /// <summary>
        /// 采集的属性值
        /// </summary>
        public string CaptureAttributeValue
        {
            get { return _captureAttributeValue; }
            set
            {
                if (_captureAttributeValue != value)
                {
                    _captureAttributeValue = value;
                    OnPropertyChanged("CaptureAttributeValue");
                }
            }
        }
        private AliProductAttributeValue2[] _aliAttributeValue;
        /// <summary>
        /// 1688属性明细
        /// </summary>
        public AliProductAttributeValue2[] AliAttributeValue
        {
            get { return _aliAttributeValue; }
            set
            {
                if (_aliAttributeValue != value)
                {
                    _aliAttributeValue = value;
                    OnPropertyChanged("AliAttributeValue");
                }
            }
        }

        private AliProductAttributeValue2 _selectAliAttributeValue;
        /// <summary>
        /// 选中的1688属性明细
        /// </summary>
        public AliProductAttributeValue2 SelectAliAttributeValue
        {
            get { return _selectAliAttributeValue; }
            set
            {
                if (_selectAliAttributeValue != value)
                {
                    _selectAliAttributeValue = value;
                    OnPropertyChanged("SelectAliAttributeValue");
                }
            }
        }

        private string _customAttrValName;
        /// <summary>
        /// 属性值名称
        /// </summary>
        [TranslateAbleAttribute]
        public string CustomAttrValName
        {
            get { return _customAttrValName; }
            set
            {
                if (_customAttrValName != value)
                {
                    _customAttrValName = value;
                    OnPropertyChanged("CustomAttrValName");
                    // Assigning the property again finds the new value already stored, so the
                    // guard stops it and no second notification is raised.
                    CustomAttrValName = value;
                }
            }
        }

        private AliProductImage _customImage;
        /// <summary>
        /// 1688属性图片
        /// </summary>
        public AliProductImage CustomImage
        {
            get { return _customImage; }
            set
            {
                if (_customImage != value)
                {
                    _customImage = value;
                    OnPropertyChanged("CustomImage");
                }
            }
        }

        /// <summary>
        /// 设置属性值图片 自定义属性图片管理
        /// </summary>
        private void setAttrValueCustomData()
        {
            if (OwnerSkuAttribute.SkuAttribute.CustomizedName)
            {
                if (!string.IsNullOrWhiteSpace(CaptureAttributeValue))
                {
                    //简化属性结构后，采集属性值可能是多个属性值组合
                    var captureValues = CaptureAttributeValue.Split(',');
                    foreach (var item in CaptureSkuPricePro)
                    {
                        foreach (var itemValue in item.SkuPropertyList)
                        {
                            if (captureValues.Contains(itemValue.PropertyValueName))
                            {
                                if (OwnerSkuAttribute.IsCustom)
                                    CustomAttrValName = itemValue.PropertyValueName;
                                if (OwnerSkuAttribute.SkuAttribute.CustomizedPic)
                                    CustomImage = AliProductImage.Create(itemValue.AttrValueImage);
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Combines the name check and the duplicate-selection check into newline-separated text,
        /// skipping the ones that pass.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errors = new List<string>();
                errors.Add(this["CustomAttrValName"]);
                errors.Add(this["SelectAliAttributeValue"]);

                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "CustomAttrValName":
                        // A null name passes. A non-null name fails as soon as any character lies
                        // outside code points 0 to 255: "Red" passes, while a name containing
                        // Chinese characters returns the ChineseFigures message.
                        if (CustomAttrValName != null)
                        {
                            var nameMatch = !Regex.IsMatch(CustomAttrValName, @"^[\x00-\xff]*$"); //判断英文
                            if (nameMatch)
                            {
                                return CaptureLang.ChineseFigures;
                            }
                        }
                        break;
                    case "SelectAliAttributeValue":
                        // A selection with no Chinese name skips the check. Otherwise the entry is
                        // in error when more than one entry in the owner's list holds the same
                        // selected object, and each of those entries reports that value's Chinese
                        // name.
                        if (SelectAliAttributeValue?.Names?.NameCn != null &&
                            OwnerSkuAttribute.MatchAttributeValue.LongCount(m => m.SelectAliAttributeValue == SelectAliAttributeValue) > 1)
                        {
                            return string.Format(CaptureLang.RepeatSelectionAttrValue, SelectAliAttributeValue.Names.NameCn);
                        }
                        break;
                }
                return string.Empty;
            }
        }

    }
}
