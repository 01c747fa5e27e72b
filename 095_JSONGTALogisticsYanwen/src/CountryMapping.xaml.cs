/*
 * Dialog that lets the user map each source country in the caller's list to a target value, and
 * keeps that mapping as a JSON dictionary in CountryMapping.json under Helper.ConfigPath. The
 * constructor loads the saved dictionary, binds the list to itemControls and pre-fills each item's
 * Target from the entry keyed by its Source. OK_Click copies Source→Target back into the same
 * dictionary and saves it, so saved entries for sources missing from the current list are kept.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Yanwen
{
    public partial class CountryMapping : BaseWindow
    {
        public CountryMapping(ref List<YwCountryMapping> list)
        {
            this._configFile = Path.Combine(Helper.ConfigPath, "CountryMapping.json");
            // A missing or unreadable file is ignored and leaves _countryMapping null; the else
            // branch below then gives an empty dictionary.
            try
            {
                this._countryMapping = SerializeHelper.Deserialize<Dictionary<string, string>>(this._configFile, SerializeType.Json);
            }
            catch
            {
            }

            this.InitializeComponent();

            // 绑定数据到界面
            this.itemControls.ItemsSource = this._list = list;

            if (this._countryMapping != null && this._countryMapping.Count > 0)
            {
                // 读取配置的记录
                foreach (YwCountryMapping item in this._list)
                {
                    // Sources with no saved entry keep whatever Target the caller supplied.
                    if (this._countryMapping.TryGetValue(item.Source, out string target))
                    {
                        item.Target = target;
                    }
                }
            }
            else
            {
                this._countryMapping = new Dictionary<string, string>();
            }
        }

        private void Cancel_Click(Object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OK_Click(Object sender, RoutedEventArgs e)
        {
            foreach (YwCountryMapping item in this._list)
            {
                // The first item with a non-blank Error stops the save and keeps the dialog open;
                // earlier items may already be in the dictionary, but nothing is written to disk.
                String error = item.Error;
                if (!String.IsNullOrWhiteSpace(error))
                {
                    MessageBoxHelper.ShowMessage(error);
                    return;
                }

                // Duplicate Source values leave the last item's Target.
                this._countryMapping[item.Source] = item.Target;
            }

            // 序列化写入本地
            try
            {
                // A write failure is ignored and the dialog still closes with DialogResult true.
                SerializeHelper.Serialize<Dictionary<string, string>>(this._countryMapping, this._configFile, SerializeType.Json);
            }
            catch
            {
            }

            this.DialogResult = true;
        }

        private readonly String _configFile;
        private readonly Dictionary<String, String> _countryMapping;
        private readonly List<YwCountryMapping> _list;
    }
}
