/*
 * Sends packages to one logistics company from a list window. The selected rows, or every row when
 * none is selected, are submitted one at a time on a background thread, and each package's Result
 * or Hint records how it went. SubmitInBackground, Submit and RefreshInBackground are static and
 * take their controls and delegates as arguments, so other windows can drive them too. The list
 * view shows the same package objects that the submit and refresh code edit, so calling
 * Items.Refresh after each run is what makes the changes visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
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
            // A null list becomes an empty one, so Selected and the list view always have a list
            // to work with.
            _packages = packages ?? new List<LogisticsOrderInfo>();
            _company = company;
            _refresh = refresh;
            ShopType = shopType;
            txtCompany.Text = company.GetDescription();
            // The view binds to the caller's own list object, so the caller sees the Result and
            // Hint written onto those packages.
            listView.ItemsSource = _packages;
        }

        public ShopType ShopType { get; private set; }

        private LogisticsOrderInfo[] Selected
        {
            get
            {
                var selected = listView.SelectedItems.Cast<LogisticsOrderInfo>().ToArray();
                // An empty selection means all packages; with 5 rows and none selected, all 5 are
                // returned.
                return selected.Length == 0 ? _packages.ToArray() : selected;
            }
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            int accountId;
            // An empty or non-numeric account box leaves accountId at 0, and that 0 is still
            // passed on to NewSubmit.
            int.TryParse(txtAccount.Text, out accountId);
            // Packages that already hold a Result are skipped, so pressing Submit again resends
            // only the ones that failed or were never sent.
            var packages = Selected.Where(p => p.Result == null).ToArray();
            if (packages.Length == 0)
            {
                MessageBoxHelper.ShowMessage("没有待提交的包裹");
                return;
            }
            // The button stays disabled until the background callback turns it back on, which
            // stops a second submit from overlapping the first.
            btnSubmit.IsEnabled = false;
            txtMessage.Text = "正在提交，请稍后...";
            // No prepare step is passed here, so each package reaches NewSubmit unchanged.
            SubmitInBackground(() => Submit(packages, _company, accountId, null), packages.Length, btnSubmit, listView, txtMessage);
        }

        /// <summary>
        /// 在后台提交（submit 返回成功个数），完成后刷新列表并显示成功/失败个数或错误
        /// </summary>
        internal static void SubmitInBackground(Func<int> submit, int count, Button btnSubmit, ListView listView, TextBlock txtMessage)
        {
            // The callback updates the passed controls and turns the button back on whether submit
            // returned normally or threw.
            ThreadProxy.Execute(() => submit(), (ThreadProxyCallbackResult result) =>
            {
                btnSubmit.IsEnabled = true;
                listView.Items.Refresh();
                if (result.HasError)
                {
                    txtMessage.Text = string.Empty;
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // The failure count is the total minus the successes; with count 4 and a result of
                // 3, the text reads 成功 3 个，失败 1 个.
                txtMessage.Text = string.Format("成功 {0} 个，失败 {1} 个", result.Result, count - (int)result.Result);
            });
        }

        /// <summary>
        /// 逐个提交包裹（prepare 先处理每个包裹）：成功的得到 Result，失败的原因写在 Hint；返回成功的个数
        /// </summary>
        internal static int Submit(LogisticsOrderInfo[] packages, LogisticsCompanyEnum company, int accountId, Action<LogisticsOrderInfo> prepare)
        {
            int success = 0;
            foreach (var package in packages)
            {
                // prepare runs just before each package is submitted, so a caller can adjust
                // packages one at a time.
                prepare?.Invoke(package);
                // A failed result does not stop the loop, but an exception from NewSubmit ends it
                // and reaches the caller, leaving later packages untouched.
                var result = LogisticsNew.BLL.LogisticsBLL.CreateInstance().NewSubmit(package, company, accountId);
                // On success the package keeps the result and any earlier hint is cleared. On
                // failure only Hint changes and Result stays null, so a later submit tries the
                // package again.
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
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshInBackground(_refresh, Selected, listView);
        }

        /// <summary>
        /// 把包裹交回订单页重新优选（refresh 为 null 时不做），完成后刷新列表
        /// </summary>
        internal static void RefreshInBackground(Action<LogisticsOrderInfo[], bool> refresh, LogisticsOrderInfo[] packages, ListView listView)
        {
            // Without a refresh delegate nothing runs and the list is not refreshed.
            if (refresh == null)
                return;
            // The caller's delegate runs in the background with the true flag. The list is then
            // refreshed to show what the delegate changed, and any exception is shown in a message
            // box.
            ThreadProxy.Execute(() => refresh(packages, true), (ThreadProxyCallbackResult result) =>
            {
                listView.Items.Refresh();
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
            });
        }
    }
}
