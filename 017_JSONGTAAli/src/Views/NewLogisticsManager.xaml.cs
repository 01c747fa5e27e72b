using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 把订单页准备好的包裹提交给一家第三方物流商（LogisticsNew LogisticsBLL.NewSubmit）：成功的包裹得到
    /// Result（订单页关闭后读取），失败的原因写在提示里；“重新优选”把选中的包裹交回订单页重新优选渠道。
    /// </summary>
    public partial class NewLogisticsManager
    {
        private readonly List<LogisticsOrderInfo> _packages;
        private readonly LogisticsCompanyEnum _company;
        private readonly Action<LogisticsOrderInfo[], bool> _refresh;

        public NewLogisticsManager(List<LogisticsOrderInfo> packages, ShopType shopType, LogisticsCompanyEnum company, Action<LogisticsOrderInfo[], bool> refresh)
        {
            InitializeComponent();
            _packages = packages ?? new List<LogisticsOrderInfo>();
            _company = company;
            _refresh = refresh;
            ShopType = shopType;
            txtCompany.Text = company.GetDescription();
            listView.ItemsSource = _packages;
        }

        public ShopType ShopType { get; private set; }

        private LogisticsOrderInfo[] Selected
        {
            get
            {
                var selected = listView.SelectedItems.Cast<LogisticsOrderInfo>().ToArray();
                return selected.Length == 0 ? _packages.ToArray() : selected;
            }
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            int accountId;
            int.TryParse(txtAccount.Text, out accountId);
            var packages = Selected.Where(p => p.Result == null).ToArray();
            if (packages.Length == 0)
            {
                MessageBoxHelper.ShowMessage("没有待提交的包裹");
                return;
            }
            btnSubmit.IsEnabled = false;
            txtMessage.Text = "正在提交，请稍后...";
            ThreadProxy.Execute(() =>
            {
                int success = 0;
                foreach (var package in packages)
                {
                    var result = LogisticsNew.BLL.LogisticsBLL.CreateInstance().NewSubmit(package, _company, accountId);
                    if (result.IsSuccess)
                    {
                        package.Result = result;
                        package.Hint = null;
                        success++;
                    }
                    else
                    {
                        package.Hint = result.ErrorMessage;
                    }
                }
                return success;
            }, (ThreadProxyCallbackResult result) =>
            {
                btnSubmit.IsEnabled = true;
                listView.Items.Refresh();
                if (result.HasError)
                {
                    txtMessage.Text = string.Empty;
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                txtMessage.Text = string.Format("成功 {0} 个，失败 {1} 个", result.Result, packages.Length - (int)result.Result);
            });
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (_refresh == null)
                return;
            var packages = Selected;
            ThreadProxy.Execute(() => _refresh(packages, true), (ThreadProxyCallbackResult result) =>
            {
                listView.Items.Refresh();
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
            });
        }
    }
}
