/*
 * Holds and persists the default choices for online shipping submission. WarehouseOrderDefaultItem
 * is the saved shape and carries one OrderInsureConfigurationDefaultItem per insurance type. Those
 * items raise change notifications and check custom amounts through IDataErrorInfo for data
 * binding. DefaultItemHelper writes the whole object as JSON to one fixed file in the Ali platform
 * settings folder, and can read it back or delete it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 线上发货的默认选项（DefaultItem 窗口保存，QuickOnlineSubmitViewModels.SetDefaultItem 套用）：
    /// 交货方式、国内快递、无法投递时的处理与自定义退件运费、各种保险的自定义投保金额。
    /// </summary>
    public class WarehouseOrderDefaultItem
    {
        /// <summary>
        /// Serialised together with the other settings; each item's computed Error property is left
        /// out of the JSON.
        /// </summary>
        public List<OrderInsureConfigurationDefaultItem> DefaultItems { get; set; }

        /// <summary>
        /// 上门揽收
        /// </summary>
        public bool IsPick { get; set; }

        /// <summary>
        /// 国内快递的代码；“自送”为用户自送
        /// </summary>
        public string OtherLogisticsName { get; set; }

        /// <summary>
        /// 无法投递时的处理（UndeliverableDecision 的数值，-1 为不改）
        /// </summary>
        public string ReturnValue { get; set; }

        /// <summary>
        /// 自定义的退件运费
        /// </summary>
        public decimal? CustomReturnPrice { get; set; }
    }

    /// <summary>
    /// 一种保险的默认投保设置（保险来自投保配置 AliInsureConfiguration）
    /// </summary>
    public class OrderInsureConfigurationDefaultItem : INotifyPropertyChanged, IDataErrorInfo
    {
        public string InsureName { get; set; }

        public string NoteText { get; set; }

        /// <summary>
        /// 有国家含逆向（退件）保障
        /// </summary>
        public bool IsTheReverse { get; set; }

        /// <summary>
        /// 有国家可以保价
        /// </summary>
        public bool IsCanInsure { get; set; }

        private bool _isCustom;

        /// <summary>
        /// 自定义投保金额
        /// </summary>
        public bool IsCustom
        {
            get { return _isCustom; }
            set { if (_isCustom != value) { _isCustom = value; OnPropertyChanged("IsCustom"); } }
        }

        private decimal? _minRiskPrice;

        /// <summary>
        /// 最低投保金额（美元）
        /// </summary>
        public decimal? MinRiskPrice
        {
            get { return _minRiskPrice; }
            set
            {
                if (_minRiskPrice != value)
                {
                    _minRiskPrice = value;
                    OnPropertyChanged("MinRiskPrice");
                    // Also raises MaxRiskPrice because the max check compares against this value,
                    // so a bound max field is checked again when the min changes.
                    OnPropertyChanged("MaxRiskPrice");
                }
            }
        }

        private decimal? _maxRiskPrice;

        /// <summary>
        /// 最高投保金额（美元）
        /// </summary>
        public decimal? MaxRiskPrice
        {
            get { return _maxRiskPrice; }
            set
            {
                if (_maxRiskPrice != value)
                {
                    _maxRiskPrice = value;
                    OnPropertyChanged("MaxRiskPrice");
                    // Also raises MinRiskPrice, so both fields refresh their error state together.
                    OnPropertyChanged("MinRiskPrice");
                }
            }
        }

        private decimal? _insurancelimit;

        /// <summary>
        /// 投保限额（美元）
        /// </summary>
        public decimal? Insurancelimit
        {
            get { return _insurancelimit; }
            set { if (_insurancelimit != value) { _insurancelimit = value; OnPropertyChanged("Insurancelimit"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Kept out of the JSON because it is computed from the other properties.
        /// </summary>
        [JsonIgnore]
        public string Error
        {
            get
            {
                // Returns the first failing column in this fixed order. If both min and max are
                // wrong, only the min message is reported.
                foreach (var column in new[] { "MinRiskPrice", "MaxRiskPrice", "Insurancelimit" })
                {
                    var error = this[column];
                    if (!string.IsNullOrEmpty(error))
                        return error;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 自定义的金额不能低于投保下限，最高金额不能低于最低金额（与物流规则的投保金额同一规则）
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Checks apply only while IsCustom is on; with it off, any amount passes, even one
                // below the minimum.
                if (!IsCustom)
                    return string.Empty;
                // The lower bound is AliInsureConfiguration.MinInsureAmount cast to decimal, and
                // the same value appears in the messages.
                var min = (decimal)JSON.GTA.Entity.Warehouse.AliInsureConfiguration.MinInsureAmount;
                switch (columnName)
                {
                    case "MinRiskPrice":
                        if (MinRiskPrice != null && MinRiskPrice < min) return "最低投保金额不能低于" + min + "！";
                        break;
                    case "MaxRiskPrice":
                        if (MaxRiskPrice != null)
                        {
                            if (MaxRiskPrice < min) return "最高投保金额不能低于" + min + "！";
                            // Lifted comparison: with MinRiskPrice null this is false, so a max
                            // without a min only has to meet the lower bound. If both clear the
                            // bound, min 50 with max 30 fails here.
                            if (MaxRiskPrice < MinRiskPrice) return "最高投保金额不能低于最低投保金额！";
                        }
                        break;
                    case "Insurancelimit":
                        if (Insurancelimit != null && Insurancelimit < min) return "投保限额不能低于" + min + "！";
                        break;
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// 线上发货默认选项的保存（速卖通平台设置目录下的 WarehouseOrderDefaultItem.json）
    /// </summary>
    public static class DefaultItemHelper
    {
        private static string FileName
        {
            // Built again on each access from the Ali platform setting path, so Read, Save and
            // Delete always use the same file.
            get { return Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.Ali), "WarehouseOrderDefaultItem.json"); }
        }

        /// <summary>
        /// 保存过的默认选项；没有保存过时为空
        /// </summary>
        public static WarehouseOrderDefaultItem Read()
        {
            var file = FileName;
            if (!File.Exists(file))
                return null;
            // Exceptions from reading the file or parsing the JSON reach the caller.
            return JsonConvert.DeserializeObject<WarehouseOrderDefaultItem>(File.ReadAllText(file));
        }

        public static void Save(WarehouseOrderDefaultItem item)
        {
            // Overwrites any earlier save. File.WriteAllText does not create missing folders.
            File.WriteAllText(FileName, JsonConvert.SerializeObject(item));
        }

        public static void Delete()
        {
            var file = FileName;
            // Deleting when no file exists does nothing; Read then returns null.
            if (File.Exists(file))
                File.Delete(file);
        }
    }
}
