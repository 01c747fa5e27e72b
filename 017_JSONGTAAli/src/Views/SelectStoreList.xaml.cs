/*
 * Dialog for choosing which Ali shops' orders to show and for editing two related settings: a
 * warehouse shipping warning with a threshold, and an SMS reminder. The constructor loads the
 * displayed, authorized Ali shops from AppContext, restores the previous selection from a settings
 * file named by Key, loads the warning setting from SettingBLL or derives a default, and fetches
 * the SMS setting on a background thread. OK captures the selected shops and calls Save, which
 * writes all three back. The search box filters the list and reapplies the saved selection.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using qm = JSON.GTA.Ali.API.Qm;
using Newtonsoft.Json.Linq;
using JSON.GTA.BLL;
using Newtonsoft.Json;
using JSON.GTA.Ali.API;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 请选择要显示订单的店铺
    /// </summary>
    public partial class SelectStoreList : BaseWindow
    {
        /// <summary>
        /// Key names the settings file that stores the selected shop ids, one per line.
        /// </summary>
        string Key;
        public SelectStoreList()
        {
            Key = "StoreListSelectShop";
            InitializeComponent();
            // _shops keeps the full filtered list; search and inverse selection both work from it
            // rather than from the list currently shown.
            shops.ItemsSource = _shops = AppContext.AssociatedShops.Where(s => s.IsDisplay && s.Authrized && s.ShopType == JSON.GTA.API.Contract.ShopType.Ali).ToArray();
            selectshops();

            // 设置仓库发货预警
            
            
            string warnSetting = SettingBLL.CreateInstance().GetSetting(SettingKeys.WarnningFate);
            // With no saved setting, warning is turned on and the threshold defaults to the
            // largest WarnningFate among the shops, e.g. shops with 3 and 5 give 5.
            if (string.IsNullOrWhiteSpace(warnSetting))
            {
                int max = _shops.Max(o => (o.Setting as AliShopSetting).WarnningFate);
                _IsWarnning.IsChecked = true;
                _WarnningFate.Text = max.ToString();
            }
            else
            {
                // The saved JSON has the shape written by Save: a bool IsWarnning and a string
                // WarnningFate.
                var jobj = JObject.Parse(warnSetting);
                _IsWarnning.IsChecked = jobj.Value<bool>("IsWarnning");
                _WarnningFate.Text = jobj.Value<string>("WarnningFate");
            }

            // 设置短信提醒

            var backgroundApi = JSON.GTA.Ali.API.Qm.BackgroundApi.EnsureInstance();

            this.IsShowProgressBar = true;
            this.ProgressMessage = "正在获取短信设置....";
            // GetSms runs off the UI thread, and the callback handles the result; the progress bar
            // is cleared whether it succeeded or failed.
            JSON.GTA.Utilities.ThreadProxy.Execute<qm.SmsSetting>(() =>
            {
                return backgroundApi.GetSms();
            },obj =>
            {
                this.IsShowProgressBar = false;
                this.ProgressMessage = "";
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                else
                {
                    var setting = obj.Result as qm.SmsSetting;

                    _sMSReminder.IsChecked = setting.EnableSms;
                    _sMSReminderText.Text = setting.BeforeHour.ToString();
                }

            });
        }

        public void selectshops()
        {
            // With no file saved yet, the first ten shops are preselected.
            if (!File.Exists(AppUtility.GetSettingFileName(Key)))
            {
                foreach (var item in _shops.Take(10))
                {
                    shops.SelectedItems.Add(item);
                }
            }
            else
            {
                string[] data = Reader();
                if (data != null && data.Any())
                {
                    foreach (var item in data)
                    {
                        // Each line is converted to an int and matched to a ShopId; ids of shops
                        // no longer listed are skipped.
                        var itemshop = _shops.FirstOrDefault(i => i.ShopId == item.ToInt32());
                        if (itemshop != null)
                        {
                            shops.SelectedItems.Add(itemshop);
                        }
                    }
                }
            }            
        }

        public void Save()
        {
            var backgroundApi = API.Qm.BackgroundApi.EnsureInstance();
            // Save stores the SMS setting through the background API first, then the warning as
            // JSON under SettingKeys.WarnningFate, and then overwrites the shop file.
            backgroundApi.SetSms(new qm.SmsSetting(_sMSReminder.IsChecked == true, _sMSReminderText.Text.ToInt32(0)));
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.WarnningFate, JsonConvert.SerializeObject(new { IsWarnning = _IsWarnning.IsChecked == true, WarnningFate = _WarnningFate.Text }));

            // SelectedShops must already be set, which OK_Click does just before calling Save.
            System.IO.File.WriteAllLines(AppUtility.GetSettingFileName(Key), SelectedShops.Select(s => s.ShopId.ToString()).ToArray());
        }

        public string[] Reader()
        {
            try
            {
                // Any read failure returns null, which selectshops treats as having no saved
                // selection.
                return System.IO.File.ReadAllLines(AppUtility.GetSettingFileName(Key));
            }
            catch
            {
                return null;
            }
        }

        public JSON.GTA.Entity.OnlineShop[] SelectedShops
        {
            get;
            private set;
        }

        public JSON.GTA.API.Contract.SmtOrderAnalyzeKinds SelectedKind
        {
            get;
            private set;
        }

        public DateTime SelectedStartDate
        {
            get;
            private set;
        }

        public DateTime SelectedEndDate
        {
            get;
            private set;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            shops.SelectAll();
        }

        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            // The current selection is copied before it is cleared, so the loop can select every
            // shop that was not selected before.
            var sels = shops.GetSelectedItems<OnlineShop>();
            shops.UnselectAll();
            foreach (var s in _shops)
            {
                if (!sels.Contains(s))
                {
                    shops.SelectedItems.Add(s);
                }
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input that contains any non-digit is marked handled, which discards it and keeps the
            // box numeric.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedShops = shops.GetSelectedItems<OnlineShop>();
            this.Save();
            this.DialogResult = true;
        }

        OnlineShop[] _shops;
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering is a case-sensitive substring match on Nickname against the trimmed search
            // text, so empty text matches every shop.
            if (_shops.Any())
            {
                List<OnlineShop> list = new List<OnlineShop>();
                foreach (var item in _shops)
                {
                    if (item.Nickname.IndexOf(txtSearch.Text.Trim()) != -1)
                    {
                        list.Add(item);
                    }
                }
                shops.ItemsSource = list;
                // Replacing ItemsSource loses the current selection, so the selection saved in the
                // file is reapplied, not the selection made before the search.
                selectshops();
            }
        }
    }

}
