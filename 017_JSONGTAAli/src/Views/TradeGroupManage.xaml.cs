/*
 * Buyer tag window bound directly to the shop's TradeBLL. Tags load in the background on open and
 * again after each successful add, and load errors show in a message box. Delete hands the
 * selected tag to TradeBLL without reloading here.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 买家标签（分组）管理：TradeManage 的“管理标签”打开，标签经该店铺的 TradeBLL 读、加、删
    /// </summary>
    public partial class TradeGroupManage
    {
        readonly TradeBLL _tradeBLL;

        public TradeGroupManage(OnlineShop currentShop)
        {
            InitializeComponent();
            DataContext = _tradeBLL = TradeBLL.EnsureInstance(currentShop);
            ThreadProxy.Execute(_tradeBLL.LoadGroups, LoadGroupsCallBack);
        }

        void LoadGroupsCallBack(ThreadProxyCallbackResult result)
        {
            // A null result is treated as success and shows nothing.
            if (result != null && result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The name is trimmed, and a blank name returns without any message.
            var name = txtGroupName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // AddGroups runs on the UI thread. The text box is cleared and the list reloaded only
            // when it returns true.
            if (_tradeBLL.AddGroups(new SmtBuyerGroup { GroupName = name }))
            {
                txtGroupName.Text = string.Empty;
                ThreadProxy.Execute(_tradeBLL.LoadGroups, LoadGroupsCallBack);
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Entry 0 is TradeBLL's "请选择标签" placeholder, not a group on the server.
            var group = groupList.SelectedItem as SmtBuyerGroup;
            if (group == null || group.GroupId == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return;
            }
            _tradeBLL.DeleteGroup(group);
        }
    }
}
