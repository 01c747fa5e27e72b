/*
 * Holds the user's choices for a batch edit of region-based quote prices and keeps them bindable,
 * validatable and storable as JSON. The constructor builds one unchecked entry for each supported
 * country from the quote settings, plus a fixed list of ship-from origins. The view then sets the
 * update target, the quote type, the edit operation and the amount. AlterMasterPlateCountry reads
 * the checked entries from CountryCodes or ShipFroms, depending on SelectUpdateItem, and applies
 * CountryPrice with SelectNumberEdit. Setters raise change notifications only when the value
 * really changes, and the quote type and edit operation also re-notify CountryPrice because its
 * validation rule depends on them.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using  JSON.GTA.Ali.BLL;
using Newtonsoft.Json.Linq;
using NPOI.SS.Formula.Functions;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 按国家或货源地修改区域定价的参数提供类
    /// </summary>
    class AlterMasterPlateArgument : ProcessorConvert, IDataErrorInfo
    {
        /// <summary>
        /// Replace is the starting operation; the other fields start at their enum or null
        /// defaults.
        /// </summary>
        NumberEditType _selectNumberEdit = NumberEditType.Replace;
        SelectUpdateType _selectUpdateItem;
        NationalQuoteConfigurationType _selectNationalQuoteType;
        /// <summary>
        /// Country entries for the NationalQuote update; each is matched by CountryName against a
        /// quote item's CountryCode.
        /// </summary>
        List<CheckCountryCode> _countryCodes;
        /// <summary>
        /// Ship-from entries for the Shipping update; each is matched by AttrValueId against a
        /// value parsed from a quote item's SkuPropertyIds.
        /// </summary>
        List<CheckCountryCode> _shipFroms;

        string _countryCode;
        double _countryPrice;

        public AlterMasterPlateArgument()
        {
            //SupportCountries 支持的国家
            CountryCodes = new List<CheckCountryCode>();
            // SupportCountries may be null; the null-conditional call and the empty-array fallback
            // below then leave CountryCodes empty instead of throwing.
            var counties = NationalQuoteConfigurationSettings.Current.SupportCountries?.ToArray();
            foreach (var t in counties ?? new string[0])
            {
                // Every country starts unchecked, so nothing is edited until the user ticks
                // countries.
                CheckCountryCode check = new CheckCountryCode();
                check.CountryName = t;
                check.CheckedCountry = false;
                CountryCodes.Add(check);
            }

            // GetShipFroms builds a new list on each call, so this argument's checked flags are
            // not shared with other instances.
            ShipFroms = CheckCountryCode.GetShipFroms();
        }

        /// <summary>
        /// The five operations offered for selection; each read returns a new array.
        /// </summary>
        public NumberEditType[] NumberEditTypes
        {
            get { return new NumberEditType[]
            {
                NumberEditType.Replace,
                NumberEditType.Plus,
                NumberEditType.Minus,
                NumberEditType.Multiply,
                NumberEditType.Division
            }; }
        }
        /// <summary>
        /// Quote types offered for selection; AlterMasterPlateCountry only edits products whose
        /// configuration type equals the selected one.
        /// </summary>
        public NationalQuoteConfigurationType[] NationalQuotes
        {
            get
            {
                return new NationalQuoteConfigurationType[]
                {
                    NationalQuoteConfigurationType.Percentage,NationalQuoteConfigurationType.Relative,NationalQuoteConfigurationType.Absolute
                };
            }
        }

        /// <summary>
        /// The two update targets: NationalQuote edits the quotes of checked countries, and
        /// Shipping edits the quotes whose SKU ship-from value matches a checked origin.
        /// </summary>
        public SelectUpdateType[] SelectUpdateTypes
        {
            get
            {
                return new SelectUpdateType[]
                {
                    SelectUpdateType.NationalQuote,SelectUpdateType.Shipping
                };
            }
        }

        /// <summary>
        /// 选择更新类型
        /// </summary>
        public SelectUpdateType SelectUpdateItem
        {
            get
            {
                return _selectUpdateItem;
            }
            set
            {
                if (_selectUpdateItem != value)
                {
                    _selectUpdateItem = value;
                    this.OnPropertyChanged("SelectUpdateItem");
                }
            }
        }
        /// <summary>
        /// 当前分销系统
        /// </summary>
        public NationalQuoteConfigurationType SelectNationalQuoteType
        {
            get { return _selectNationalQuoteType; }
            set
            {
                if (_selectNationalQuoteType != value)
                {
                    _selectNationalQuoteType = value;
                    this.OnPropertyChanged("SelectNationalQuoteType");
                    // CountryPrice is re-notified because its error text depends on this type;
                    // switching to Percentage can make an existing value such as -60 invalid.
                    this.OnPropertyChanged("CountryPrice");
                }
            }
        }

        /// <summary>
        /// 数值编辑类型
        /// </summary>
        public NumberEditType SelectNumberEdit
        {
            get
            {
                return _selectNumberEdit;
            }
            set
            {
                if (_selectNumberEdit != value)
                {
                    _selectNumberEdit = value;
                    this.OnPropertyChanged("SelectNumberEdit");
                    // Same reason as above: the -50 check applies only while the operation is
                    // Replace, so changing the operation must refresh CountryPrice's validation.
                    this.OnPropertyChanged("CountryPrice");
                }
            }
        }

        /// <summary>
        /// 国家
        /// </summary>
        public List<CheckCountryCode> CountryCodes
        {
            get
            {
                return _countryCodes;
            }
            set
            {
                if (_countryCodes != value)
                {
                    _countryCodes = value;
                    this.OnPropertyChanged("CountryCodes");
                }
            }
        }

        /// <summary>
        /// 货源地
        /// </summary>
        public List<CheckCountryCode> ShipFroms
        {
            get
            {
                return _shipFroms;
            }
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
        /// 国家
        /// </summary>
        public string CountryCode
        {
            get { return _countryCode; }
            set
            {
                if (_countryCode != value)
                {
                    _countryCode = value;
                    this.OnPropertyChanged("CountryCode");
                }
            }
        }

        /// <summary>
        /// 调整的价格数值
        /// </summary>
        public double CountryPrice
        {
            // Amount applied by the chosen operation; for Percentage configurations setPrice
            // truncates the result to an integer.
            get { return _countryPrice; }
            set
            {
                if (_countryPrice != value)
                {
                    _countryPrice = value;
                    this.OnPropertyChanged("CountryPrice");
                }
            }
        }
        #region IDataErrorInfo 成员

        public string Error
        {
            get
            {
                var properties = new string[]
                {
                };
                return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Only one rule exists: with a Percentage configuration and Replace, the new
                // percentage may not be below -50. Example: -50 passes and -50.5 returns the
                // message; with Plus, -80 passes because the rule is not checked.
                if (columnName == "CountryPrice" && SelectNationalQuoteType == NationalQuoteConfigurationType.Percentage &&
                    SelectNumberEdit == NumberEditType.Replace)
                {
                    if (CountryPrice < -50)
                    {
                        return "按比例调价不能低于-50%";
                    }
                }

                // Every other column, and every valid value, reports no error.
                return string.Empty;
            }
        }

        #endregion
        public override string SerializeObject()
        {
            // The two lists are serialized to JSON strings and nested as string fields, and
            // DeserializeObject reverses this with a second parse. Each entry's checked flag and
            // AttrValueId travel with it.
            var obj = new
            {
                SelectNumberEdit = SelectNumberEdit,
                CountryCode = CountryCode,
                CountryPrice = CountryPrice,
                CountryCodes = Newtonsoft.Json.JsonConvert.SerializeObject(CountryCodes),
                ShipFroms = Newtonsoft.Json.JsonConvert.SerializeObject(ShipFroms),
                SelectUpdateItem = SelectUpdateItem
            };
            return base.SerializeObject(obj);
        }

        public override void DeserializeObject(string Data)
        {
            JObject obj = JObject.Parse(Data);
            // The enums are read back as integers. Each assignment goes through its setter, so
            // notifications fire only for values that differ.
            SelectNumberEdit = (NumberEditType)obj.Value<int>("SelectNumberEdit");
            SelectUpdateItem = (SelectUpdateType) obj.Value<int>("SelectUpdateItem");
            CountryCode = obj.Value<string>("CountryCode");
            CountryPrice = obj.Value<double>("CountryPrice");
            
            // The lists are rebuilt from their inner JSON strings and replace the
            // constructor-built lists wholesale, including which entries are checked.
            var countryCodes = obj.Value<string>("CountryCodes");
            CountryCodes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CheckCountryCode>>(countryCodes);
            var shipFroms = obj.Value<string>("ShipFroms");
            ShipFroms = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CheckCountryCode>>(shipFroms);
        }
    }

    /// <summary>
    /// A selectable country or origin entry bound to a check box. CountryName and CheckedCountry
    /// notify bindings on change; AttrValueId is a plain property that does not notify.
    /// </summary>
    public class CheckCountryCode : INotifyPropertyChanged
    {
        string _countryName;
        bool _checkedCountry;


        /// <summary>
        /// 国家名称
        /// </summary>
        public string CountryName
        {
            get
            {
                return _countryName;
            }
            set
            {
                if (_countryName != value)
                {
                    _countryName = value;
                    OnPropertyChanged("CountryName");
                }
            }
        }

        /// <summary>
        /// 赋值Id
        /// </summary>
        public long AttrValueId { get; set; }

        /// <summary>
        /// 被选同国家
        /// </summary>
        public bool CheckedCountry
        {
            get
            {
                return _checkedCountry;
            }
            set
            {
                if (_checkedCountry != value)
                {
                    _checkedCountry = value;
                    OnPropertyChanged("CheckedCountry");
                }
            }
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// 返回要更改的货源地信息
        /// </summary>
        /// <returns></returns>
        public static List<CheckCountryCode> GetShipFroms()
        {
            // Returns a fresh list on each call that pairs fixed AttrValueId values with display
            // names, with every entry unchecked. AlterMasterPlateCountry compares AttrValueId, not
            // the name, with the value it pulls from SkuPropertyIds, so these ids must match those
            // values exactly.
            return new List<CheckCountryCode>()
            {
                new CheckCountryCode(){AttrValueId=202724806,CountryName="CL"},
                new CheckCountryCode(){AttrValueId=100015009,CountryName="ZA"},
                new CheckCountryCode(){AttrValueId=100015000,CountryName="SA"},
                new CheckCountryCode(){AttrValueId=203287806,CountryName="CZ"},
                new CheckCountryCode(){AttrValueId=100014969,CountryName="NG"},
                new CheckCountryCode(){AttrValueId=203372089,CountryName="PL"},
                new CheckCountryCode(){AttrValueId=201336100,CountryName="中国"},
                new CheckCountryCode(){AttrValueId=201336106,CountryName="US"},
                new CheckCountryCode(){AttrValueId=201336105,CountryName="UK"},
                new CheckCountryCode(){AttrValueId=201336101,CountryName="DE"},
                new CheckCountryCode(){AttrValueId=201336104,CountryName="SPAIN"},
                new CheckCountryCode(){AttrValueId=201336099,CountryName="AU"},
                new CheckCountryCode(){AttrValueId=201336102,CountryName="ID"},
                new CheckCountryCode(){AttrValueId=201336103,CountryName="RU"},
                new CheckCountryCode(){AttrValueId=201336342,CountryName="France"},
                new CheckCountryCode(){AttrValueId=201336343,CountryName="Italy"},
                new CheckCountryCode(){AttrValueId=203054829,CountryName="BR"},
                new CheckCountryCode(){AttrValueId=203054830,CountryName="CH"},
                new CheckCountryCode(){AttrValueId=203054831,CountryName="TR"},
                new CheckCountryCode(){AttrValueId=203124900,CountryName="VN"},
                new CheckCountryCode(){AttrValueId=203124901,CountryName="UA"},
                new CheckCountryCode(){AttrValueId=203124902,CountryName="AE"},
                new CheckCountryCode(){AttrValueId=203124903,CountryName="IL"},
                new CheckCountryCode(){AttrValueId=203243831,CountryName="HU"},
                new CheckCountryCode(){AttrValueId=5580,CountryName="JP"},
                new CheckCountryCode(){AttrValueId=5581,CountryName="KR"},
                new CheckCountryCode(){AttrValueId=201441035,CountryName="CN"},
                new CheckCountryCode(){AttrValueId=100015076,CountryName="BE"},
                new CheckCountryCode(){AttrValueId=100014963,CountryName="NL"},
                new CheckCountryCode(){AttrValueId=350915,CountryName="墨西哥"}
            };
        }
    }
}
