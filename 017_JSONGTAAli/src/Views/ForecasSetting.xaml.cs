/*
 * Edits which logistics companies can take forecasts for each SMT channel and saves those choices
 * as settings. The window reads the saved channel list into the view model, and the list view's
 * filter shows only company configs whose channel is in that list. The channel dialog can change
 * that list and then refresh the view. Batch assigns one company and account to all selected
 * configs, and OK saves the whole ForecastCompanies list as JSON.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Translators;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using ForecastCompanyConfig = JSON.GTA.LogisticsNew.Model.ForecastCompanyConfig;
using ForecastSupportConfig = JSON.GTA.LogisticsNew.Model.ForecastSupportConfig;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ForecasSetting.xaml 的交互逻辑
    /// </summary>
    public partial class ForecasSetting : BaseWindow
    {
        private ForecasSettingViewModel viewModel;
        public ForecasSetting()
        {
            InitializeComponent();
            DataContext = viewModel = new ForecasSettingViewModel();
            // The channel list is stored as a JSON string array; a null or empty setting leaves
            // SmtChannels null, so the filter hides every row.
            string channels = SettingBLL.CreateInstance().GetSetting(SettingKeys.支持环节);
            if (!string.IsNullOrEmpty(channels))
            {
                viewModel.SmtChannels = JsonConvert.DeserializeObject<string[]>(channels);
            }
        }

        void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            bool? IsSelect = (sender as System.Windows.Controls.CheckBox).IsChecked;
            if (IsSelect == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        bool CheckIsSelect()
        {
            if (listView.SelectedItems.Count > 0)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage("请选择");
            return false;
        }

        void Batch_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // The selected rows are copied to a list before the dialog opens.
                var selectCompanys = listView.SelectedItems.Cast<ForecastCompanyConfig>().ToList();
                SelectForecasCompany dialog = new SelectForecasCompany();
                if (dialog.ShowDialog() == true)
                {
                    foreach (var item in selectCompanys)
                    {
                        // Configs with no support entry for the chosen company code are left
                        // unchanged; for the rest, the account is the one with the dialog's SeqId,
                        // or null if that config has none.
                        ForecastSupportConfig company = item.ForecastSupportList.FirstOrDefault(s => s.CompanyCode == dialog.SelectCompany);
                        if (company != null)
                        {
                            item.SelectCompany = company;
                            item.SelectAccount = item.Accounts.FirstOrDefault(s => s.SeqId == dialog.SelectAccountId);
                        }
                    }
                }
            }
        }

        void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Saves the full ForecastCompanies list, including selections set by Batch, under its
            // settings key.
            ThreadProxy.Execute(() => { viewModel.SaveSetting(); });
            this.DialogResult = true;
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void AddChannel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            getSmtChannels();
        }

        void getSmtChannels()
        {
            // The channel dialog gets the view model so it can store a new channel list through
            // SaveSelectItems; Refresh reruns the filter against that list.
            ForecasChannelList channel = new ForecasChannelList(viewModel, this.viewModel.SmtChannels);
            if (channel.ShowDialog() == true)
            {
                listView?.Refresh();
            }
        }

        void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            ForecastCompanyConfig company = (ForecastCompanyConfig)e.Item;
            // A row is shown only when SmtChannels is non-empty and contains its SmtChannelCode;
            // otherwise it is hidden.
            if (viewModel.SmtChannels != null && viewModel.SmtChannels.Any() && viewModel.SmtChannels.Contains(s => s == company.SmtChannelCode))
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }
    }

    /// <summary>
    /// ForecasSettingViewModel
    /// </summary>
    public class ForecasSettingViewModel : INotifyPropertyChanged
    {
        #region 实现INotifyPropertyChanged接口
        /// <summary>
        /// 当属性发生变化时发生
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        /// <summary>
        /// 引发PropertyChanged事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public string[] SmtChannels { get; set; }

        public List<ForecastCompanyConfig> ForecastCompanies
        {
            get
            {
                // Read from a new LogisticsBLL.CreateInstance() call on each access.
                return JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().ForecastCompanies;
            }
        }

        public void SaveSetting()
        {
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.支持其他物流公司预报, JsonConvert.SerializeObject(ForecastCompanies));
        }

        /// <summary>
        /// Replaces SmtChannels and writes it as JSON under the same key the window's constructor
        /// reads, so the list is restored when the window reopens.
        /// </summary>
        public void SaveSelectItems(IEnumerable<string> smtChannels)
        {
            SmtChannels = smtChannels.ToArray();
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.支持环节, JsonConvert.SerializeObject(SmtChannels));
        }
    }
}
