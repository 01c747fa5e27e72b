/*
 * Edits a list of online logistics entries before they are saved. The view model wraps the shop
 * and the entries and serves as DataContext. Saving passes a snapshot of its entries, plus the
 * orders given to the constructor, to the view model's SaveAll as a background call. The callback
 * then reports an error or sets DialogResult, which closes the window. Closing without a result
 * asks whether to save first.
 */
#region

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

#endregion

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OnlineLogisticsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class OnlineLogisticsInfo
    {
        private readonly OnlineLogisticsInfoViewModel _viewModel;
        private AliOrder[] _aliOrders;
        public OnlineLogisticsInfo(OnlineShop currentShop, IList<OnlineLogisticsInfoViewModel.DataInfo> datas,AliOrder[] aliOrder)
        {
            InitializeComponent();
            // In the designer no view model is created, so _viewModel stays null there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = _viewModel = new OnlineLogisticsInfoViewModel(currentShop, datas);
            }
            _aliOrders = aliOrder;
        }

       
        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SaveDatas))
                SaveAll();
        }

        private void SaveAll()
        {
            // ToArray passes a separate array, so removing rows from the bound list later does not
            // change which entries this save receives.
            ThreadProxy.Execute(_viewModel.SaveAll, _viewModel.Datas.ToArray(), _aliOrders, SaveCallback);
        }

        private void SaveCallback(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The prompt is skipped once a result is set, which includes the successful-save path,
            // and while a save is waiting. Yes starts a save and keeps the window open until its
            // callback closes it. No closes without saving. Cancel returns null and keeps the
            // window open.
            if (this.DialogResult == null && !_viewModel.IsWaiting)
            {
                var result = MessageBoxHelper.ConfirmYesNoCancel(Lang.WhetherToSaveTheDatas);
                if (result != null)
                {
                    if (result.Value)
                    {
                        this.SaveAll();
                        e.Cancel = true;
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void RemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, only a message is shown and no row is removed.
            if (CheckIsSelected())
            foreach (var item in listView.GetSelectedItems<OnlineLogisticsInfoViewModel.DataInfo>())
            {
                _viewModel.Datas.Remove(item);
            }
        }

        private bool CheckIsSelected()
        {
            if (listView.SelectedItems.Count > 0)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            return false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
                listView.SelectAll();
            else
                listView.UnselectAll();
        }
    }
}
