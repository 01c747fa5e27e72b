/*
 * Shows in the grid every ERP blacklist entry whose BuyerLoginId equals the given buyer account.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 一个买家的黑名单记录（TradeDetails 点黑名单数打开）：ERP 黑名单里该买家账号的各条记录
    /// </summary>
    public partial class BlackListDetail
    {
        public BlackListDetail(OnlineShop currentShop, string buyerLoginId)
        {
            InitializeComponent();
            dataGrid.ItemsSource = ErpMethods.CreateInstance().Datas.Where(o => o.BuyerLoginId == buyerLoginId).ToList();
        }
    }
}
