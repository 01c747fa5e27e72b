/*
 * Holds the information modules chosen for a batch edit of product details, checks that choice for
 * data binding, and saves and restores it as JSON. SelectedItems raises a change notification only
 * when the reference changes. The IDataErrorInfo indexer rejects a null selection or more than
 * three items, and Error joins the non-blank messages. On restore, only the saved Ids are used:
 * they are matched against the current shop's module list, so the selection holds those live
 * instances. ToString lists their names separated by commas.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    public class ProductDetailModuleInfoProcess : ProcessorConvert, System.ComponentModel.IDataErrorInfo
    {
        IEnumerable _selectedItems;
        public IEnumerable SelectedItems
        {
            get
            {
                return this._selectedItems;
            }
            set
            {
                // This is a reference comparison, so assigning a different collection with the
                // same contents still raises the notification.
                if (this._selectedItems != value)
                {
                    this._selectedItems = value;
                    this.OnPropertyChanged("SelectedItems");
                }
            }
        }

        public string Error
        {
            get
            {
                string[] array = new string[] {
                this["SelectedItems"]};
                // Only the SelectedItems column is checked, so Error is empty unless that
                // selection is invalid.
                return string.Join(Environment.NewLine, array.Where(new Func<string, bool>((string e) => !string.IsNullOrWhiteSpace(e))));
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "SelectedItems")
                {
                    if (this.SelectedItems == null)
                    {
                        return "请勾选信息模块";
                    }
                    // Cast throws during ToArray if any item is not a ProductDetailModuleInfo.
                    // Four selected modules give 4 > 3, which returns the limit message.
                    if ((SelectedItems.Cast<ProductDetailModuleInfo>()?.ToArray()?.Count() ?? 0) > 3)
                    { return "最多允许添加3个信息模块"; }
                }
                return string.Empty;
            }
        }
        public override string SerializeObject()
        {
            // SelectedItems is stored as a JSON string nested inside the outer JSON, so
            // DeserializeObject has to parse it a second time.
            return base.SerializeObject(new
            {
                SelectedItems = JsonConvert.SerializeObject(this.SelectedItems)
            });
        }

        public override void DeserializeObject(string Data)
        {
            var jObject = JObject.Parse(Data);
            var selectedItems = JsonConvert.DeserializeObject<ProductDetailModuleInfo[]>(jObject.Value<string>("SelectedItems"));
            // If either the shop's module list or the saved selection fails the check,
            // SelectedItems keeps its previous value.
            if (ProductDetailModule.EnsureInstance(AppContext.CurrentShop).ProductDetailModuleInfos.IsEmptyAndGreaterThanZero()
                && selectedItems.IsEmptyAndGreaterThanZero())
            {
                List<ProductDetailModuleInfo> infos = new List<ProductDetailModuleInfo>();
                foreach (var item in ProductDetailModule.EnsureInstance(AppContext.CurrentShop).ProductDetailModuleInfos)
                {
                    // Matching is by Id, so saved modules missing from the shop are dropped, and
                    // the order follows the shop's list rather than the saved one.
                    if (selectedItems.Contains(i => i.Id == item.Id))
                    {
                        infos.Add(item);
                    }
                }
                SelectedItems = infos;
            }
        }
        public override string ToString()
        {
            string value2 = ",";
            // With no selection an empty string is returned. Modules named A and B give "A,B".
            if (SelectedItems == null)
            {
                return string.Empty;
            }
            return string.Join(value2, SelectedItems.Cast<ProductDetailModuleInfo>()?.ToArray()?.Select(s => s.Name));
        }
    }
}
