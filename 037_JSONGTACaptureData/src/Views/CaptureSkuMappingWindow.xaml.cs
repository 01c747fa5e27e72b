/*
 * Backs a dialog that maps the attributes of a captured product's SKUs onto target attributes and
 * values. The constructor builds one CaptureSkuMappingWindowData row for each CaptureSkuMapping
 * passed in. It gives every row the same copied set of filter properties and restores earlier
 * choices found in the MappingModel's CaptureSkuMappings. The selection handler refuses to add a
 * source property already chosen on any row, and the link and image handlers edit the custom names
 * and images of the chosen target values. Submit_Click checks the rows, writes the result back
 * into the MappingModel and closes the dialog with a true result, while Cancel closes it without
 * one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaptureMapping;
using JSON.GTA.Utilities;

namespace JSON.GTA.CaptureData.Views
{
    public partial class CaptureSkuMappingWindow : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// One row for each CaptureSkuMapping passed to the constructor. It is the ItemsSource of
        /// _item, and ListBox_SelectionChanged searches it to stop a property being picked on two
        /// rows.
        /// </summary>
        public List<CaptureSkuMappingWindowData> Datas { get; set; }

        /// <summary>
        /// Model passed in by the caller. Its SourceProductInfo feeds the rows, its
        /// CaptureSkuMappings supply earlier choices, and Submit_Click overwrites those mappings.
        /// </summary>
        private MappingModel MappingModel;

        #region PropertyChanged

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors below.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// Raises PropertyChanged for the given name only when a handler is attached; with no
        /// subscribers it does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion PropertyChanged

        public CaptureSkuMappingWindow(CaptureSkuMapping[] CaptureSkuMappings, MappingModel mappingModel)
        {
            InitializeComponent();
            this.MappingModel = mappingModel;
            Datas = new List<CaptureSkuMappingWindowData>();
            if (CaptureSkuMappings.IsEmptyAndGreaterThanZero())
            {
                // Copies the source filter properties into new ProductProperty objects, so setting
                // IsSelect below leaves SourceProductInfo untouched. The one array is shared by
                // every row, so a property on one row is the same object seen on all rows. It is
                // null when there are no filter properties.
                var FilterSkuPropertys = mappingModel.SourceProductInfo?.FilterSkuPropertys?.IsEmptyAndGreaterThanZero() == true ? mappingModel.SourceProductInfo.FilterSkuPropertys.Select(s => new ProductProperty()
                {
                    AttrValueImage = s.AttrValueImage,
                    DefinitionName = s.DefinitionName,
                    IsSelect = s.IsSelect,
                    PropertyId = s.PropertyId,
                    PropertyName = s.PropertyName,
                    PropertyValueId = s.PropertyValueId,
                    PropertyValueName = s.PropertyValueName
                }).ToArray() : null;
                foreach (var CaptureSkuMapping in CaptureSkuMappings)
                {
                    // Each row gets its own array copy of the model's CaptureSkuMappings, but the
                    // mapping objects inside that array are shared.
                    Datas.Add(new CaptureSkuMappingWindowData()
                    {
                        CaptureSkuMapping = CaptureSkuMapping,
                        FilterSkuPropertys = FilterSkuPropertys,
                        PriceSkuList = mappingModel.SourceProductInfo?.PriceSkuList,
                        CaptureSkuMappings = mappingModel.CaptureSkuMappings?.ToArray()
                    });
                };
            }
            // Restores previous choices. A row is matched to a saved mapping by TargeAttrName, and
            // only saved mappings with a non-blank SourceAttrName are applied.
            if (mappingModel.CaptureSkuMappings.IsEmptyAndGreaterThanZero()
                && Datas.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in Datas)
                {
                    if (mappingModel.CaptureSkuMappings.FirstOrDefault(o => o.TargeAttrName == item.CaptureSkuMapping?.TargeAttrName) != null)
                    {
                        var skuMapping = mappingModel.CaptureSkuMappings.FirstOrDefault(o => o.TargeAttrName == item.CaptureSkuMapping?.TargeAttrName);
                        if (!string.IsNullOrWhiteSpace(skuMapping?.SourceAttrName))
                        {
                            var SelectPropertys = new List<ProductProperty>();
                            // SourceAttrName holds comma-joined property names in the form
                            // Submit_Click writes. For example, "Color,Size" selects the filter
                            // properties named Color and Size, and any name with no matching
                            // property is skipped.
                            var sourceAttrNames = skuMapping.SourceAttrName.Split(',');
                            for (int i = 0; i < sourceAttrNames.Length; i++)
                            {
                                var sourceAttrName = sourceAttrNames[i];
                                var SelectProperty = item.FilterSkuPropertys?.FirstOrDefault(s => s.PropertyName == sourceAttrName);
                                if (SelectProperty != null)
                                {
                                    SelectProperty.IsSelect = true;
                                    SelectPropertys.Add(SelectProperty);
                                }
                            }
                            item.SelectProperty = SelectPropertys.ToArray();
                            // Saved value mappings are matched to the row's values by comparing
                            // SourceAttrValueName with each value's Val.
                            if (skuMapping.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var matchAttributeValue in item.MatchAttributeValue)
                                {
                                    var MatchAttributeValue = skuMapping.CaptureAttrValueMappings.FirstOrDefault(p => p.SourceAttrValueName == matchAttributeValue.Val);
                                    if (MatchAttributeValue != null)
                                    {
                                        var valueMapping = skuMapping.CaptureAttrValueMappings.FirstOrDefault(p => p.SourceAttrValueName == matchAttributeValue.Val);
                                        matchAttributeValue.IsChangeImage = false;
                                        // Picks the target value whose TargeAttrValueName equals
                                        // the saved one. FirstOrDefault leaves Value null when
                                        // that target is not among the row's choices.
                                        // IsChangeImage is false only while this assignment runs.
                                        matchAttributeValue.Value = matchAttributeValue.CaptureSkuMappingValues.FirstOrDefault(o => o.TargeAttrValueName == valueMapping.TargeAttrValueName);
                                        matchAttributeValue.IsChangeImage = true;
                                    }
                                }
                                // Moves values that received a target to the top.
                                // OrderByDescending on a bool puts true first and keeps the
                                // original order within each group, so [a(null), b(set), c(set)]
                                // becomes [b, c, a].
                                item.MatchAttributeValue = new System.Collections.ObjectModel.ObservableCollection<CaptureValues>(item.MatchAttributeValue.OrderByDescending(s => s.Value != null));
                            }
                        }
                    }
                }
            }
            _item.ItemsSource = Datas;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each ListBox sits inside a row, so its DataContext is that row; if the context is
            // not a row, nothing happens.
            var item = (sender as ListBox).DataContext as CaptureSkuMappingWindowData;
            if (item == null)
                return;
            bool isUpcate = false;
            var selectItem = new List<ProductProperty>();
            if (item.SelectProperty.IsEmptyAndGreaterThanZero())
                selectItem.AddRange(item.SelectProperty);
            if (e.AddedItems.Count > 0)
            {
                foreach (ProductProperty tag in e.AddedItems.Cast<ProductProperty>())
                {
                    // An added property is accepted only if this row has none with the same
                    // PropertyName and no row in Datas already holds it. Otherwise it is left out
                    // of SelectProperty.
                    if (!selectItem.Contains(s => s.PropertyName == tag.PropertyName) && !Datas.Contains(s => s.SelectProperty != null && s.SelectProperty.Contains(k => k.PropertyName == tag.PropertyName)))
                    {
                        isUpcate = true;
                        selectItem.Add(tag);
                    }
                }
            }
            if (e.RemovedItems.Count > 0)
            {
                // Every removal counts as a change, whether or not the property was in the list.
                foreach (ProductProperty tag in e.RemovedItems.Cast<ProductProperty>())
                {
                    isUpcate = true;
                    selectItem.Remove(tag);
                }
            }
            // SelectProperty is replaced with a new array only when something changed.
            if (isUpcate)
            {
                item.SelectProperty = selectItem.ToArray();
            }
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            var skuMappings = new List<ProductProperty>();
            var errorMessage = new List<string>();
            var skuMappingItems = new List<CaptureAttrMapping>();
            foreach (var item in Datas)
            {
                // Only rows with selected properties and at least one value that has a target name
                // contribute. All other rows are skipped and produce no mapping.
                if (item.SelectProperty.IsEmptyAndGreaterThanZero() && item.MatchAttributeValue.Where(o => o.Value != null && o.Value.TargeAttrValueName != null).IsEmptyAndGreaterThanZero())
                {
                    foreach (var skutag in item.SelectProperty)
                    {
                        // skuMappings spans all rows, so a property collected from an earlier row
                        // is reported as a duplicate instead of being added again.
                        if (!skuMappings.Contains(skutag))
                            skuMappings.Add(skutag);
                        else
                            errorMessage.Add(skutag.PropertyName + "选择重复");
                    }
                    List<CaptureSkuMappingValue> CaptureSkuMappingValues = new List<CaptureSkuMappingValue>();
                    var CaptureAttrValueMappings = new List<CaptureAttrValueMapping>();
                    foreach (var MatchAttributeValue in item.MatchAttributeValue)
                    {
                        if (MatchAttributeValue.Value != null && MatchAttributeValue.Value.TargeAttrValueName != null)
                        {
                            CaptureAttrValueMappings.Add(new CaptureAttrValueMapping()
                            {
                                CustomImage = MatchAttributeValue.Value.CustomImageUrl,
                                CustomName = MatchAttributeValue.Value.CustomName,
                                TargeAttrValueId = MatchAttributeValue.Value.TargeAttrValueId,
                                TargeAttrValueName = MatchAttributeValue.Value.TargeAttrValueName,
                                SourceAttrValueName = MatchAttributeValue.Val
                            });
                            // Two source values pointed at the same target value within one row
                            // are reported as a duplicate, even though both value mappings were
                            // already added.
                            if (!CaptureSkuMappingValues.Contains(MatchAttributeValue.Value))
                                CaptureSkuMappingValues.Add(MatchAttributeValue.Value);
                            else
                                errorMessage.Add(MatchAttributeValue.Value.TargeAttrValueName + "选择重复");
                        }
                    }
                    if (CaptureAttrValueMappings.IsEmptyAndGreaterThanZero())
                    {
                        // SourceAttrName is comma-joined here in the same form the constructor
                        // splits when it restores choices.
                        skuMappingItems.Add(new CaptureAttrMapping()
                       {
                           TargeAttrId = item.CaptureSkuMapping.TargeAttrId,
                           TargeAttrName = item.CaptureSkuMapping.TargeAttrName,
                           SourceAttrName = string.Join(",", item.SelectProperty.Select(o => o.PropertyName)),
                           CaptureAttrValueMappings = CaptureAttrValueMappings,
                       });
                    }
                }
            }
            // An empty selection is reported before duplicate errors. Either one ends the submit
            // before the model is touched.
            if (!skuMappings.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("匹配项为空");
                return;
            }
            else if (errorMessage.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage(string.Join("\r\n", errorMessage));
                return;
            }
            // Existing mappings are matched to new ones by exact SourceAttrName string, so
            // "Color,Size" does not match "Size,Color". Unmatched mappings get a null target id
            // and name, and each value mapping is cleared before it is refilled from the match.
            foreach (var skuMapping in MappingModel.CaptureSkuMappings)
            {
                var skuMappingItem = skuMappingItems.FirstOrDefault(s => s.SourceAttrName == skuMapping.SourceAttrName);
                skuMapping.TargeAttrId = skuMappingItem?.TargeAttrId;
                skuMapping.TargeAttrName = skuMappingItem?.TargeAttrName;
                if (skuMapping.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero())
                {
                    foreach (var value in skuMapping.CaptureAttrValueMappings)
                    {
                        value.TargeAttrValueId = null;
                        value.TargeAttrValueName = null;
                        if (skuMappingItem != null)
                        {
                            var item = skuMappingItem.CaptureAttrValueMappings.FirstOrDefault(s => s.SourceAttrValueName == value.SourceAttrValueName);
                            if (item != null)
                            {
                                value.TargeAttrValueId = item.TargeAttrValueId;
                                value.TargeAttrValueName = item.TargeAttrValueName;
                            }
                        }
                    }
                }
            }
            // The model's list is then replaced by the newly built mappings. Setting DialogResult
            // to true closes the dialog and makes ShowDialog return true.
            MappingModel.CaptureSkuMappings = skuMappingItems;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }

        private void MouseLeftButtonDown_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the image picker as a modal dialog; the picked images are read only when it
            // returns true.
            NewAddImages images = new NewAddImages(null, AppContext.CurrentShop, 1);
            if (images.ShowDialog() == true)
            {
                // Only the first URL is used, and an empty list gives null, which clears the
                // custom image. The Tag of the clicked Image is the CaptureValues whose target
                // value is updated.
                var imgUrl = images.ImageUrls.FirstOrDefault();
                (((sender as System.Windows.Controls.Image).Tag as CaptureValues)).Value.CustomImageUrl = imgUrl;
            }
        }

        private void empty_customizedName_Click(object sender, RoutedEventArgs e)
        {
            // Finds the row through the link's DataContext. Only values mapped to a target have
            // their custom name cleared.
            var item = (sender as System.Windows.Documents.Hyperlink).DataContext as CaptureSkuMappingWindowData;
            foreach (var value in item.MatchAttributeValue)
            {
                if (value.Value != null
                    && !string.IsNullOrWhiteSpace(value.Value.TargeAttrValueName))
                {
                    value.Value.CustomName = "";
                }
            }
        }

        /// <summary>
        /// Shows the progress bar and runs TranslatorBLL.Translate on the given value through
        /// ThreadProxy, using the Chinese and English language values. The completion callback
        /// hides the bar again, and each call starts its own translation.
        /// </summary>
        public void Translate(CaptureSkuMappingValue data)
        {
            IsShowProgressBar = true;
            ProgressMessage = "正在翻译...";
            ThreadProxy.Execute(Data =>
            {
                new TranslatorBLL(AppContext.CurrentShop).Translate(Data, LanguagesEnum.Chinese, LanguagesEnum.English); ;
            }, data, result =>
            {
                IsShowProgressBar = false;
                ProgressMessage = string.Empty;
            });
        }

        private void translation_customizedName_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as System.Windows.Documents.Hyperlink).DataContext as CaptureSkuMappingWindowData;
            foreach (var value in item.MatchAttributeValue)
            {
                // Only mapped values that already have a custom name are translated, with one
                // Translate call for each value.
                if (value.Value != null 
                    && !string.IsNullOrWhiteSpace(value.Value.TargeAttrValueName) 
                    && !string.IsNullOrWhiteSpace(value.Value.CustomName))
                {
                    this.Translate(value.Value);
                }
            }
        }

        private void fill_customizedName_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the clear and translate links, this link finds its row through Tag rather
            // than DataContext. It copies each mapped value's source text Val into its CustomName.
            var item = ((sender as System.Windows.Documents.Hyperlink).Tag as CaptureSkuMappingWindowData);
            foreach (var value in item.MatchAttributeValue)
            {
                if (value.Value != null && !string.IsNullOrWhiteSpace(value.Value.TargeAttrValueName))
                {
                    value.Value.CustomName = value.Val;
                }
            }
        }

        /// <summary>
        /// The link's Tag is the CaptureValues whose target value loses its custom image.
        /// </summary>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            (((sender as System.Windows.Documents.Hyperlink).Tag as CaptureValues)).Value.CustomImageUrl = null;
        }
    }
}
