using System;
using System.Linq;
using System.Windows;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 查看一条请求付款（终端请求）：留言、间隔与发送的店铺，由编号从服务端读出
    /// </summary>
    public partial class RequestPavmentRecords : BaseWindow
    {
        public RequestPavmentRecords(int seqId)
        {
            InitializeComponent();
            this.IsShowProgressBar = true;
            ThreadProxy.Execute(() => ApiClient.GetShopClient().QueryRequestPaymentBySeqId(seqId).ToRequestPavment(1), result =>
            {
                this.IsShowProgressBar = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(result.Error.Message);
                    return;
                }
                this.DataContext = result.Result;
                this.shops.ItemsSource = result.Result.ShopItems.Where(s => s.IsSelected).ToList();
            }, null);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
