/*
 * Defines the per-country pricing entries used for national quotes. NationalQuoteConfigurationItem
 * holds a normalized ship-to country code plus a percentage and a relative amount. It notifies on
 * change and can be cloned, or created in bulk for every country in
 * NationalQuoteConfigurationSettings.Current.SupportCountries. The three internal classes are
 * small carriers that pair a country with one percentage, one relative value, or a map of absolute
 * quotes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class NationalQuoteConfigurationItem : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged 成员
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// The code is fixed at construction, and the private setter makes it read-only to callers,
        /// which is why Clone passes it back through the constructor.
        /// </summary>
        [JsonProperty(PropertyName = "shiptoCountry")]
        public string ShiptoCountry { get; private set; }
        private int _percentage;
        [JsonProperty(PropertyName = "percentage")]
        public int Percentage
        {
            get { return _percentage; }
            set
            {
                if (_percentage != value)
                {
                    _percentage = value;
                    OnPropertyChanged("Percentage");
                }
            }
        }
        private double _relative;
        [JsonProperty(PropertyName = "relative")]
        public double Relative
        {
            get { return _relative; }
            set
            {
                if (_relative != value)
                {
                    _relative = value;
                    OnPropertyChanged("Relative");
                }
            }
        }
        /// <summary>
        /// A null or whitespace code throws ArgumentNullException. Otherwise the code is trimmed
        /// and upper-cased, so " us " becomes "US". Percentage already defaults to 0, so the
        /// assignment below raises no event.
        /// </summary>
        public NationalQuoteConfigurationItem(string shiptoCountry)
        {
            if (string.IsNullOrWhiteSpace(shiptoCountry))
                throw new ArgumentNullException("shiptoCountry");
            ShiptoCountry = shiptoCountry.Trim().ToUpper();
            Percentage = 0;
        }
        public NationalQuoteConfigurationItem Clone()
        {
            // The copy has the same three values but starts with no PropertyChanged subscribers.
            return new NationalQuoteConfigurationItem(ShiptoCountry)
            {
                Percentage = Percentage,
                Relative = Relative
            };
        }
        /// <summary>
        /// 创建默认实例项列表
        /// </summary>
        /// <returns></returns>
        public static NationalQuoteConfigurationItem[] CreateInstances()
        {
            // Builds one item per supported country in list order, each with Percentage and
            // Relative at 0. A blank entry in the list would make the constructor throw.
            var items = new NationalQuoteConfigurationItem[NationalQuoteConfigurationSettings.Current.SupportCountries.Count];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new NationalQuoteConfigurationItem(NationalQuoteConfigurationSettings.Current.SupportCountries[i]);
            }
            return items;
        }
    }
    class NationalQuoteConfigurationPercentageItem
    {
        public NationalQuoteConfigurationPercentageItem(string shiptoCountry, int percentage)
        {
            this.shiptoCountry = shiptoCountry;
            this.percentage = percentage;
        }
        /// <summary>
        /// These members have lower-case names and private setters, so their values are fixed once
        /// the object is constructed.
        /// </summary>
        public string shiptoCountry { get; private set; }
        public int percentage { get; private set; }
    }
    class NationalQuoteConfigurationRelativeItem
    {
        public NationalQuoteConfigurationRelativeItem(string shiptoCountry, double relative)
        {
            this.shiptoCountry = shiptoCountry;
            this.relative = relative;
        }
        public string shiptoCountry { get; private set; }
        public double relative { get; private set; }
    }
    class NationalQuoteConfigurationAbsolute
    {
        public NationalQuoteConfigurationAbsolute(Dictionary<string, double> absoluteQuoteMap, string shiptoCountry)
        {
            this.absoluteQuoteMap = absoluteQuoteMap;
            this.shiptoCountry = shiptoCountry;
        }
        /// <summary>
        /// Unlike the other two carriers, both members here have public setters, so they can change
        /// after construction.
        /// </summary>
        public Dictionary<string, double> absoluteQuoteMap { get; set; }
        public string shiptoCountry { get; set; }
    }
}
