/*
 * Holds a product's regional pricing as two row sets that views can bind to through
 * PropertyChanged: one row per country, and one row per SKU per country, each with a quote string
 * and price bounds. SetNational rebuilds both sets from a country list and the product's SKU
 * prices. Create reads the platform JSON back into those rows, and ToJsonString writes them out
 * again through CreateData; both key SKU quotes by SkuKey, so a SKU row maps to the same key in
 * each direction. The Apply methods copy quotes from a saved configuration or template onto a
 * fresh configuration built for a target product, then store it on the product. CountryNames
 * recomputes row prices and reports the countries that fall below a floor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 区域定价：按国家（OldNationalQuotes，每个国家一行）或按规格属性与国家（NewNationalQuotes，每个 SKU 每个国家一行）调价。
    /// 平台格式：{"configuration_type":"percentage|relative|absolute","configuration_data":"[{\"shiptoCountry\":\"RU\",\"percentage\":\"5\"}, ...]"}，
    /// 按规格属性时每项为 {"shiptoCountry":"RU","absoluteQuoteMap":{"14:200013;5:100014":"12.5"}}（键的值为该调价方式的值）。
    /// </summary>
    public class NationalQuoteConfiguration : INotifyPropertyChanged
    {
        private NationalQuoteConfigurationType _configurationType;
        /// <summary>
        /// Both main row sets start empty, and their setters swap null for an empty collection, so
        /// loops over OldNationalQuotes or NewNationalQuotes never meet null.
        /// </summary>
        private ObservableCollection<NewNationalQuoteConfigurationItem> _oldNationalQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>();
        private ObservableCollection<NewNationalQuoteConfigurationItem> _newNationalQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>();
        /// <summary>
        /// The display copies start null and accept null; SetNational points them at the same
        /// collection instances as the main sets.
        /// </summary>
        private ObservableCollection<NewNationalQuoteConfigurationItem> _oldNationalQuotes1;
        private ObservableCollection<NewNationalQuoteConfigurationItem> _newNationalQuotes1;
        private ObservableCollection<NationalQuotePrice> _skuPriceNational = new ObservableCollection<NationalQuotePrice>();
        /// <summary>
        /// Starts empty, and the SelectCountry setter maps null to an empty array.
        /// </summary>
        private string[] _selectCountry = new string[0];

        public NationalQuoteConfiguration()
        {
        }

        public NationalQuoteConfiguration(NationalQuoteConfigurationType configurationType)
        {
            // Sets the field directly, so no PropertyChanged fires during construction.
            this._configurationType = configurationType;
        }

        /// <summary>
        /// 选中的国家改变后引发
        /// </summary>
        public event EventHandler CountryChangeEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call can't cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 调价方式
        /// </summary>
        public NationalQuoteConfigurationType ConfigurationType
        {
            get { return this._configurationType; }
            set
            {
                // Only a real change notifies and re-prices; assigning the same type does nothing.
                if (this._configurationType != value)
                {
                    this._configurationType = value;
                    this.OnPropertyChanged("ConfigurationType");
                    // Runs after the field and notification are updated, so each row's SetNewPrice
                    // sees the new type; country rows are handled first, then SKU rows.
                    foreach (NewNationalQuoteConfigurationItem item in this.OldNationalQuotes.Concat(this.NewNationalQuotes))
                        item.SetNewPrice();
                }
            }
        }

        /// <summary>
        /// 按国家的调价值（按比例或按金额）
        /// </summary>
        public NationalQuoteConfigurationItem[] ConfigurationData
        {
            get
            {
                // Built afresh on each read from country rows that have a country code, and the
                // same quote feeds both fields. Percentage uses Math.Round's default to-even rule:
                // "5.6" gives 6 and 5.6, "2.5" gives 2 and 2.5, and an unparseable quote gives 0
                // for both.
                return this.OldNationalQuotes.Where(i => !string.IsNullOrWhiteSpace(i.CountryCode)).Select(i => new NationalQuoteConfigurationItem(i.CountryCode)
                {
                    Percentage = (int)Math.Round(ParseQuote(i.QuotePrice)),
                    Relative = ParseQuote(i.QuotePrice)
                }).ToArray();
            }
        }

        /// <summary>
        /// 选中的国家（国家代码）
        /// </summary>
        public string[] SelectCountry
        {
            get { return this._selectCountry; }
            set
            {
                // Every assignment notifies and raises CountryChangeEvent, even when the array is
                // unchanged; null is stored as an empty array.
                this._selectCountry = value ?? new string[0];
                this.OnPropertyChanged("SelectCountry");
                EventHandler handler = this.CountryChangeEvent;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 选中的国家（国家代码）：编辑页的国家多选框与批量编辑设置它，即 SelectCountry
        /// </summary>
        public string[] SelectedItems
        {
            // Reads and writes through SelectCountry, so the same null handling and both events
            // apply.
            get { return this.SelectCountry; }
            set { this.SelectCountry = value; }
        }

        /// <summary>
        /// 按国家调价
        /// </summary>
        public ObservableCollection<NewNationalQuoteConfigurationItem> OldNationalQuotes
        {
            get { return this._oldNationalQuotes; }
            set
            {
                // A null assignment is stored as a new empty collection; the display copy in
                // OldNationalQuotes1 is not updated.
                this._oldNationalQuotes = value ?? new ObservableCollection<NewNationalQuoteConfigurationItem>();
                this.OnPropertyChanged("OldNationalQuotes");
            }
        }

        /// <summary>
        /// 按规格属性与国家调价
        /// </summary>
        public ObservableCollection<NewNationalQuoteConfigurationItem> NewNationalQuotes
        {
            get { return this._newNationalQuotes; }
            set
            {
                this._newNationalQuotes = value ?? new ObservableCollection<NewNationalQuoteConfigurationItem>();
                this.OnPropertyChanged("NewNationalQuotes");
            }
        }

        /// <summary>
        /// 按国家调价（列表显示，可能经过筛选）
        /// </summary>
        public ObservableCollection<NewNationalQuoteConfigurationItem> OldNationalQuotes1
        {
            get { return this._oldNationalQuotes1; }
            set
            {
                // Unlike the main sets, null is stored as it is.
                this._oldNationalQuotes1 = value;
                this.OnPropertyChanged("OldNationalQuotes1");
            }
        }

        /// <summary>
        /// 按规格属性调价（列表显示，可能经过筛选）
        /// </summary>
        public ObservableCollection<NewNationalQuoteConfigurationItem> NewNationalQuotes1
        {
            get { return this._newNationalQuotes1; }
            set
            {
                this._newNationalQuotes1 = value;
                this.OnPropertyChanged("NewNationalQuotes1");
            }
        }

        /// <summary>
        /// 各 SKU 在各国的价格（预览用）
        /// </summary>
        public ObservableCollection<NationalQuotePrice> SkuPriceNational
        {
            get { return this._skuPriceNational; }
            set
            {
                this._skuPriceNational = value ?? new ObservableCollection<NationalQuotePrice>();
                this.OnPropertyChanged("SkuPriceNational");
            }
        }

        /// <summary>
        /// 规格属性的列标题
        /// </summary>
        public string[] AttrHeader { get; set; }

        /// <summary>
        /// 列表的排序方向（Ascending、Descending，为空不排序）
        /// </summary>
        public string SortDirection { get; set; }

        /// <summary>
        /// 由 SKU 价格的规格属性得到列标题
        /// </summary>
        public void getAttrHeader()
        {
            // Only the first SKU price whose Attrs is not null supplies the column names; when no
            // SKU price has attributes, the header is an empty array.
            NationalQuotePrice first = this.SkuPriceNational.FirstOrDefault(p => p.Attrs != null);
            this.AttrHeader = first == null ? new string[0] : first.Attrs.Select(a => a.AttributeName).ToArray();
            this.OnPropertyChanged("AttrHeader");
        }

        #region 平台格式
        /// <summary>
        /// 转为平台格式；type 为 Old 时写入按国家调价，为 New 时写入按规格属性调价
        /// </summary>
        public string ToJsonString(NationalQuoteType type)
        {
            // configuration_data is the array serialized to a string, so the result nests escaped
            // JSON inside the outer JSON object.
            JObject json = new JObject(
                new JProperty("configuration_type", ToName(this.ConfigurationType)),
                new JProperty("configuration_data", this.CreateData(type).ToString(Formatting.None)));
            return json.ToString(Formatting.None);
        }

        /// <summary>
        /// Produces one of two shapes: per-country quote maps for absolute pricing or for SKU rows,
        /// or else flat per-country items taken from ConfigurationData.
        /// </summary>
        private JArray CreateData(NationalQuoteType type)
        {
            List<object> data = new List<object>();
            // Country rows under Absolute also take the map path. Their SkuKey is empty, so a
            // country quote of "12.5" becomes the map {"": 12.5}, and Create reads an empty key
            // back as a country quote.
            if (this.ConfigurationType == NationalQuoteConfigurationType.Absolute || type == NationalQuoteType.New)
            {
                // Rows with a blank quote are left out entirely, so a country whose rows are all
                // blank produces no entry.
                IEnumerable<NewNationalQuoteConfigurationItem> quotes = (type == NationalQuoteType.New ? this.NewNationalQuotes : this.OldNationalQuotes).Where(i => !string.IsNullOrWhiteSpace(i.QuotePrice));
                foreach (IGrouping<string, NewNationalQuoteConfigurationItem> country in quotes.GroupBy(i => i.CountryCode))
                {
                    Dictionary<string, double> map = new Dictionary<string, double>();
                    foreach (NewNationalQuoteConfigurationItem item in country)
                        map[SkuKey(item)] = ParseQuote(item.QuotePrice);
                    if (this.ConfigurationType == NationalQuoteConfigurationType.Absolute)
                        data.Add(new NationalQuoteConfigurationAbsolute(map, country.Key));
                    else
                        data.Add(new JObject(new JProperty("shiptoCountry", country.Key), new JProperty(ToValueName(this.ConfigurationType) + "QuoteMap", JObject.FromObject(map))));
                }
            }
            else
            {
                // This path reads ConfigurationData, so rows with a blank country code are
                // dropped, while a blank quote becomes 0 instead of being skipped.
                foreach (NationalQuoteConfigurationItem item in this.ConfigurationData)
                {
                    if (this.ConfigurationType == NationalQuoteConfigurationType.Percentage)
                        data.Add(new NationalQuoteConfigurationPercentageItem(item.ShiptoCountry, item.Percentage));
                    else
                        data.Add(new NationalQuoteConfigurationRelativeItem(item.ShiptoCountry, item.Relative));
                }
            }
            // JArray.FromObject serializes the mix of typed items and JObjects into a single
            // array.
            return JArray.FromObject(data);
        }

        private static double ParseQuote(string quote)
        {
            double value;
            // Parses with the invariant culture, so "12.5" reads as twelve and a half whatever the
            // machine's locale; null, empty or unparseable text gives 0.
            return double.TryParse(quote, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// 由平台格式读出；product 给出商品的价格与 SKU（为空时只读出调价值）
        /// </summary>
        public static NationalQuoteConfiguration Create(JObject json, AliProduct product)
        {
            // A missing or unknown configuration_type falls back to Percentage through ToType.
            NationalQuoteConfiguration configuration = new NationalQuoteConfiguration(ToType(json.Value<string>("configuration_type")));
            JToken dataToken = json["configuration_data"];
            // configuration_data may be missing (giving an empty array), a string holding JSON
            // (which is parsed), or already an array; elements that are not objects are skipped
            // below.
            JArray data = dataToken == null ? new JArray() : dataToken.Type == JTokenType.String ? JArray.Parse(dataToken.Value<string>()) : (JArray)dataToken;
            string valueName = ToValueName(configuration.ConfigurationType);
            List<string> countries = new List<string>();
            Dictionary<string, string> oldQuotes = new Dictionary<string, string>();
            Dictionary<string, string> newQuotes = new Dictionary<string, string>();
            foreach (JObject item in data.OfType<JObject>())
            {
                string country = item.Value<string>("shiptoCountry");
                // Entries without a country are ignored; the countries list keeps first-seen order
                // with no repeats.
                if (string.IsNullOrWhiteSpace(country))
                    continue;
                if (!countries.Contains(country))
                    countries.Add(country);
                // The map is looked up under the method's own name first and then under
                // absoluteQuoteMap; for example, a percentage configuration reads
                // "percentageQuoteMap" and falls back to "absoluteQuoteMap".
                JObject map = item.Value<JObject>(valueName + "QuoteMap") ?? item.Value<JObject>("absoluteQuoteMap");
                if (map != null)
                {
                    foreach (JProperty property in map.Properties())
                    {
                        // An empty key holds the whole-country quote written for country rows. Any
                        // other key is a SKU key, stored as "key|country", for example
                        // "14:200013;5:100014|RU". A later entry for the same key replaces an
                        // earlier one.
                        if (string.IsNullOrEmpty(property.Name))
                            oldQuotes[country] = property.Value.ToString();
                        else
                            newQuotes[property.Name + "|" + country] = property.Value.ToString();
                    }
                }
                else if (item[valueName] != null)
                {
                    // Without a map, a flat field named after the method holds the country quote;
                    // for example, {"shiptoCountry":"RU","percentage":"5"} stores "5" for RU.
                    oldQuotes[country] = item[valueName].ToString();
                }
            }
            // Rows are rebuilt first, with empty quotes. Without a product there are no SKU rows
            // and the price is 0, so only country rows can receive values.
            SetNational(configuration, countries.ToArray(), product == null ? null : product.SkuPriceList, product == null ? 0 : product.ProductPrice);
            foreach (NewNationalQuoteConfigurationItem item in configuration.OldNationalQuotes)
            {
                string quote;
                if (oldQuotes.TryGetValue(item.CountryCode, out quote))
                    item.QuotePrice = quote;
            }
            foreach (NewNationalQuoteConfigurationItem item in configuration.NewNationalQuotes)
            {
                string quote;
                // A SKU row gets a value only when a stored key equals its SkuKey plus "|" and its
                // country exactly.
                if (newQuotes.TryGetValue(SkuKey(item) + "|" + item.CountryCode, out quote))
                    item.QuotePrice = quote;
            }
            // Assigned through the field, so reading a configuration raises neither
            // PropertyChanged nor CountryChangeEvent.
            configuration._selectCountry = countries.ToArray();
            return configuration;
        }
        #endregion

        #region 生成与套用
        /// <summary>
        /// 按选中的国家和商品的 SKU 重建调价行（原有的行被替换，调价值为空）
        /// </summary>
        public static void SetNational(NationalQuoteConfiguration configuration, IEnumerable<string> countries, IEnumerable<AliProductSkuPrice> skuPrices, double productPrice)
        {
            // Blank codes are dropped and repeats removed, keeping the order of first occurrence.
            string[] countryCodes = (countries ?? new string[0]).Where(c => !string.IsNullOrWhiteSpace(c)).Distinct().ToArray();
            AliProductSkuPrice[] skus = (skuPrices ?? new AliProductSkuPrice[0]).Where(s => s != null).ToArray();
            // A country row's range spans all SKU prices, and with no SKUs both bounds are the
            // product price. For example, SKUs at 10, 12 and 15 give MinPrice 10 and MaxPrice 15.
            double maxPrice = skus.Length == 0 ? productPrice : skus.Max(s => s.SkuPrice);
            double minPrice = skus.Length == 0 ? productPrice : skus.Min(s => s.SkuPrice);
            ObservableCollection<NewNationalQuoteConfigurationItem> oldQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>();
            ObservableCollection<NewNationalQuoteConfigurationItem> newQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>();
            foreach (string country in countryCodes)
            {
                // Each country row uses the lowest price as OldPrice, and its QuotePrice is left
                // unset.
                oldQuotes.Add(new NewNationalQuoteConfigurationItem(configuration) { CountryCode = country, MaxPrice = maxPrice, MinPrice = minPrice, OldPrice = minPrice });
                foreach (AliProductSkuPrice sku in skus)
                {
                    // Each SKU row gets that SKU's price in all three price fields, so 2 countries
                    // and 3 SKUs make 2 country rows and 6 SKU rows.
                    NewNationalQuoteConfigurationItem item = new NewNationalQuoteConfigurationItem(configuration) { CountryCode = country, MaxPrice = sku.SkuPrice, MinPrice = sku.SkuPrice, OldPrice = sku.SkuPrice };
                    // The attribute text is CustomAttrValue when that isn't blank, otherwise
                    // AttrValue's string form; a null property list gives no attributes.
                    SkuAttribute[] attrs = (sku.SkuPropertyList ?? new ReadOnlyCollection<AliProductSkuProperty>(new List<AliProductSkuProperty>())).Where(p => p != null).Select(p => new SkuAttribute
                    {
                        AttributeId = p.AttrId,
                        AttributeName = p.Attr == null ? null : p.Attr.DisplayName,
                        AttributeValueId = p.AttrValueId,
                        AttributeValue = string.IsNullOrWhiteSpace(p.CustomAttrValue) ? (p.AttrValue == null ? null : p.AttrValue.ToString()) : p.CustomAttrValue
                    }).ToArray();
                    // There are seven attribute slots. ElementAtOrDefault leaves slots past the
                    // SKU's attribute count null, and any attribute after the seventh is not kept.
                    item.SkuProperty1 = attrs.ElementAtOrDefault(0);
                    item.SkuProperty2 = attrs.ElementAtOrDefault(1);
                    item.SkuProperty3 = attrs.ElementAtOrDefault(2);
                    item.SkuProperty4 = attrs.ElementAtOrDefault(3);
                    item.SkuProperty5 = attrs.ElementAtOrDefault(4);
                    item.SkuProperty6 = attrs.ElementAtOrDefault(5);
                    item.SkuProperty7 = attrs.ElementAtOrDefault(6);
                    newQuotes.Add(item);
                }
            }
            // The main and display properties receive the same collection instances, so an edit
            // made through either is seen by both until a display property is replaced; each
            // assignment raises its own PropertyChanged.
            configuration.OldNationalQuotes = oldQuotes;
            configuration.NewNationalQuotes = newQuotes;
            configuration.OldNationalQuotes1 = oldQuotes;
            configuration.NewNationalQuotes1 = newQuotes;
        }

        /// <summary>
        /// 把模板的调价方式和各国的调价值套用到商品（按国家调价）
        /// </summary>
        public static void AppliNational(NationalQuoteConfiguration template, AliProduct product)
        {
            // Also sets the product's SelectNationalQuoteType to Old.
            Apply(template, product, NationalQuoteType.Old);
        }

        /// <summary>
        /// 把模板的调价方式和调价值套用到商品（按规格属性调价）
        /// </summary>
        public static void AppliNational1(NationalQuoteConfiguration template, AliProduct product)
        {
            // Also sets the product's SelectNationalQuoteType to New.
            Apply(template, product, NationalQuoteType.New);
        }

        /// <summary>
        /// 套用区域定价模板（按国家）：模板“国家”属性中勾选或填了调价值的国家及其调价值；
        /// 两种调价行都按模板生成，按哪种调价（SelectNationalQuoteType）由调用方定
        /// </summary>
        public static void AppliNational(NewNationQuoteTemplate template, AliProduct product)
        {
            // A null template or product leaves everything unchanged.
            if (template == null || product == null)
                return;
            NationalQuoteConfiguration configuration = new NationalQuoteConfiguration(template.ConfigurationType);
            // Countries come only from the template attribute whose id is CountryAttrId; without
            // that attribute, no country rows are made.
            NationQuoteAttrTemplate country = template.Attrs == null ? null : template.Attrs.FirstOrDefault(a => a.AttributeId == NewNationQuoteTemplate.CountryAttrId);
            foreach (NationQuoteAttrValueTeml value in (country == null || country.AttributeValues == null ? new List<NationQuoteAttrValueTeml>() : country.AttributeValues)
                .Where(v => !string.IsNullOrWhiteSpace(v.ValueName) && (v.IsChecked || !string.IsNullOrWhiteSpace(v.Price))))
            {
                // A value counts when it has a name and is either checked or priced, so a checked
                // value with no price gives a country row without a quote. These rows serve only
                // as a source, because Apply builds the product's real rows below.
                configuration.OldNationalQuotes.Add(new NewNationalQuoteConfigurationItem(configuration) { CountryCode = value.ValueName, QuotePrice = value.Price });
            }
            // Repeated country names are reduced to one entry, in first-seen order.
            configuration._selectCountry = configuration.OldNationalQuotes.Select(i => i.CountryCode).Distinct().ToArray();
            // Passing null keeps the product's SelectNationalQuoteType. Because this temporary
            // configuration has no SKU rows, every SKU row that Apply builds takes its country's
            // quote.
            Apply(configuration, product, null);
        }

        /// <summary>
        /// 套用区域定价模板（按规格属性）：模板的每一行是国家与规格属性值的组合及其调价值，
        /// 商品每个 SKU、每个国家的调价值取与它的国家和属性值都相符的第一行
        /// </summary>
        public static void AppliNational1(NewNationQuoteTemplate template, AliProduct product)
        {
            if (template == null || product == null)
                return;
            // Rows without Values are ignored; countries are collected from the country values of
            // every remaining row, distinct and in order of appearance.
            NewNationQuoteAttrTemplate[] rows = (template.NewAttrs ?? new NewNationQuoteAttrTemplate[0]).Where(r => r != null && r.Values != null).ToArray();
            string[] countries = rows.SelectMany(r => r.Values).Where(v => v.AttributeId == NewNationQuoteTemplate.CountryAttrId && !string.IsNullOrWhiteSpace(v.ValueName))
                .Select(v => v.ValueName).Distinct().ToArray();
            NationalQuoteConfiguration configuration = new NationalQuoteConfiguration(template.ConfigurationType);
            SetNational(configuration, countries, product.SkuPriceList, product.ProductPrice);
            configuration._selectCountry = countries;
            // Country rows and SKU rows are filled from the same template rows.
            foreach (NewNationalQuoteConfigurationItem item in configuration.OldNationalQuotes.Concat(configuration.NewNationalQuotes))
            {
                // The first priced row that matches wins, and a row matches only if every one of
                // its values matches. A template row that also names SKU attributes therefore
                // never matches a country row, whose slots are null, while a row with an empty
                // Values list matches every row.
                NewNationQuoteAttrTemplate row = rows.FirstOrDefault(r => !string.IsNullOrWhiteSpace(r.Price) && r.Values.All(v => Matches(item, v)));
                if (row != null)
                    item.QuotePrice = row.Price;
            }
            // SelectNationalQuoteType on the product is left as it was.
            product.NationalQuoteConfiguration = configuration;
        }

        /// <summary>
        /// 模板行的一个值与调价行相符：国家按国家代码，属性值按属性及属性值编号（无编号时按名称）
        /// </summary>
        private static bool Matches(NewNationalQuoteConfigurationItem item, NationQuoteAttrPropertyValue value)
        {
            // Country values compare by exact, case-sensitive code.
            if (value.AttributeId == NewNationQuoteTemplate.CountryAttrId)
                return item.CountryCode == value.ValueName;
            // Otherwise some filled slot must have the same attribute id and, when the template
            // value has a value id, the same value id; without an id, the value text must be
            // equal.
            return new[] { item.SkuProperty1, item.SkuProperty2, item.SkuProperty3, item.SkuProperty4, item.SkuProperty5, item.SkuProperty6, item.SkuProperty7 }
                .Any(p => p != null && p.AttributeId == value.AttributeId && (value.ValueId.HasValue ? p.AttributeValueId == value.ValueId.Value : p.AttributeValue == value.ValueName));
        }

        private static void Apply(NationalQuoteConfiguration template, AliProduct product, NationalQuoteType? type)
        {
            // A null template or product leaves the product unchanged.
            if (template == null || product == null)
                return;
            NationalQuoteConfiguration configuration = new NationalQuoteConfiguration(template.ConfigurationType);
            // Rows are rebuilt from the template's countries and the target product's SKUs, so the
            // template's own prices and SKU set are not carried over; only quote strings are
            // copied.
            SetNational(configuration, template.SelectCountry, product.SkuPriceList, product.ProductPrice);
            configuration._selectCountry = template.SelectCountry;
            foreach (NewNationalQuoteConfigurationItem item in configuration.OldNationalQuotes)
            {
                // A country row takes the quote of the first template country row with the same
                // code.
                NewNationalQuoteConfigurationItem source = template.OldNationalQuotes.FirstOrDefault(i => i.CountryCode == item.CountryCode);
                if (source != null)
                    item.QuotePrice = source.QuotePrice;
            }
            foreach (NewNationalQuoteConfigurationItem item in configuration.NewNationalQuotes)
            {
                // A SKU row takes the first template SKU row whose SkuPropertys equals its own;
                // failing that, it takes the template's country row for the same country.
                NewNationalQuoteConfigurationItem source = template.NewNationalQuotes.FirstOrDefault(i => i.SkuPropertys == item.SkuPropertys)
                    ?? template.OldNationalQuotes.FirstOrDefault(i => i.CountryCode == item.CountryCode);
                if (source != null)
                    item.QuotePrice = source.QuotePrice;
            }
            // The product's previous configuration object is replaced, and the quote type is set
            // only when one is given.
            product.NationalQuoteConfiguration = configuration;
            if (type.HasValue)
                product.SelectNationalQuoteType = type.Value;
        }

        /// <summary>
        /// 调价后最低价低于 floorPrice 的国家
        /// </summary>
        public static List<string> CountryNames(NationalQuoteType type, NationalQuoteConfiguration configuration, double minPrice, double floorPrice)
        {
            List<string> countries = new List<string>();
            if (configuration == null)
                return countries;
            // Only one row set is checked: SKU rows for New and country rows otherwise.
            IEnumerable<NewNationalQuoteConfigurationItem> items = type == NationalQuoteType.New ? configuration.NewNationalQuotes : configuration.OldNationalQuotes;
            // Only rows with a quote are checked. A row whose OldPrice is 0 first takes minPrice
            // as its base, which changes the row itself, before SetNewPrice recomputes NewPrice.
            foreach (NewNationalQuoteConfigurationItem item in items.Where(i => !string.IsNullOrWhiteSpace(i.QuotePrice)))
            {
                if (item.OldPrice == 0)
                    item.OldPrice = minPrice;
                item.SetNewPrice();
                // The test is strictly below, so a NewPrice equal to floorPrice passes. For SKU
                // rows, a country is added once for each of its SKUs that falls below.
                if (item.NewPrice < floorPrice)
                    countries.Add(item.CountryCode);
            }
            return countries;
        }
        #endregion

        private static string SkuKey(NewNationalQuoteConfigurationItem item)
        {
            // Each filled slot becomes "AttributeId:AttributeValueId"; the pieces are sorted as
            // strings and joined with ";". For example, (5,100014) and (14,200013) give
            // "14:200013;5:100014" because "1" sorts before "5". A row without attributes yields
            // an empty string.
            return string.Join(";", new[] { item.SkuProperty1, item.SkuProperty2, item.SkuProperty3, item.SkuProperty4, item.SkuProperty5, item.SkuProperty6, item.SkuProperty7 }
                .Where(s => s != null).Select(s => s.AttributeId + ":" + s.AttributeValueId).OrderBy(s => s));
        }

        private static string ToName(NationalQuoteConfigurationType type)
        {
            // Lower-cased enum name, used for configuration_type; for example, Relative gives
            // "relative".
            return type.ToString().ToLower();
        }

        private static string ToValueName(NationalQuoteConfigurationType type)
        {
            // Any value other than Percentage and Relative maps to "absolute".
            return type == NationalQuoteConfigurationType.Percentage ? "percentage" : type == NationalQuoteConfigurationType.Relative ? "relative" : "absolute";
        }

        private static NationalQuoteConfigurationType ToType(string name)
        {
            NationalQuoteConfigurationType type;
            // The match is case-insensitive, and a null or unknown name yields Percentage.
            return Enum.TryParse(name, true, out type) ? type : NationalQuoteConfigurationType.Percentage;
        }
    }
}
