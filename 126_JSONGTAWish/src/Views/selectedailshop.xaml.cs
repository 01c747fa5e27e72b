/*
 * Links the current online shop to another shop through a ProductBLL instance created for it,
 * which also serves as the DataContext. On load it fetches the shop data through ThreadProxy. Yes
 * validates the chosen shop and group, saves, confirms and closes with true. Closing any other way
 * clears ImgShop and ImgBLL unless proBLL reports the link already exists.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// SelectedAilShop.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedAilShop : BaseWindow
    {
        public OnlineShop[] Shops { get; private set; }
        ProductBLL proBLL;

        public SelectedAilShop(OnlineShop currentShop,OnlineShop[] shops)
        {
            Shops = shops;
            InitializeComponent();

            this.DataContext = proBLL = ProductBLL.CreateInstances(currentShop);
            this.Loaded += SelectedAilShop_Loaded;
        }

        void SelectedAilShop_Loaded(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute(GetImgShop, DefaultCallback);
        }

        private void GetImgShop()
        {
            proBLL.GetImgShop();
        }

        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // DialogResult is null when the window is closed from its title bar, so that path is
            // handled like No here.
            if (DialogResult != true && !proBLL.IsExists())
            {
                proBLL.ImgShop = null;
                proBLL.ImgBLL = null;
            }
            base.OnClosing(e);
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            //判断阿里店铺是否选择了货品中心分组
            if (proBLL.ValidImgShopAndGroup())
            {
                proBLL.SaveImgShop();

                // The message is built from lang.SuccessAssociated with the shop nickname and
                // group name, and is shown modally over this window before it closes.
                MessageBoxHelper.ShowDialogMessage(string.Format(lang.SuccessAssociated, proBLL.ImgShop.Nickname, proBLL.GroupName), Window.GetWindow(this));
                    
                this.DialogResult = true;
            }
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
