/*
 * Shows the logistics risk rates of one risk level and lets the user filter them by typing a
 * country name or code. The constructor sets the title from the level and loads the matching rates
 * from QuickTemplateBLL into logisticsRisks, which stays the unfiltered list. Each text change
 * either restores that list or narrows it to countries whose Chinese name, English name or code
 * matches, using CountryCodeBll's country table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Views.Warehouse
{
    /// <summary>
    /// 风险国家设置
    /// </summary>
    public partial class RiskCountrys : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// 服务风险国家集合
        /// </summary>
        private List<LogisticsRiskRate> logisticsRisks;

        public RiskCountrys(RiskType riskType)
        {
            InitializeComponent();

            // Any other level leaves the title as defined in XAML.
            switch (riskType)
            {
                case RiskType.HightRisk:
                    this.Title = "高风险国家";
                    break;
                case RiskType.MidRisk:
                    this.Title = "中风险国家";
                    break;
                case RiskType.LowRisk:
                    this.Title = "低风险国家";
                    break;
                default:
                    break;
            }
            // The filtered rates are materialized once here; every search filters this same list
            // rather than reloading.
            this.itemsControl.ItemsSource = logisticsRisks = QuickTemplateBLL.CreateInstances().RiskRates.Where(s => s.Level == riskType).ToList();
        }
        /// <summary>
        /// 手动关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with a false result.
            this.DialogResult = false;
        }
        /// <summary>
        /// 搜索风险国家
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchStr = txtSearch.Text;
            // Empty or whitespace-only text shows the full list again.
            if (string.IsNullOrWhiteSpace(searchStr))
            {
                this.itemsControl.ItemsSource = logisticsRisks;
                return;
            }
            var allCountriys = JSON.GTA.BLL.CountryCodeBll.EnsureInstance().CountryCodes;
            JSON.GTA.Entity.CountryCode[] companies = new List<JSON.GTA.Entity.CountryCode>(
                from t in allCountriys
                where t.CnName.Contains(searchStr) || t.EnName.ToUpper().Contains(searchStr.ToUpper()) || t.Code.ToUpper().Contains(searchStr.ToUpper())
                select t).ToArray();
            // Keeps only the rates whose CountryCode equals the code of some matching country,
            // preserving their original order.
            this.itemsControl.ItemsSource = logisticsRisks.Where(s => companies.Contains(c => c.Code == s.CountryCode)).ToList();
        }
    }
}
