/*
 * Keeps one instance per shop in a static dictionary and creates it on the first request through
 * Instances. GetAllAttribute reads the embedded system attribute list, lays the seller's saved
 * values from the JSON file over it, and publishes the result as AttrDatas with a property-change
 * notice. SaveAtrributeValue rewrites that file one attribute at a time. The lock on the static
 * dictionary guards both instance creation and the file's read-modify-write. The template methods
 * pass straight through to the shop's product attribute DAL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Wish.BLL
{
    /// <summary>
    /// The Wish variant attributes (colour and the kinds of size) a seller builds variants from,
    /// and the seller's attribute templates. The system attributes ship with the program
    /// (WishAttributes.json); the values a seller adds and marks as common are kept beside the
    /// attribute database (WishProductAttr.json) and laid over the system ones when they load.
    /// </summary>
    public class ProductAttrBLL : BaseBLL
    {
        /// <summary>
        /// Keyed by the shop object, so asking again with the same shop returns the same instance
        /// and its loaded AttrDatas.
        /// </summary>
        private static readonly Dictionary<OnlineShop, ProductAttrBLL> _instances = new Dictionary<OnlineShop, ProductAttrBLL>();

        /// <summary>
        /// Raised (by the windows that change which values are common) so the views holding
        /// attribute copies load them again.
        /// </summary>
        public EventHandler OnCommonlyChange;

        private ProductAttrBLL(OnlineShop currentShop)
            : base(currentShop)
        {
        }

        public static ProductAttrBLL Instances(OnlineShop currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");
            // Makes the lookup and the insert one step, so two threads asking for the same shop
            // get one shared instance.
            lock (_instances)
            {
                ProductAttrBLL instance;
                if (!_instances.TryGetValue(currentShop, out instance))
                {
                    instance = new ProductAttrBLL(currentShop);
                    _instances[currentShop] = instance;
                }
                return instance;
            }
        }

        private ObservableCollection<ProductAttribute> _attrDatas;
        public ObservableCollection<ProductAttribute> AttrDatas
        {
            get { return _attrDatas; }
            private set
            {
                if (_attrDatas != value)
                {
                    _attrDatas = value;
                    OnPropertyChanged("AttrDatas");
                }
            }
        }

        /// <summary>
        /// The file that keeps the seller's own values and common marks.
        /// </summary>
        public static string UserValuesFile
        {
            // Placed in the same folder as the attribute database file.
            get { return Path.Combine(Path.GetDirectoryName(DatabaseInfo.WsAttributeDB.FullFilePath), "WishProductAttr.json"); }
        }

        public void GetAllAttribute()
        {
            // System values are read fresh from the embedded resource on every load, and the saved
            // seller entries are then matched to them by attribute name.
            var attrs = ReadSystemAttributes();
            var saved = ReadUserValues();
            foreach (var attr in attrs)
            {
                List<StoredValue> values;
                // An attribute with no saved entry keeps its system values unchanged.
                if (!saved.TryGetValue(attr.AttrName, out values))
                    continue;
                var list = attr.AttrValue.ToList();
                foreach (var stored in values)
                {
                    // Matching ignores case, so a saved "red" marks a system "Red" as common
                    // instead of adding a second value.
                    var value = list.FirstOrDefault(v => string.Equals(v.Value, stored.Value, StringComparison.OrdinalIgnoreCase));
                    if (value == null)
                    {
                        // A saved value missing from the system list is restored only when the
                        // seller added it. Other unmatched entries are skipped.
                        if (!stored.IsUserIncrease)
                            continue;
                        value = new ProductAttrValue(attr) { Value = stored.Value, IsUserIncrease = true };
                        list.Add(value);
                    }
                    value.IsCommon = stored.IsCommon;
                }
                // The value array is replaced, not edited in place, so seller-added values follow
                // the system ones in saved order.
                attr.AttrValue = list.ToArray();
            }
            // A new collection is set on every load, so views bound to AttrDatas see a replaced
            // collection and not item changes.
            AttrDatas = new ObservableCollection<ProductAttribute>(attrs);
        }

        /// <summary>
        /// Loads the system attributes again (the seller's values and marks stay).
        /// </summary>
        public void UpdateSystemAttribute()
        {
            // Calls the full load again. Seller values survive because they come from the file,
            // not from the current AttrDatas.
            GetAllAttribute();
        }

        /// <summary>
        /// Keeps the seller's values of one attribute: those added by the seller and the common
        /// marks.
        /// </summary>
        public void SaveAtrributeValue(ProductAttrValue[] values)
        {
            // Empty input writes nothing, so it cannot clear an attribute's saved entry.
            if (values == null || values.Length == 0)
                return;
            // The attribute is taken from the first value, so every value passed must belong to
            // that same attribute.
            var attr = values[0].Attribute;
            lock (_instances)
            {
                var saved = ReadUserValues();
                // Replaces the whole entry for the attribute, keeping only common or seller-added
                // values. Passing values where none qualify stores an empty list, which clears all
                // marks for that attribute.
                saved[attr.AttrName] = values.Where(v => v.IsCommon || v.IsUserIncrease)
                    .Select(v => new StoredValue { Value = v.Value, IsCommon = v.IsCommon, IsUserIncrease = v.IsUserIncrease })
                    .ToList();
                // Ensures the folder exists before writing, because the file may not have been
                // created yet.
                Directory.CreateDirectory(Path.GetDirectoryName(UserValuesFile));
                File.WriteAllText(UserValuesFile, JsonConvert.SerializeObject(saved, Formatting.Indented));
            }
        }

        #region 属性模板

        public WishProAttrTemplate[] GetAllTemplate()
        {
            // A new DAL is created for each template call, for this instance's shop.
            return DALFactory.CreateProductAttrDAL(CurrentShop).GetAllTemplate();
        }

        public long SaveTemplate(WishProAttrTemplate template)
        {
            return DALFactory.CreateProductAttrDAL(CurrentShop).SaveTemplate(template);
        }

        public void UpdateTemplate(WishProAttrTemplate template)
        {
            DALFactory.CreateProductAttrDAL(CurrentShop).UpdateTemplate(template);
        }

        public void DeleteTemplate(WishProAttrTemplate template)
        {
            DALFactory.CreateProductAttrDAL(CurrentShop).DeleteTemplate(template);
        }

        #endregion

        private static ProductAttribute[] ReadSystemAttributes()
        {
            // The system list is an embedded resource read by its full manifest name, so renaming
            // the file or its namespace changes the name to look up.
            using (var stream = typeof(ProductAttrBLL).Assembly.GetManifestResourceStream("JSON.GTA.Wish.BLL.WishAttributes.json"))
            using (var reader = new StreamReader(stream))
            {
                var defs = JsonConvert.DeserializeObject<SystemAttribute[]>(reader.ReadToEnd());
                return defs.Select(d =>
                {
                    var attr = new ProductAttribute
                    {
                        AttrName = d.AttrName,
                        HelpDescribe = d.HelpDescribe,
                        IsCustom = d.IsCustom,
                        RegularValidation = d.RegularValidation,
                    };
                    // Each value keeps a link to its attribute, and SaveAtrributeValue reads the
                    // attribute through that link.
                    attr.AttrValue = d.Values.Select(v => new ProductAttrValue(attr) { Value = v }).ToArray();
                    return attr;
                }).ToArray();
            }
        }

        private static Dictionary<string, List<StoredValue>> ReadUserValues()
        {
            if (!File.Exists(UserValuesFile))
                return new Dictionary<string, List<StoredValue>>();
            // A missing file, or one that deserialises to null, gives an empty map, so every
            // attribute keeps only its system values.
            return JsonConvert.DeserializeObject<Dictionary<string, List<StoredValue>>>(File.ReadAllText(UserValuesFile))
                ?? new Dictionary<string, List<StoredValue>>();
        }

        /// <summary>
        /// Shape of one entry in the embedded system attribute JSON.
        /// </summary>
        private class SystemAttribute
        {
            public string AttrName { get; set; }
            public string HelpDescribe { get; set; }
            public bool IsCustom { get; set; }
            public string RegularValidation { get; set; }
            public string[] Values { get; set; }
        }

        /// <summary>
        /// Shape of one saved value in the seller's JSON file, grouped under the attribute name.
        /// </summary>
        private class StoredValue
        {
            public string Value { get; set; }
            public bool IsCommon { get; set; }
            public bool IsUserIncrease { get; set; }
        }
    }
}
