/*
 * Holds the settings for a batch price edit as a bindable, self-validating argument: which object
 * to update, how the number is applied, which quote type, a price, and two checkable country
 * lists. The constructor fills the country list from NationalQuoteConfigurationSettings and the
 * ship-from list from CheckCountryCode1's fixed table. Each setter raises a change only when the
 * value really differs. The validation indexer reads the quote type, edit mode and price together.
 * SerializeObject and DeserializeObject use the same key names, and both lists are nested inside
 * the payload as JSON strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Data;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AddMasterPlateArgument : ProcessorConvert, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Defaults to Replace; the update target and quote type start at their enums' default
        /// values.
        /// </summary>
        NumberEditType _SelectNumberEdit = NumberEditType.Replace;
        SelectUpdateType _SelectUpdateItem;
        NationalQuoteConfigurationType _SelectNationalQuoteType;


        /// <summary>
        /// The setters below compare these lists by reference. Adding, removing or ticking items in
        /// place raises no change for the list itself; only assigning a different list instance
        /// does.
        /// </summary>
        List<CheckCountryCode1> _CountryCodes;
        List<CheckCountryCode1> _ShipFroms;

        string _CountryCode;
        double _CountryPrice;

        /// <summary>
        /// CountryCodes is assigned before the loop, so its change is raised while the list is
        /// still empty. The Adds that follow notify nothing. Every supported country becomes one
        /// unchecked entry, in the order SupportCountries yields them.
        /// </summary>
        public AddMasterPlateArgument()
        {
            CountryCodes = new List<CheckCountryCode1>();
            foreach (var item in NationalQuoteConfigurationSettings.Current.SupportCountries?.ToArray())
            {
                CheckCountryCode1 check = new CheckCountryCode1();
                check.CountryName = item;
                check.CheckedCountry = false;
                CountryCodes.Add(check);
            }


            // GetShipFroms builds a new list on each call, so every argument owns its own
            // ship-from entries and their ticked state.
            ShipFroms = CheckCountryCode1.GetShipFroms();
        }

        /// <summary>
        /// Builds a new array on each read, holding these five edit modes in this order.
        /// </summary>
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
        /// Also raises CountryPrice, because the indexer's result for CountryPrice depends on this
        /// value. Without it, a listener would keep the validation result computed under the old
        /// type.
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
        /// Re-raises CountryPrice for the same reason: the price check only applies under Replace.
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

        public List<CheckCountryCode1> CountryCodes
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

        public List<CheckCountryCode1> ShipFroms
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
        /// The exact inequality test means setting the current value again raises nothing. The
        /// lower bound is enforced only by the indexer below, never here.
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
        /// Returns a message only for CountryPrice, and only when the quote type is Percentage and
        /// the mode is Replace. In that case -50 passes and -50.5 fails. Every other property, and
        /// every other type and mode pair, gets an empty string, which means no error.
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
        /// The two lists are turned into JSON text first and stored as string fields, so
        /// DeserializeObject has to parse them a second time.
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

        public override void DeserializeObject(string Data)
        {
            JObject json_data = JObject.Parse(Data);
            // The enums are read as integers and cast, so the stored payload must carry them as
            // numbers. A cast does not check that the number is a defined member.
            SelectNumberEdit = (NumberEditType)json_data.Value<int>(nameof(SelectNumberEdit));
            SelectUpdateItem = (SelectUpdateType)json_data.Value<int>(nameof(SelectUpdateItem));
            CountryCode = json_data.Value<string>(nameof(CountryCode));
            CountryPrice = json_data.Value<double>(nameof(CountryPrice));
            // Each list comes back as a string and is parsed into a new List. That replaces the
            // one the constructor built and raises its change notification through the setter.
            string countries = json_data.Value<string>(nameof(CountryCodes));
            CountryCodes = JsonConvert.DeserializeObject<List<CheckCountryCode1>>(countries);
            string ships = json_data.Value<string>(nameof(ShipFroms));
            ShipFroms = JsonConvert.DeserializeObject<List<CheckCountryCode1>>(ships);
        }
    }
}
