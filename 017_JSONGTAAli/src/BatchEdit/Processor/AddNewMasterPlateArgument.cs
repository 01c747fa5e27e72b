/*
 * Holds the settings AddNewMasterPlateCountry reads when it adds country quotes: its quote type,
 * its ticked countries and its price. An edit mode, an update target and a ship-from list sit
 * alongside them. The constructor builds one unchecked CheckCountryCode2 per supported country and
 * takes the ship-from entries from CheckCountryCode2.GetShipFroms. Setters notify only on a real
 * change. CountryPrice is validated through IDataErrorInfo. The serialize and deserialize pair
 * round-trips the same keys, with both lists nested as JSON text.
 */
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AddNewMasterPlateArgument : ProcessorConvert, IDataErrorInfo
    {
        /// <summary>
        /// Replace is the starting mode; the other two selections start at their enum's default
        /// value.
        /// </summary>
        NumberEditType _SelectNumberEdit = NumberEditType.Replace;
        SelectUpdateType _SelectUpdateItem;
        NationalQuoteConfigurationType _SelectNationalQuoteType;


        /// <summary>
        /// Compared by reference in the setters, so ticking an entry changes the item but never
        /// raises a change for the list.
        /// </summary>
        List<CheckCountryCode2> _CountryCodes;
        List<CheckCountryCode2> _ShipFroms;

        string _CountryCode;
        double _CountryPrice;

        /// <summary>
        /// CountryCodes ends with the same count and order as SupportCountries, every entry
        /// unchecked until the user ticks it.
        /// </summary>
        public AddNewMasterPlateArgument()
        {
            CountryCodes = new List<CheckCountryCode2>();
            foreach (var item in NationalQuoteConfigurationSettings.Current.SupportCountries?.ToArray())
            {
                CheckCountryCode2 check = new CheckCountryCode2();
                check.CountryName = item;
                check.CheckedCountry = false;
                CountryCodes.Add(check);
            }


            ShipFroms = CheckCountryCode2.GetShipFroms();
        }

        public NumberEditType[] NumberEditTypes
        {
            get
            {
                return new NumberEditType[]{
                  NumberEditType.Replace,
                  NumberEditType.Plus,
                  NumberEditType.Minus,
                  NumberEditType.Multiply,
                  NumberEditType.Division
                };
            }
        }


        public NationalQuoteConfigurationType[] NationalQuotes => new[] { NationalQuoteConfigurationType.Percentage, NationalQuoteConfigurationType.Relative, NationalQuoteConfigurationType.Absolute };

        /// <summary>
        /// 选择修改对象
        /// </summary>
        public SelectUpdateType[] SelectUpdateTypes => new[] { SelectUpdateType.NationalQuote, SelectUpdateType.Shipping };

        /// <summary>
        /// 选择修改对象
        /// </summary>
        public SelectUpdateType SelectUpdateItem
        {
            get { return this._SelectUpdateItem; }
            set
            {
                if (this._SelectUpdateItem != value)
                {

                    this._SelectUpdateItem = value;
                    this.OnPropertyChanged(nameof(SelectUpdateItem));
                }

            }
        }

        /// <summary>
        /// AddNewMasterPlateCountry compares this value with a product's existing
        /// ConfigurationType, and writes it to the product when its quote list starts empty. It
        /// also re-raises CountryPrice because the price check depends on it.
        /// </summary>
        public NationalQuoteConfigurationType SelectNationalQuoteType
        {
            get { return this._SelectNationalQuoteType; }
            set
            {
                if (value != _SelectNationalQuoteType)
                {
                    this._SelectNationalQuoteType = value;
                    this.OnPropertyChanged(nameof(SelectNationalQuoteType));
                    this.OnPropertyChanged(nameof(CountryPrice));
                }
            }
        }

        /// <summary>
        /// Re-raises CountryPrice so its validation is read again under the new mode.
        /// </summary>
        public NumberEditType SelectNumberEdit
        {
            get { return this._SelectNumberEdit; }
            set
            {
                if (value != _SelectNumberEdit)
                {
                    this._SelectNumberEdit = value;
                    this.OnPropertyChanged(nameof(SelectNumberEdit));
                    this.OnPropertyChanged(nameof(CountryPrice));
                }
            }
        }

        public List<CheckCountryCode2> CountryCodes
        {
            get { return this._CountryCodes; }
            set
            {
                if (value != _CountryCodes)
                {
                    this._CountryCodes = value;
                    this.OnPropertyChanged(nameof(CountryCodes));
                }
            }
        }

        public List<CheckCountryCode2> ShipFroms
        {
            get { return this._ShipFroms; }
            set
            {
                if (value != _ShipFroms)
                {
                    this._ShipFroms = value;
                    this.OnPropertyChanged(nameof(ShipFroms));
                }
            }
        }


        public string CountryCode
        {
            get { return this._CountryCode; }
            set
            {
                if (value != _CountryCode)
                {
                    this._CountryCode = value;
                    this.OnPropertyChanged(nameof(CountryCode));
                }
            }
        }

        /// <summary>
        /// AddNewMasterPlateCountry writes this value as each new quote's price, with at most two
        /// decimals. Assigning the current value raises nothing.
        /// </summary>
        public double CountryPrice
        {
            get { return this._CountryPrice; }
            set
            {
                if (value != _CountryPrice)
                {
                    this._CountryPrice = value;
                    this.OnPropertyChanged(nameof(CountryPrice));
                }
            }
        }



        public string Error
        {
            get
            {
                var messages = new string[] { };

                return string.Join(Environment.NewLine, messages.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// With Percentage and Replace, a price of -51 returns the message and -50 returns empty.
        /// With Plus, or with Absolute, even -80 gets an empty string here.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(CountryPrice))
                {
                    if (SelectNationalQuoteType == NationalQuoteConfigurationType.Percentage)
                    {
                        if (SelectNumberEdit == NumberEditType.Replace)
                        {
                            if (CountryPrice < -50)
                            {
                                return "按比例调价不能低于-50%";
                            }
                        }

                    }

                }

                return string.Empty;
            }
        }

        /// <summary>
        /// CountryCodes and ShipFroms are nested as JSON strings, so the ticked flag of each entry
        /// is stored along with its name.
        /// </summary>
        public override string SerializeObject()
        {
            return base.SerializeObject(new
            {
                SelectNumberEdit,
                CountryCode,
                CountryPrice,
                CountryCodes = JsonConvert.SerializeObject(CountryCodes),
                ShipFroms = JsonConvert.SerializeObject(ShipFroms),
                SelectUpdateItem,
            });
        }

        /// <summary>
        /// Keys match those SerializeObject writes, and the enum fields are expected as integers.
        /// </summary>
        public override void DeserializeObject(string Data)
        {
            JObject json_data = JObject.Parse(Data);
            SelectNumberEdit = (NumberEditType)json_data.Value<int>(nameof(SelectNumberEdit));
            SelectUpdateItem = (SelectUpdateType)json_data.Value<int>(nameof(SelectUpdateItem));
            CountryCode = json_data.Value<string>(nameof(CountryCode));
            CountryPrice = json_data.Value<double>(nameof(CountryPrice));
            string countries = json_data.Value<string>(nameof(CountryCodes));
            // The parsed list replaces the constructor-built one outright. Saved ticks come back
            // as they were, even if SupportCountries has changed since.
            CountryCodes = JsonConvert.DeserializeObject<List<CheckCountryCode2>>(countries);
            string ships = json_data.Value<string>(nameof(ShipFroms));
            ShipFroms = JsonConvert.DeserializeObject<List<CheckCountryCode2>>(ships);
        }
    }
}
