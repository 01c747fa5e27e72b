/*
 * Lets the user pick which Ali shops and which of three dispute statuses to download, and
 * remembers those choices in IssueDownloadConfig.txt. The file has two lines: comma-joined shop
 * IDs, then comma-joined status names. ReadConfig restores the selections when the window opens.
 * OK saves the selections first and only then checks them. The dialog closes with true only when
 * at least one shop and one status are selected. The view model passed in becomes the DataContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 选择店铺
    /// </summary>
    public partial class SelectShop : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// Shared by every instance, so all windows of this type read and write the same file.
        /// </summary>
        static string issueSettes = Path.Combine(AppUtility.SettingsPath, "IssueDownloadConfig.txt");
        public SelectShop(IssueManageViewModels viewModels)
        {
            this.InitializeComponent();
            // Only these three dispute statuses can be chosen.
            issueStatus.ItemsSource = new ObservableCollection<AliIssueStatusEnum>() { AliIssueStatusEnum.WAIT_SELLER_CONFIRM_REFUND, AliIssueStatusEnum.SELLER_REFUSE_REFUND, AliIssueStatusEnum.SELLER_RESPONSE_ISSUE_TIMEOUT };
            this.DataContext = viewModels;
            ReadConfig();
        }
        /// <summary>
        /// 选择的店铺.
        /// </summary>
        public JSON.GTA.Entity.OnlineShop[] SetShop
        {
            get { return downloadShop.SelectedItems == null ? null : downloadShop.SelectedItems.Cast<JSON.GTA.Entity.OnlineShop>().ToArray(); }
        }
        public JSON.GTA.Ali.Entity.AliIssueStatusEnum[] IssueStatusArray
        {
            get { return issueStatus.SelectedItems == null ? null : issueStatus.SelectedItems.Cast<JSON.GTA.Ali.Entity.AliIssueStatusEnum>()?.ToArray(); }
        }

        private void BtnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Saving happens before validation, so an incomplete selection is still written out.
            // If SetShop is null, the join throws inside SaveConfig's try and nothing is saved.
            SaveConfig();

            if (SetShop != null && SetShop.Any() && IssueStatusArray != null && IssueStatusArray.Any())
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择一个纠纷状态或店铺！");
            }

        }
        /// <summary>
        /// 保存本地配置.
        /// </summary>
        private void SaveConfig()
        {
            try
            {
                // Line one stores the shop IDs and line two the status names, in the order
                // ReadConfig expects.
                var shop = string.Join(",", this.SetShop.Select(t => t.ShopId));
                var arr = new String[]
                {
                    shop,
                    string.Join(",", IssueStatusArray)
                };
                File.WriteAllLines(issueSettes, arr);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 初始化本地配置.
        /// </summary>
        private void ReadConfig()
        {
            try
            {
                if (System.IO.File.Exists(issueSettes))
                {
                    var arr = System.IO.File.ReadAllLines(issueSettes);
                    if (arr != null && arr.Any())
                    {
                        // Only shops that are Ali type and whose ShopId text appears in the stored
                        // list are selected.
                        if (arr[0] != null && arr[0].Any())
                        {
                            string[] shops = arr[0].Split(new char[] { ',' });
                            if (shops != null && shops.Any())
                            {
                                this.downloadShop.SelectedItems = AppContext.AssociatedShops.WhereForThread(s => s.ShopType == ShopType.Ali && shops.Contains(s.ShopId.ToString()));
                            }
                            // If no stored ID matches a current Ali shop, the current shop is
                            // selected instead.
                            if (downloadShop.SelectedItems.Cast<OnlineShop>().Count() == 0)
                            {
                                this.downloadShop.SelectedItems = new OnlineShop[] { AppContext.CurrentShop };
                            }
                        }
                        // A file with only one line makes this index throw. The catch block then
                        // resets both lists and deletes the file.
                        if (arr[1] != null && arr[1].Any())
                        {
                            var list = new List<AliIssueStatusEnum>();
                            var b = arr[1].Split(new char[] { ',' });
                            if (b != null && b.Any())
                            {
                                foreach (var item in b)
                                    list.Add(item.ToEmun<JSON.GTA.Ali.Entity.AliIssueStatusEnum>(AliIssueStatusEnum.WAIT_SELLER_CONFIRM_REFUND));
                                this.issueStatus.SelectedItems = list.Distinct().ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any error while reading falls back to the current shop and the first status.
                // Deleting the file stops the same error on the next open.
                this.issueStatus.SelectedItem = AliIssueStatusEnum.WAIT_SELLER_CONFIRM_REFUND;
                this.downloadShop.SelectedItem = AppContext.CurrentShop;
                File.Delete(issueSettes);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            downloadShop.SelectAll();
        }

        private void USelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            var selectList = downloadShop.SelectedItems.Cast<OnlineShop>();
            var allList = downloadShop.ItemsSource.Cast<JSON.GTA.Entity.OnlineShop>();
            // Inverts the selection. A shop is selected afterwards only if no shop selected before
            // has the same ShopId. For example, with A, B and C listed and A selected, the result
            // is B and C.
            downloadShop.SelectedItems = allList.Where(i => !selectList.Contains(s => s.ShopId == i.ShopId));
        }
    }
}
