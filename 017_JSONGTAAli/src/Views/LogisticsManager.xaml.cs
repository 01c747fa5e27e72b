/*
 * Window listing the logistics company accounts kept by LogisticsBLL. Reload turns each account
 * into a row named after its forecast company. Delete removes the selected accounts on the server
 * and from that shared list, then reloads.
 */
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.LogisticsNew.Views
{
    /// <summary>
    /// 物流商管理（订单页“物流商管理”）：新一代物流商（LogisticsNew LogisticsBLL.ForecastCompanys）在程序服务器上
    /// 保存的账号，每行一个物流商与账号；选中的账号可以删除。
    /// </summary>
    public partial class LogisticsManager : BaseWindow
    {
        public LogisticsManager()
        {
            InitializeComponent();
            Reload();
        }

        public class Row
        {
            public string Company { get; set; }

            public LogisticsCompanyAccount Account { get; set; }
        }

        private void Reload()
        {
            var bll = BLL.LogisticsBLL.CreateInstance();
            // The account's company id is matched against the ForecastCompanys keys; an id with no
            // match is shown as the number itself.
            listView.ItemsSource = bll.Accounts.Select(a => new Row
            {
                Company = bll.ForecastCompanys.Where(c => (int)c.Key == a.LogisticsCompanyId).Select(c => c.Value).FirstOrDefault() ?? a.LogisticsCompanyId.ToString(),
                Account = a,
            }).ToList();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var rows = listView.SelectedItems.Cast<Row>().ToArray();
            if (rows.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请选择要删除的账号");
                return;
            }
            var accounts = BLL.LogisticsBLL.CreateInstance().Accounts;
            foreach (var row in rows)
            {
                // An account leaves the local list only when the server delete reports success, so
                // accounts that failed stay listed after the reload.
                if (SettingBLL.CreateInstance().DeleteAccountClient(row.Account.SeqId))
                    accounts.Remove(row.Account);
            }
            Reload();
        }
    }
}
