using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Backs the six column combo boxes of the Excel tracking-number import windows (eBay, Wish, Ali)
    /// and validates the two required ones through IDataErrorInfo, with the caller's messages.
    /// </summary>
    public class ImportPackageColumnsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized()]
        PropertyChangedEventHandler _propertyChanged;
        ColumnInfo _packageCodeColumn;
        ColumnInfo _trackingNumber;
        ColumnInfo _shippingWayColumn;
        ColumnInfo _weightColumn;
        ColumnInfo _freightColumn;
        ColumnInfo _logisticsRemarkColumn;
        readonly string _packageCodeColumnNotNull;
        readonly string _trackingNumberColumnNotNull;
        /// <param name="columnList">The choices: the "请选择" placeholder, then the sheet's columns.</param>
        /// <param name="packageCodeColumnNotNull">The message while no package code column is chosen.</param>
        /// <param name="trackingNumberColumnNotNull">The message while no tracking number column is chosen.</param>
        public ImportPackageColumnsViewModel(List<ColumnInfo> columnList, string packageCodeColumnNotNull, string trackingNumberColumnNotNull)
        {
            _packageCodeColumnNotNull = packageCodeColumnNotNull;
            _trackingNumberColumnNotNull = trackingNumberColumnNotNull;
            ColumnList = columnList;
            // ReadConfig returns an empty dictionary when the file is missing or unreadable,
            // so a first run starts with nothing selected.
            var config = ReadConfig();

            string columnName;
            if (config.TryGetValue("PackageCode", out columnName))
            {
                // Saved names are matched case-insensitively; a name no longer in the sheet
                // gives null, which the required-column check rejects.
                PackageCodeColumn = ColumnList
                    .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
            }
            if (config.TryGetValue("TrackingNumber", out columnName))
            {
                TrackingNumberColumn = ColumnList
                    .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
            }
            if (config.TryGetValue("ShippingWay", out columnName))
            {
                ShippingWayColumn = ColumnList
                    .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
            }
            if (config.TryGetValue("Weight", out columnName))
            {
                WeightColumn = ColumnList
                    .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
            }
            if (config.TryGetValue("Freight", out columnName))
            {
                FreightColumn = ColumnList
                    .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
            }
            if (config.TryGetValue("LogisticsRemark", out columnName))
            {
                LogisticsRemarkColumn = ColumnList
                    .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }




        public List<ColumnInfo> ColumnList { get; private set; }

        public ColumnInfo PackageCodeColumn
        {
            get { return _packageCodeColumn; }
            set
            {
                // Reference comparison: ColumnInfo does not override equality, so only the
                // same list entry counts as unchanged.
                if (!(_packageCodeColumn == value))
                {
                    _packageCodeColumn = value;
                    OnPropertyChanged("PackageCodeColumn");
                }
            }
        }

        public ColumnInfo TrackingNumberColumn
        {
            get { return _trackingNumber; }
            set
            {
                if (!(_trackingNumber == value))
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumberColumn");
                }
            }
        }

        public ColumnInfo ShippingWayColumn
        {
            get { return _shippingWayColumn; }
            set
            {
                if (!(_shippingWayColumn == value))
                {
                    _shippingWayColumn = value;
                    OnPropertyChanged("ShippingWayColumn");
                }
            }
        }

        public ColumnInfo WeightColumn
        {
            get { return _weightColumn; }
            set
            {
                if (!(_weightColumn == value))
                {
                    _weightColumn = value;
                    OnPropertyChanged("WeightColumn");
                }
            }
        }

        public ColumnInfo FreightColumn
        {
            get { return _freightColumn; }
            set
            {
                if (!(_freightColumn == value))
                {
                    _freightColumn = value;
                    OnPropertyChanged("FreightColumn");
                }
            }
        }

        public ColumnInfo LogisticsRemarkColumn
        {
            get { return _logisticsRemarkColumn; }
            set
            {
                if (!(_logisticsRemarkColumn == value))
                {
                    _logisticsRemarkColumn = value;
                    OnPropertyChanged("LogisticsRemarkColumn");
                }
            }
        }

        /// <summary>
        /// Joins the messages for the two required columns, one per line; empty means the
        /// import may proceed.
        /// </summary>
        public string Error
        {
            get
            {
                var properties = new string[] { this["PackageCodeColumn"], this["TrackingNumberColumn"] };
                return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "PackageCodeColumn":
                        // Null covers a saved name that matched nothing; a negative index
                        // covers the "请选择" entry.
                        if (PackageCodeColumn == null || PackageCodeColumn.Index < 0)
                        {
                            return _packageCodeColumnNotNull;
                        }
                        break;
                    case "TrackingNumberColumn":
                        if (TrackingNumberColumn == null || TrackingNumberColumn.Index < 0)
                        {
                            return _trackingNumberColumnNotNull;
                        }
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The settings file lives in a "Setting" folder beside the assembly, created on
        /// demand, so saving needs write access there.
        /// </summary>
        string GetConfigFile()
        {
            var exePath = Assembly.GetExecutingAssembly().Location;
            var exeDir = Path.GetDirectoryName(exePath);
            var configDir = Path.Combine(exeDir, "Setting");
            if (!Directory.Exists(configDir))
            {
                Directory.CreateDirectory(configDir);
            }
            return Path.Combine(configDir, "ImportPackageInfoForExcel.json");
        }
        public void SaveConfig()
        {
            var config = new Dictionary<string, string>();
            // The placeholder is not null, so choosing "请选择" saves its name; on reload it
            // matches the placeholder again and the field stays unset.
            if (PackageCodeColumn != null)
            {
                config["PackageCode"] = PackageCodeColumn.ColumnName;
            }

            if (TrackingNumberColumn != null)
            {
                config["TrackingNumber"] = TrackingNumberColumn.ColumnName;
            }

            if (ShippingWayColumn != null)
            {
                config["ShippingWay"] = ShippingWayColumn.ColumnName;
            }

            if (WeightColumn != null)
            {
                config["Weight"] = WeightColumn.ColumnName;
            }

            if (FreightColumn != null)
            {
                config["Freight"] = FreightColumn.ColumnName;
            }

            if (LogisticsRemarkColumn != null)
            {
                config["LogisticsRemark"] = LogisticsRemarkColumn.ColumnName;
            }
            // The whole file is rewritten each time; columns left null are dropped from it.
            SerializeHelper.Serialize(config, GetConfigFile(), SerializeType.Json);
        }
        Dictionary<string, string> ReadConfig()
        {
            try
            {
                return SerializeHelper.Deserialize<Dictionary<string, string>>(GetConfigFile(), SerializeType.Json);
            }
            catch
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// One combo box entry: a table column index, or -1 for the placeholder, with its trimmed
        /// name.
        /// </summary>
        public class ColumnInfo
        {
            public ColumnInfo(string columnName, int index)
            {
                Index = index;
                if (string.IsNullOrWhiteSpace(columnName))
                {
                    ColumnName = string.Empty;
                }
                else
                {
                    ColumnName = columnName.Trim();
                }
            }
            public int Index { get; private set; }
            public string ColumnName { get; private set; }

            public override string ToString()
            {
                if (Index >= 0)
                {
                    // Shown one-based, e.g. index 2 named "Weight" displays as "3.Weight".
                    return string.Format("{0}.{1}", Index + 1, ColumnName);
                }
                return "请选择";
            }
        }
}
}
