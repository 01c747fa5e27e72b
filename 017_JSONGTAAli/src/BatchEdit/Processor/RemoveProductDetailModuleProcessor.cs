/*
 * Removes chosen detail modules from product descriptions during batch editing.
 * RemoveProductDetailModuleProcessor takes a ProductDetailModuleInfoRemove argument. For every
 * selected module it drops dynamic detail entries carrying that module's id and strips text
 * matching the module's pattern from HTML entries. Process hands the locale/detail pair to the
 * Convert overload inherited from the base class. The argument class checks that a selection
 * exists and stores it as nested JSON so it can be saved and reloaded.
 */
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    internal class RemoveProductDetailModuleProcessor : DetailMultilingual<ProductDetailModuleInfoRemove>
    {
        public RemoveProductDetailModuleProcessor()
        {
        }

        public override string Title
        {
            get
            {
                return lang.RemoveProductDetailModuleProcessorTitle;
            }
        }
        public override string DataTemplateKey
        {
            get
            {
                return "RemoveProductDetailModuleProcessor";
            }
        }
        protected override ProductDetailModuleInfoRemove GetArgumentDefault()
        {
            return new ProductDetailModuleInfoRemove();
        }

        /// <summary>
        /// Each selected item is applied in turn to the same list, so removals and regex strips
        /// from earlier items are already in place when the next item runs. The list is changed in
        /// place and the same instance is returned.
        /// </summary>
        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ProductDetailModuleInfoRemove argument)
        {
            foreach (ProductDetailModuleInfo item in argument.SelectedItems)
            {
                if (value.IsEmptyAndGreaterThanZero())
                {
                    // Matches are collected during the scan and removed afterwards, because
                    // removing from a List<T> while a foreach enumerates it throws
                    // InvalidOperationException.
                    var removeTempProducts = new List<ProductDetailNew>();
                    foreach (var temp in value)
                    {
                        if (temp is ProductDetailNewForDynamic)
                        {
                            var tem = temp as ProductDetailNewForDynamic;
                            // Only dynamic entries whose ModuleId equals the selected item's Id
                            // are dropped. Entries of other types are never removed from the list.
                            if (item.Id == tem.ModuleId)
                            {
                                removeTempProducts.Add(temp);
                            }
                        }
                        // HTML entries stay in the list, but every match of item.Reg in Contents
                        // is deleted, case-insensitively. Multiline lets ^ and $ in the pattern
                        // anchor at each line break.
                        if (temp is ProductDetailNewForHtml)
                        {
                            (temp as ProductDetailNewForHtml).Contents = Regex.Replace((temp as ProductDetailNewForHtml).Contents, item.Reg, "", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                        }
                    }
                    if (removeTempProducts.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var remove in removeTempProducts)
                        {
                            value.Remove(remove);
                        }
                    }

                }
            }
            return value;
        }
        /// <summary>
        /// Delegates to the inherited Convert overload that takes the same locale/detail pair and
        /// argument.
        /// </summary>
        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, ProductDetailModuleInfoRemove argument)
        {
            return Convert(value, argument);
        }
    }

    /// <summary>
    /// Argument for the removal. It holds the modules the user picked and reports a validation
    /// message while nothing is picked.
    /// </summary>
    public class ProductDetailModuleInfoRemove : ProcessorConvert, System.ComponentModel.IDataErrorInfo
    {
        private System.Collections.IEnumerable _selectedItems;

        public string Error
        {
            get
            {
                // Only SelectedItems is validated, and blank messages are filtered out, so Error
                // becomes empty once a selection exists.
                string[] errors = new string[] { this["SelectedItems"] };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "SelectedItems")
                {
                    // Only null fails here; an empty but non-null collection passes validation.
                    if (this.SelectedItems == null)
                    {
                        return "请选择模块";
                    }
                }
                return string.Empty;
            }
        }

        public System.Collections.IEnumerable SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                // The comparison is by reference, so assigning a different collection raises
                // PropertyChanged but adding to the same collection does not.
                if (this._selectedItems != value)
                {
                    this._selectedItems = value;
                    this.OnPropertyChanged("SelectedItems");
                }
            }
        }

        public override string SerializeObject()
        {
            // SelectedItems is first serialized to a JSON string and then embedded as a string
            // value, so DeserializeObject has to read that string and parse it a second time.
            return base.SerializeObject(new { SelectedItems = JsonConvert.SerializeObject(SelectedItems) });
        }
        public override void DeserializeObject(string Data)
        {
            var temp = JObject.Parse(Data);
            var selectedItems = temp.Value<string>("SelectedItems");
            this.SelectedItems = JsonConvert.DeserializeObject<System.Collections.IEnumerable>(selectedItems);
        }

        public override string ToString()
        {
            if (this.SelectedItems != null)
            {
                var split = ",";
                // Joins module names with commas; for example, modules named A and B give "A,B".
                // With no selection the method returns null instead of an empty string.
                return string.Join(split, this.SelectedItems?.Cast<ProductDetailModuleInfo>().ToArray().Select(s => s.Name)) ?? "";
            }
            return null;
        }
    }
}
