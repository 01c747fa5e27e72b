/*
 * Carries the choices for a clear operation: either a set of selected items or the ship-from
 * countries, with SelectUpdateItem deciding which one applies. Property setters raise change
 * notifications. The whole state is saved to JSON and read back, with both collections stored as
 * JSON strings nested inside the outer object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BatchEditBase;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
	/// <summary>
	/// 清空主料数
	/// </summary>
    public class EmptyMasterPlateArgument : ProcessorConvert
    {
        private IEnumerable _selectedItems;
        public EmptyMasterPlateArgument()
        {
            // The country list starts out holding whatever CheckCountryCode.GetShipFroms returns.
            ShipFroms = CheckCountryCode.GetShipFroms();
        }
        public IEnumerable SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                // The check compares references, so assigning the same collection instance again
                // raises no notification; the other setters behave the same way.
                if (_selectedItems != value)
                {
                    _selectedItems = value;
                    this.OnPropertyChanged("SelectedItems");
                }
            }
        }

        public SelectUpdateType[] SelectUpdateTypes
        {
            get
            {
                // A new array holding the two selectable modes is built on each read.
                return new[]
                           {
                               SelectUpdateType.NationalQuote,
                               SelectUpdateType.Shipping
                           };
            }
        }
        private SelectUpdateType _selectUpdateItem;
        /// <summary>
        /// 选中的项
        /// </summary>
        public SelectUpdateType SelectUpdateItem
        {
            get { return _selectUpdateItem; }
            set
            {
                if (_selectUpdateItem != value)
                {
                    _selectUpdateItem = value;
                    this.OnPropertyChanged("SelectUpdateItem");
                }
            }
        }


        private List<CheckCountryCode> _shipFroms;
        public List<CheckCountryCode> ShipFroms
        {
            get { return _shipFroms; }
            set
            {
                if (_shipFroms != value)
                {
                    _shipFroms = value;
                    this.OnPropertyChanged("ShipFroms");
                }
            }
        }

        /// <summary>
        /// 把对象序列化成json字符串
        /// </summary>
        /// <returns></returns>
        public override string SerializeObject()
        {
            // The collections are serialized to strings first, so the outer JSON holds them as
            // string values; DeserializeObject relies on this when it reads them back with
            // Value<string>.
            return base.SerializeObject(new
            {
                SelectedItems = JsonConvert.SerializeObject(SelectedItems),
                ShipFroms = JsonConvert.SerializeObject(ShipFroms),
                SelectUpdateItem,
            });
        }

        public override void DeserializeObject(string Data)
        {

            var linq = JObject.Parse(Data);
            // The mode is read back as an integer and cast to the enum, so the stored value has to
            // be numeric.
            this.SelectUpdateItem = (SelectUpdateType)linq.Value<int>("SelectUpdateItem");
            var selectedItemsJson = linq.Value<string>("SelectedItems");
            this.SelectedItems = JsonConvert.DeserializeObject<IEnumerable>(selectedItemsJson);
            var shipFromJson = linq.Value<string>("ShipFroms");
            this.ShipFroms = JsonConvert.DeserializeObject<List<CheckCountryCode>>(shipFromJson);

        }

        public override string ToString()
        {
            // In shipping mode the label lists the names of the checked countries; for example,
            // checked countries A and B give 清空（A,B）. In any other mode the selected items are
            // cast to strings and joined instead.
            if(this.SelectUpdateItem == SelectUpdateType.Shipping)
            {
                return "清空（" +
                    string.Join(",", this.ShipFroms.Where(s => s.CheckedCountry).Select(s => s.CountryName)) + "）";
            }

            return "清空（" +
                    string.Join(",", this.SelectedItems.Cast<string>().ToArray()) + "）";
        }
    }
}
