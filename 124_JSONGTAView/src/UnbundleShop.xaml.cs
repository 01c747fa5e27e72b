/*
 * Dialog where the user picks reasons for unbinding a shop and submits them. Selecting list items
 * copies their texts into the view model's Data, and choosing "其他" reveals a free-text box. The
 * submit button checks the selection, runs the view model's Save through ThreadProxy, and closes
 * the dialog with a true result when Save returns true.
 */
namespace JSON.GTA.View
{
    using JSON.GTA.API.Contract.Entity;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// UnbundleShop.xaml 的交互逻辑
    /// </summary>
    public partial class UnbundleShop : BaseWindow
    {
        private UnbundleShopViewModels viewModels;
        public UnbundleShop()
        {
            InitializeComponent();
            this.DataContext = this.viewModels = new UnbundleShopViewModels();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If the selection fails this check, a warning is shown and nothing is saved.
            if (!this.viewModels.Data.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("需选择解绑原因");
                return;
            }
            // Save runs through ThreadProxy; its bool result or error arrives in CallbackMethod.
            ThreadProxy.Execute<bool>(this.viewModels.Save, CallbackMethod);
        }
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            if ((bool)obj.Result)
            {
                // Setting DialogResult closes a window that was opened with ShowDialog and hands
                // true to the caller.
                this.DialogResult = true;
            } else
            {
                MessageBoxHelper.ShowMessage("上传原因失败");
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // Assigns a new list on every change, so the view model's reference check always
            // raises PropertyChanged. OfType drops any item that is not a string.
            this.viewModels.Data = listBox.SelectedItems.OfType<string>().ToList();
            if (this.viewModels.Data.Contains("其他"))
            {
                _textBox.Visibility = Visibility.Visible;
            } else
            {
                _textBox.Visibility = Visibility.Collapsed;
            }
        }
    }
}
