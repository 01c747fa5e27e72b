/*
 * Collects the settings for an order chart: an analysis kind, a date range and between one and ten
 * Ali shops marked for display. The shop choice is remembered in a settings file, one ShopId per
 * line. The constructor reads that file, and OK_Click writes it after every check passes. Changing
 * the kind resets the date range to a default that fits that kind's limit. Callers read the
 * Selected properties after a true dialog result.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectOrderChart.xaml 的交互逻辑
    /// </summary>
    public partial class SelectOrderChart : BaseWindow
    {
        readonly OnlineShop[] _shops;
        /// <summary>
        /// Name passed to AppUtility.GetSettingFileName to locate the file that stores the selected
        /// ShopIds.
        /// </summary>
        String Key = "OrderChartSelectShop";
        public SelectOrderChart()
        {
            InitializeComponent();
            kinds.ItemsSource = Enum.GetValues(typeof(SmtOrderAnalyzeKinds));
            kinds.SelectedItem = SmtOrderAnalyzeKinds.ByDay;

            shops.ItemsSource = _shops = AppContext.AssociatedShops.Where(s => s.IsDisplay && s.ShopType == ShopType.Ali).ToArray();
            var arr = Reader();
            if (arr != null && arr.Any())
            {
                foreach (var shopId in arr)
                {
                    // Saved lines are converted back to ShopId numbers; ids no longer among the
                    // displayed Ali shops are skipped.
                    var shop = _shops.FirstOrDefault(i => i.ShopId == shopId.ToInt32());
                    if (shop != null)
                    {
                        shops.SelectedItems.Add(shop);
                    }
                }
            }
            else
            {
                // With no saved file, or an empty one, the first five shops are selected by
                // default.
                foreach (var shop in _shops.Take(5))
                {
                    shops.SelectedItems.Add(shop);
                }
            }

        }

        public void Save()
        {
            File.WriteAllLines(AppUtility.GetSettingFileName(Key), SelectedShops.Select(s => s.ShopId.ToString()).ToArray());
        }

        public String[] Reader()
        {
            try
            {
                // Any read failure, such as a missing file, becomes null, which the constructor
                // treats as no saved choice.
                return File.ReadAllLines(AppUtility.GetSettingFileName(Key));
            }
            catch
            {
                return null;
            }
        }

        public OnlineShop[] SelectedShops
        {
            get;
            private set;
        }

        public SmtOrderAnalyzeKinds SelectedKind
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

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedKind = (SmtOrderAnalyzeKinds)this.kinds.SelectedItem;
            this.SelectedStartDate = this.startDate.SelectedDate.Value;
            this.SelectedEndDate = this.endDate.SelectedDate.Value;
            switch (SelectedKind)
            {
                case SmtOrderAnalyzeKinds.ByDay:
                    // TotalDays measures the span between the two dates, so dates 30 days apart
                    // pass and dates 31 days apart are rejected.
                    if ((SelectedEndDate - SelectedStartDate).TotalDays > 30)
                    {
                        MessageBoxHelper.ShowMessage("按天查询不能超过30天");
                        return;
                    }
                    break;
                case SmtOrderAnalyzeKinds.ByMonth:
                    // A range of exactly twelve months is allowed; the check fails only when the
                    // end lies after the start plus twelve months.
                    if (SelectedStartDate.AddMonths(12) < SelectedEndDate)
                    {
                        MessageBoxHelper.ShowMessage("按月查询不能超过12个月");
                        return;
                    }
                    break;
                case SmtOrderAnalyzeKinds.ByYear:
                    if (SelectedStartDate.AddYears(10) < SelectedEndDate)
                    {
                        MessageBoxHelper.ShowMessage("按年查询不能超过10年");
                        return;
                    }
                    break;
            }
            // Shops are checked after the dates, and Save runs only once both checks pass, so a
            // rejected OK never changes the saved file.
            this.SelectedShops = this.shops.GetSelectedItems<OnlineShop>();
            if (SelectedShops.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请选择查看的网店");
                return;
            }
            if (SelectedShops.Length > 10)
            {
                MessageBoxHelper.ShowMessage("选择查看的网店不允许超过十个");
                return;
            }

            Save();
            this.DialogResult = true;

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void kinds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch ((SmtOrderAnalyzeKinds)this.kinds.SelectedItem)
            {
                case SmtOrderAnalyzeKinds.ByDay:
                    // Each default stays within the OK_Click limits: 14 days for ByDay, 12 months
                    // for ByMonth and 5 years for ByYear, all ending today.
                    this.startDate.SelectedDate = DateTime.Now.AddDays(-14).Date;
                    break;
                case SmtOrderAnalyzeKinds.ByMonth:
                    this.startDate.SelectedDate = DateTime.Now.AddMonths(-12).Date;
                    break;
                case SmtOrderAnalyzeKinds.ByYear:
                    this.startDate.SelectedDate = DateTime.Now.AddYears(-5).Date;
                    break;
            }
            this.endDate.SelectedDate = DateTime.Now.Date;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.shops.SelectAll();
        }

        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            // Items are compared against the same instances held in _shops, so the items missing
            // from the old selection become the new selection.
            var rs = this.shops.GetSelectedItems<OnlineShop>();
            this.shops.UnselectAll();
            foreach (var item in _shops)
            {
                if (!rs.Contains(item))
                {
                    this.shops.SelectedItems.Add(item);
                }
            }
        }
    }
}
