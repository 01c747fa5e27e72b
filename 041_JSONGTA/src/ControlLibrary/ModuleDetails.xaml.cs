/*
 * Purchase window for one module. The constructor loads the module's packages in the background
 * while a progress bar shows. Buy builds a QrPayInfo from the chosen package, quantity item and
 * payment method, and binds the pay panel to it. A QrCode change on that object calls the virtual
 * OnQrCodeCreated hook for subclasses. Paid closes the dialog with true.
 */
using System;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 模块详情与购买：列出模块的套餐，选择套餐、数量和付款方式后生成付款二维码
    /// </summary>
    public partial class ModuleDetails : BaseWindow
    {
        private QrPayInfo _payInfo;

        public ModuleDetails(Guid moduleId, string title)
        {
            InitializeComponent();
            ModuleId = moduleId;
            Title = title;
            methods.ItemsSource = Enum.GetValues(typeof(PaymentMethod));
            // The first payment method is preselected, so Buy always has a method to cast.
            methods.SelectedIndex = 0;
            IsShowProgressBar = true;
            // The packages arrive through LoadPackagesCallback, which hides the progress bar
            // whether the call failed or not.
            ThreadProxy.Execute(() => ApiClient.GetModuleClient().GetPackages(moduleId), LoadPackagesCallback);
        }

        /// <summary>
        /// 模块编号
        /// </summary>
        public Guid ModuleId { get; private set; }

        /// <summary>
        /// 显示模块的购买窗口
        /// </summary>
        public static bool? ShowDialog(Guid moduleId, string title)
        {
            var window = new ModuleDetails(moduleId, title);
            window.Owner = ApplicationExpand.GetActiveWindow(Application.Current);
            return window.ShowDialog();
        }

        private void LoadPackagesCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            packages.ItemsSource = obj.Result as System.Collections.IEnumerable;
            packages.SelectedIndex = 0;
        }

        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            var package = packages.SelectedItem as ModulePackage;
            var item = items.SelectedItem as ModulePackageItem;
            if (package == null || item == null)
            {
                MessageBoxHelper.ShowMessage("请选择套餐和数量");
                return;
            }
            // Each click builds a new pay object, so a changed package, quantity or method takes
            // effect only after another Buy click.
            _payInfo = new QrPayInfo(AppContext.MemberId, package, (PaymentMethod)methods.SelectedItem, item);
            _payInfo.PropertyChanged += PayInfo_PropertyChanged;
            payPanel.DataContext = _payInfo;
        }

        private void PayInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the QrCode change is passed on; other property changes are ignored.
            if (e.PropertyName == "QrCode")
            {
                OnQrCodeCreated();
            }
        }

        /// <summary>
        /// 付款二维码生成后
        /// </summary>
        protected virtual void OnQrCodeCreated()
        {
        }

        private void Paid_Click(object sender, RoutedEventArgs e)
        {
            // Closing with true tells the caller the user reports the payment as done.
            DialogResult = true;
        }
    }
}
