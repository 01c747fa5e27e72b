/*
 * Lets the user pick detail modules of the current shop from the cached module list. Sync reloads
 * the list from the platform in the background, and OK closes only when something is selected.
 */
using System;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using AppContext = JSON.GTA.AppContext;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 插入产品信息模块（关联产品、自定义模块）：列出当前店铺的详情模块，GetSelectionItems 返回选中的模块（按选择顺序）
    /// </summary>
    public partial class InsertWedget : BaseWindow
    {
        private readonly ProductDetailModule _module;

        public InsertWedget()
        {
            InitializeComponent();
            // Module data comes from the shop current when the window is built, not when Sync
            // runs.
            _module = ProductDetailModule.EnsureInstance(AppContext.CurrentShop);
            modules.ItemsSource = _module.ProductDetailModuleInfos;
        }

        public ProductDetailModuleInfo[] GetSelectionItems()
        {
            return modules.SelectedItems.Cast<ProductDetailModuleInfo>().ToArray();
        }

        private void Sync_Click(object sender, RoutedEventArgs e)
        {
            txtWait.Text = "正在同步模块，请稍后...";
            // GetOnlineAllModules runs off the UI thread, and the second delegate runs with its
            // outcome.
            ThreadProxy.Execute(_module.GetOnlineAllModules, obj =>
            {
                txtWait.Text = string.Empty;
                // The list is rebound even on error, so it shows whatever module list the object
                // now holds.
                modules.ItemsSource = _module.ProductDetailModuleInfos;
                if (obj.HasError)
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
            });
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // An empty selection keeps the window open.
            if (modules.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage("请选择要插入的模块");
                return;
            }
            DialogResult = true;
        }
    }
}
