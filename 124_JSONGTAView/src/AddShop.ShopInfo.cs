/*
 * Part of the add-shop window: the save handler and the platform item that its list binds to.
 * Saving checks the view model, marks it busy, then passes the add or update call to
 * ThreadProxy.Execute. The result goes to UpdateShopCallback when IsUpdateShop is set and to
 * AddShopCallback otherwise.
 */
using System.ComponentModel;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.API.Contract;

namespace JSON.GTA.View
{
    public partial class AddShop
    {
        /// <summary>
        /// "完成授权"：别名无误时停止轮询，在后台保存授权得到的店铺（Wish、托管敦煌用 Add，其余平台用 AddV2）；
        /// 更新授权经 UpdateShopCallback，新增经 AddShopCallback 结束。
        /// </summary>
        private void AddShop_Click(object sender, RoutedEventArgs e)
        {
            // Any validation message stops here, before IsThreading is set or anything is saved.
            var error = _viewModel.Error;
            if (!string.IsNullOrEmpty(error))
            {
                MessageBoxHelper.ShowMessage(error);
                return;
            }
            _viewModel.IsThreading = true;
            // The controller and the platform choice are read now, so the queued call uses the
            // values from the moment of the click.
            var contrller = _viewModel.SelectedShopContrller;
            var single = _viewModel.SelectedShopType == ShopType.Wish || _viewModel.SelectedShopType == ShopType.DgateShop;
            // The cast gives the conditional a delegate type, which two bare method groups lack.
            ThreadProxy.Execute(() => single ? _viewModel.AddShop(contrller) : _viewModel.AddShopV2(contrller),
                _viewModel.IsUpdateShop ? (System.Action<ThreadProxyCallbackResult>)UpdateShopCallback : AddShopCallback);
        }

        /// <summary>
        /// 添加店铺窗口的平台项：平台类型及是否选中（选中项由 SelectedShopType 设置，XAML 的触发器据 IsSelect 高亮）
        /// </summary>
        public class ShopInfo : INotifyPropertyChanged
        {
            private bool _isSelect;

            public ShopType ShopType { get; set; }

            public bool IsSelect
            {
                get { return _isSelect; }
                set
                {
                    if (_isSelect != value)
                    {
                        _isSelect = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelect"));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
