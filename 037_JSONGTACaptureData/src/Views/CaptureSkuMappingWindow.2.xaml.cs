/*
 * Builds the list of SKU values a user maps onto target attribute values, and tracks how many of
 * them are mapped. Assigning SelectProperty on CaptureSkuMappingWindowData does four things in
 * order. It releases every mapping value. It regenerates MatchAttributeValue as one CaptureValues
 * per single value, or per combination of values across the chosen properties. It attaches a
 * source image from PriceSkuList where one matches. Then it auto-assigns a free mapping value to
 * each row. The IsSelect flags on the shared CaptureSkuMapping.Values objects are the state both
 * classes share: a row claims a value when its Value is set and releases it when the Value is
 * replaced, and each Value change calls back into the owner's SetSelectCount.
 */
using GTA.Collect.Model.CollectBox;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaptureMapping;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.CaptureData.Views
{
    public class CaptureSkuMappingWindowData : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }


        /// <summary>
        /// Raised by the setters only when a value actually changes; with no subscribers nothing
        /// happens.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 1688 SKU列表
        /// </summary>
        public SkuPriceProperty[] PriceSkuList { get; set; }
        /// <summary>
        /// 1688 SKU属性映射
        /// </summary>
        public CaptureSkuMapping CaptureSkuMapping { get; set; }

        /// <summary>
        /// 过滤属性
        /// </summary>
        public ProductProperty[] FilterSkuPropertys { get; set; }

        /// <summary>
        /// 采集属性属性映射
        /// </summary>
        public CaptureAttrMapping[] CaptureSkuMappings { get; set; }


        private ProductProperty[] _selectProperty;
        /// <summary>
        /// Assigning a different array rebuilds all match rows, while assigning the same reference
        /// does nothing, so edits inside the current array take effect only when a new array is
        /// assigned.
        /// </summary>
        public ProductProperty[] SelectProperty
        {
            get
            { return _selectProperty; }
            set
            {
                if (_selectProperty != value)
                {
                    _selectProperty = value;
                    OnPropertyChanged("SelectProperty");
                    // SelectPropertyCount is recomputed from FilterSkuPropertys on every read, so
                    // this notification is what makes bindings refresh it.
                    OnPropertyChanged("SelectPropertyCount");
                    // Releases every mapping value claimed by the previous rows, so the auto-match
                    // below can hand them out again.
                    if (CaptureSkuMapping.Values.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var pr in CaptureSkuMapping.Values)
                        {
                            pr.IsSelect = false;
                        }
                    }
                    if (SelectProperty.Length > 0)
                    {

                        // The old rows are discarded, not edited; the new collection is assigned
                        // first and then filled.
                        MatchAttributeValue = new System.Collections.ObjectModel.ObservableCollection<CaptureValues>();
                        if (SelectProperty.Length == 1)
                        {
                            // With one property, each comma-separated value becomes its own row,
                            // e.g. "red,blue" gives rows "red" and "blue".
                            var vas = SelectProperty[0].PropertyValueName.Split(new char[] { ',' });
                            for (int i = 0; i < vas.Length; i++)
                            {
                                var val = vas[i];
                                string image = string.Empty;
                                if (PriceSkuList.IsEmptyAndGreaterThanZero())
                                {
                                    // The image comes from the first price SKU holding this value
                                    // under the same property name; with no match or an empty
                                    // image the row keeps an empty string.
                                    var pricesku = PriceSkuList.FirstOrDefault(s => s.SkuPropertyList.Contains(o => o.PropertyValueName == val && o.PropertyName == SelectProperty[0].PropertyName));
                                    if (pricesku != null)
                                    {
                                        var skuproperty = pricesku.SkuPropertyList.FirstOrDefault(o => o.PropertyValueName == val && o.PropertyName == SelectProperty[0].PropertyName);
                                        if (!skuproperty.AttrValueImage.IsEmpty())
                                        {
                                            image = skuproperty.AttrValueImage;
                                        }
                                    }
                                }
                                MatchAttributeValue.Add(new CaptureValues(val, image, CaptureSkuMapping.Values.ToArray(), this));
                            }
                        }
                        else
                        {
                            // Sorting by property name fixes the order of values inside each
                            // combined row, so Color values come before Size values whatever order
                            // the properties were selected in.
                            var list2 = SelectProperty.OrderBy(o => o.PropertyName).ToArray();
                            List<List<int>> arrays = new List<List<int>>();
                            //循环获取该对象下所有属性值，得到对应的索引值，并存储到一个集合对象中
                            foreach (var ss in list2)
                            {
                                // One entry per property, built from the count of its
                                // comma-separated values.
                                arrays.Add(CaptureBLL.Conversion(ss.PropertyValueName.Split(new char[] { ',' }).Count()));
                            }


                            // Each combination supplies one index per property, in the sorted
                            // order, and each index picks that property's value below.
                            foreach (var list in CaptureBLL.AllCombinationsOf<int>(arrays))

                            {
                                List<string> vals = new List<string>();
                                string image = null;
                                for (int i = 0; i < arrays.Count; i++)
                                {
                                    int n = list[i];
                                    // Example: with Color "red,blue" and Size "S,M,L", indexes 1
                                    // and 0 give vals ["blue","S"] and the row text "blue,S".
                                    var val = list2[i].PropertyValueName.Split(',')[n];
                                    vals.Add(val);
                                }
                                //匹配1688SKU
                                if (PriceSkuList.IsEmptyAndGreaterThanZero())
                                {
                                    // Here a price SKU is tested only on its property value names
                                    // against vals; property names are not compared, unlike the
                                    // single-property path.
                                    var pricesku = PriceSkuList.FirstOrDefault(s => s.SkuPropertyList.Select(o => o.PropertyValueName).ToList().IsAssignment(vals));
                                    if (pricesku != null)
                                    {
                                        //同一个SKU属性值对应的image只取一个
                                        var skuproperty = pricesku.SkuPropertyList.FirstOrDefault(o => !string.IsNullOrWhiteSpace(o.AttrValueImage));
                                        // The image is the first non-blank one anywhere in the
                                        // matched SKU, whatever property it belongs to; without a
                                        // match the row's image stays null rather than the empty
                                        // string used by the single-property path.
                                        if (skuproperty != null && !skuproperty.AttrValueImage.IsEmpty())
                                        {
                                            image = skuproperty.AttrValueImage;
                                        }
                                    }
                                }

                                // The elements passed to each row are the shared mapping objects,
                                // so an IsSelect flag set through one row is seen by every other
                                // row.
                                CaptureValues val2 = new CaptureValues(string.Join(",", vals), image, CaptureSkuMapping.Values.ToArray(), this);

                                MatchAttributeValue.Add(val2);
                            }

                        }

                        // Auto-match runs in row order, and setting Value marks the chosen mapping
                        // value as selected, so an earlier row can take a value that would also
                        // have fit a later row.
                        foreach (var capture in MatchAttributeValue)
                        {
                            if (capture.Value == null && capture.CaptureSkuMappingValues.IsEmptyAndGreaterThanZero())
                            {
                                // Candidates need a non-empty target name and must be unclaimed.
                                // They match on case-insensitive equality with the target or
                                // custom name, or when the row text and the target name contain
                                // one another (case-sensitive). For example, row "red" matches
                                // target "dark red".
                                capture.Value = capture.CaptureSkuMappingValues.FirstOrDefault(s => !s.TargeAttrValueName.IsEmpty() && !s.IsSelect && (s.TargeAttrValueName.ToLower() == capture.Val.ToLower() || s.CustomName?.ToLower() == capture.Val.ToLower() || capture.Val.Contains(s.TargeAttrValueName) || s.TargeAttrValueName.Contains(capture.Val)));

                                if (capture.Value !=null)
                                {
                                    // Sets the image again after the Value setter has run, this
                                    // time regardless of IsChangeImage.
                                    capture.Value.CustomImageUrl = capture.SourceSkuImage;
                                }
                            }
                        }
                      
                    }
                    else
                    {
                        // With no properties selected the existing collection is emptied in place;
                        // if none was ever built it stays null.
                        MatchAttributeValue?.Clear();
                    }

                    // Runs whether or not any row matched, so SelectValueCount reflects the
                    // rebuilt or cleared rows.
                    SetSelectCount();                                      
                }
              
            }
        }

        private int _selectPropertyCount;
        /// <summary>
        /// The getter ignores the backing field and counts FilterSkuPropertys entries with IsSelect
        /// set, or returns 0 when the array is null; the setter only raises the notification when a
        /// different number is assigned.
        /// </summary>
        public int SelectPropertyCount
        {
            get
            { return FilterSkuPropertys?.Where(s => s.IsSelect)?.Count() ?? 0; }
            set
            {
                if (_selectPropertyCount != value)
                {
                    _selectPropertyCount = value;
                    OnPropertyChanged("SelectPropertyCount");
                }
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<CaptureValues> _matchAttributeValue;
        public System.Collections.ObjectModel.ObservableCollection<CaptureValues> MatchAttributeValue
        {
            get
            { return _matchAttributeValue; }
            set
            {
                if (_matchAttributeValue != value)
                {
                    _matchAttributeValue = value;
                    OnPropertyChanged("MatchAttributeValue");
                }
            }
        }


        private int _selectValueCount;
        public int SelectValueCount
        {
            get
            { return _selectValueCount; }
            set
            {
                if (_selectValueCount != value)
                {
                    _selectValueCount = value;
                    OnPropertyChanged("SelectValueCount");                    
                }
            }
        }

        /// <summary>
        /// Counts rows whose Value is set and has a non-empty target name, or 0 when no rows exist;
        /// called after a rebuild and by every CaptureValues.Value change.
        /// </summary>
        public void SetSelectCount()
        {
            SelectValueCount = MatchAttributeValue?.Where(s => s.Value != null && !s.Value.TargeAttrValueName.IsEmpty())?.Count() ?? 0;
        }
    }


    /// <summary>
    /// One generated SKU row: its value text, the image from the matching price SKU, the candidate
    /// mapping values and the owning window data whose count it updates.
    /// </summary>
    public class CaptureValues : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// When false, choosing a Value leaves that mapping value's CustomImageUrl unchanged.
        /// </summary>
        public bool IsChangeImage { get; set; } = true;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public CaptureSkuMappingValue[] CaptureSkuMappingValues { get;set;}

        /// <summary>
        /// Must be set, since every Value change calls Owner.SetSelectCount.
        /// </summary>
        private CaptureSkuMappingWindowData Owner { get; set; }

        public CaptureValues(string val, string sourceSkuImage, CaptureSkuMappingValue[] captureSkuMappingValues, CaptureSkuMappingWindowData owner)
        {
            Owner = owner;
            Val = val;
            SourceSkuImage = sourceSkuImage;
            CaptureSkuMappingValues = captureSkuMappingValues;
        }


        private string _val;
        public string Val
        {
            get
            { return _val; }
            set
            {
                if (_val != value)
                {
                    _val = value;
                    OnPropertyChanged("Val");
                }
            }
        }

        public string SourceSkuImage { get; private set; }

        private CaptureSkuMappingValue _value;
        public CaptureSkuMappingValue Value
        {
            get
            { return _value; }
            set
            {
                if (_value != value)
                {
                    // Releases the previous mapping value so other rows can claim it again.
                    if (_value != null)
                    {
                        _value.IsSelect = false;
                    }

                    _value = value;
                    OnPropertyChanged("Value");

                    if (value != null && IsChangeImage)
                    {
                        value.CustomImageUrl = SourceSkuImage;
                    }

                    // Only values with a target name are marked as claimed, matching what
                    // SetSelectCount counts.
                    if (value != null && !value.TargeAttrValueName.IsEmpty())
                    {
                        value.IsSelect = true;
                    }
                    Owner.SetSelectCount();
                }
            }
        }



    }
}
