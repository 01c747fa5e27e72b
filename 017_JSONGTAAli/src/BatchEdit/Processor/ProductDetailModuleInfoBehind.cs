/*
 * Batch-edit argument holding the selected info modules, which are ProductDetailModuleInfo items.
 * IDataErrorInfo validation requires a non-null selection of at most three items. ToString lists
 * the selected names separated by commas. For saving, the selection is turned into a JSON string
 * that is stored as a string property of the outer object. DeserializeObject parses that inner
 * string back into an array.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.ControlLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    public class ProductDetailModuleInfoBehind : ProcessorConvert, IDataErrorInfo
    {
        private IEnumerable _selectedItems;
        public IEnumerable SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                if (_selectedItems != value)
                {
                    _selectedItems = value;
                    this.OnPropertyChanged("SelectedItems");
                }
            }
        }
        #region IDataErrorInfo接口实现
        public string Error
        {
            get
            {
                var array = new string[]
                {
                    this["SelectedItems"],
                };
                var result = string.Join(Environment.NewLine, array.Where(e => !string.IsNullOrWhiteSpace(e)));
                return result;
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedItems":
                        if (SelectedItems == null)
                        {
                            return "请勾选信息模块";
                        }
                        // Every item is cast to ProductDetailModuleInfo, so the collection may
                        // hold only that type. Four or more items fail, three pass, and an empty
                        // non-null collection passes.
                        if(SelectedItems.Cast<ProductDetailModuleInfo>()?.ToArray().Count() > 3)
                        {
                            return "最多允许添加3个信息模块";
                        }
                        break;
                }
                return String.Empty;
            }
        }
        #endregion

        /// <summary>
        /// 转为Json字符串
        /// </summary>
        /// <returns></returns>
        public override string SerializeObject()
        {
            // Double encoding: the selection becomes a JSON string inside the outer JSON object,
            // matching the string DeserializeObject reads.
            var @object = new
            {
                SelectedItems = JsonConvert.SerializeObject(SelectedItems),
            };
            return base.SerializeObject(@object);
        }

        public override void DeserializeObject(string Data)
        {
            JObject job = JObject.Parse(Data);
            string slectedItems = job.Value<string>("SelectedItems");
            // The restored value is always an array, whatever collection type was set before
            // saving.
            SelectedItems = JsonConvert.DeserializeObject<ProductDetailModuleInfo[]>(slectedItems);
        }

        public override string ToString()
        {
            if (SelectedItems == null)
            {
                return String.Empty;
            }
            // Uses each item's Name. An empty selection gives an empty string.
            return string.Join(",", SelectedItems.Cast<ProductDetailModuleInfo>()?.ToArray().Select(s => s.Name));
        }
    }
}
