/*
 * Keeps the product basis templates of each shop in one JSON file and validates a single template
 * while it is edited through data binding. Each static operation reads the whole list from the
 * shop's file, changes it in memory and writes the whole list back indented, so the file is the
 * only shared state and nothing is cached between calls. Save gives a template without an Id a new
 * GUID before it matches by Id. Delete removes every entry with that Id. Setters raise
 * PropertyChanged only when the value differs, and the IDataErrorInfo members check the name, the
 * shipping text and the min/max time pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 产品基础数据模板：采集/导入的产品套用的账号、运费、最大数量与运输时间（126 CollectASingle、
    /// BatchImportSelectTemplate 选用，AddProductBasisDataInteractive 编辑）。每个店铺的模板存于
    /// 平台设置目录的 ProductBasisData_{店铺}.json。
    /// </summary>
    public class ProductBasisDataInteractive : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Raised by the property setters below with the property's name. Id has no notification,
        /// so a binding to it does not refresh when it changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// 模板编号（保存时给定）
        /// </summary>
        public string Id { get; set; }

        private string _templateName;
        public string TemplateName
        {
            get { return _templateName; }
            // This setter pattern is shared by all notifying properties here. The value is stored
            // and the event raised only when the value differs, so assigning the same text twice
            // raises one event, not two.
            set { if (_templateName != value) { _templateName = value; OnPropertyChanged("TemplateName"); } }
        }

        private int _shopId;
        /// <summary>
        /// 刊登账号（WishShop.ShopSeqID），0 为未指定
        /// </summary>
        public int ShopId
        {
            get { return _shopId; }
            set { if (_shopId != value) { _shopId = value; OnPropertyChanged("ShopId"); } }
        }

        private string _localizedShipping;
        /// <summary>
        /// 运费
        /// </summary>
        public string LocalizedShipping
        {
            get { return _localizedShipping; }
            set { if (_localizedShipping != value) { _localizedShipping = value; OnPropertyChanged("LocalizedShipping"); } }
        }

        private long? _maxQuantity;
        /// <summary>
        /// 最大购买数量
        /// </summary>
        public long? MaxQuantity
        {
            get { return _maxQuantity; }
            set { if (_maxQuantity != value) { _maxQuantity = value; OnPropertyChanged("MaxQuantity"); } }
        }

        private int _shippingMinTime;
        public int ShippingMinTime
        {
            get { return _shippingMinTime; }
            set { if (_shippingMinTime != value) { _shippingMinTime = value; OnPropertyChanged("ShippingMinTime"); } }
        }

        private int _shippingMaxTime;
        public int ShippingMaxTime
        {
            get { return _shippingMaxTime; }
            set { if (_shippingMaxTime != value) { _shippingMaxTime = value; OnPropertyChanged("ShippingMaxTime"); } }
        }

        /// <summary>
        /// Excluded from JSON, like the indexer, so the template file holds only template data and
        /// no validation text.
        /// </summary>
        [JsonIgnore]
        public string Error
        {
            get
            {
                // Checks the columns in this order and returns the first message found. If all
                // three pass, it returns an empty string.
                foreach (string column in new[] { "TemplateName", "LocalizedShipping", "ShippingMaxTime" })
                {
                    string error = this[column];
                    if (!string.IsNullOrEmpty(error))
                        return error;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Per-column validation used by bindings. Null means the column is valid. ShopId,
        /// MaxQuantity and ShippingMinTime never get a message of their own.
        /// </summary>
        [JsonIgnore]
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "TemplateName":
                        return string.IsNullOrWhiteSpace(TemplateName) ? "请输入模板名称" : null;
                    case "LocalizedShipping":
                        double shipping;
                        // An empty or blank shipping value is accepted. Any other value must parse
                        // as a double in the current culture. For example, under a culture that
                        // uses '.' as the decimal separator, "3.5" passes and "free" fails.
                        return !string.IsNullOrWhiteSpace(LocalizedShipping) && !double.TryParse(LocalizedShipping, out shipping) ? "运费须为数字" : null;
                    case "ShippingMaxTime":
                        // Equal times pass. With ShippingMinTime 7 and ShippingMaxTime 5 this
                        // returns the message. Only the ShippingMaxTime column carries the check,
                        // so a control bound to ShippingMinTime shows no error for the same pair.
                        return ShippingMaxTime < ShippingMinTime ? "最长运输时间不能小于最短运输时间" : null;
                }
                return null;
            }
        }

        /// <summary>
        /// There is one file per shop in the Wish platform settings folder, named from shop.ShopId.
        /// For example, a shop with ShopId 12 uses ProductBasisData_12.json.
        /// </summary>
        private static string FileOf(OnlineShop shop)
        {
            return Path.Combine(OnlineShop.GetPlatformSettingPath(API.Contract.ShopType.Wish), "ProductBasisData_" + shop.ShopId + ".json");
        }

        /// <summary>
        /// 店铺的全部模板
        /// </summary>
        public static List<ProductBasisDataInteractive> GetList(OnlineShop shop)
        {
            string file = FileOf(shop);
            // A shop without a file yet has no templates, so callers get an empty list rather than
            // an exception.
            if (!File.Exists(file))
                return new List<ProductBasisDataInteractive>();
            // The null check covers a file whose JSON deserializes to null, such as the literal
            // null.
            return JsonConvert.DeserializeObject<List<ProductBasisDataInteractive>>(File.ReadAllText(file)) ?? new List<ProductBasisDataInteractive>();
        }

        /// <summary>
        /// Overwrites the whole file with the given list. Save and Delete call it after changing a
        /// list they have just read.
        /// </summary>
        private static void SaveList(OnlineShop shop, List<ProductBasisDataInteractive> list)
        {
            File.WriteAllText(FileOf(shop), JsonConvert.SerializeObject(list, Formatting.Indented));
        }

        /// <summary>
        /// 新模板加入，已有的（同编号）替换
        /// </summary>
        public static bool Save(ProductBasisDataInteractive data, OnlineShop shop)
        {
            List<ProductBasisDataInteractive> list = GetList(shop);
            // The Id is assigned before matching, so a new template gets a 32-character
            // hexadecimal GUID and is appended. The caller's object keeps that Id, which lets a
            // later Save replace the same entry.
            if (string.IsNullOrEmpty(data.Id))
                data.Id = Guid.NewGuid().ToString("N");
            // Only the first entry with this Id is replaced.
            int index = list.FindIndex(d => d.Id == data.Id);
            if (index >= 0)
                list[index] = data;
            else
                list.Add(data);
            SaveList(shop, list);
            // No path returns false. File or serialization errors surface as exceptions.
            return true;
        }

        public static bool Delete(ProductBasisDataInteractive data, OnlineShop shop)
        {
            List<ProductBasisDataInteractive> list = GetList(shop);
            // RemoveAll drops every entry with this Id. When nothing matched, the file is left
            // untouched and false is returned. A null Id matches stored entries whose Id is also
            // null.
            if (list.RemoveAll(d => d.Id == data.Id) == 0)
                return false;
            SaveList(shop, list);
            return true;
        }
    }
}
