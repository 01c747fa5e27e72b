/*
 * Dialog for adding or editing a Wish shop. It binds to the shop returned by WishShop.Copy and
 * keeps it in StagingShop. On confirm it validates that shop, stamps it with the current time and
 * an authorization code, hides the window, and runs the caller-supplied texs delegate on it
 * through ThreadProxy. The callback shows the error and reopens the dialog on failure, or closes
 * it on success. Two further buttons open or copy the authorization URL.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// AddWishShop.xaml 的交互逻辑
    /// </summary>
    public partial class AddWishShop : BaseWindow
    {
        /// <summary>
        /// 保存旧的实体
        /// </summary>
        public WishShop _oldShop;
        /// <summary>
        /// 声明一个方法
        /// </summary>
        public Action<WishShop> texs;
        /// <summary>
        /// Chains to the shop constructor with a new WishShop; that constructor already sets
        /// OpenUrl, and this line computes it again.
        /// </summary>
        public AddWishShop()
            : this(new WishShop())
        {
            OpenUrl = Authorization.OpenUrl((int)ShopType.Wish, null);
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="shop"></param>
        public AddWishShop(WishShop shop)
        {
            OpenUrl = Authorization.OpenUrl((int)ShopType.Wish, null);
            // DataContext is set before InitializeComponent so the bindings find StagingShop as
            // they are created.
            this.DataContext = StagingShop = WishShop.Copy(shop);
            InitializeComponent();
        }



        /// <summary>
        /// 实体
        /// </summary>
        public WishShop StagingShop { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(StagingShop.Error))
            {
                // The window is hidden rather than closed so that TexsCallback can show it again
                // with ShowDialog when the work fails.
                this.Hide();
                StagingShop.UpdateTime = DateTime.Now;
                StagingShop.Code = JSON.GTA.Entity.Authorization.GetCode();

                // The caller must assign texs beforehand; its outcome arrives in TexsCallback.
                ThreadProxy.Execute(this.texs, StagingShop, TexsCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(StagingShop.Error);
            }
        }

        private void TexsCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error);
                this.ShowDialog();
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Code跳转URL
        /// </summary>
        public string OpenUrl { get; set; }

        /// <summary>
        /// 打开Code页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenCodePage_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl = Authorization.OpenUrl((int)ShopType.Wish, null);
            WebUtility.OpenUrl(OpenUrl);
        }

        private void CopyCodePage_Click(object sender, RoutedEventArgs e)
        {
            // Copies the URL that was computed last, and reports success only when SetText returns
            // true.
            if (ClipboardUtility.SetText(OpenUrl))
            {
                MessageBoxHelper.ShowMessage("复制成功！");
            }
        }
    }
}
