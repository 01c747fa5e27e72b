/*
 * Hosts the window where the user edits the 认证 attribute of product categories and writes it back
 * to their products. Loading and saving both live in AuthenticationViewModels, which is also the
 * DataContext. This code-behind forwards select-all, row removal and save clicks to it. Save_Click
 * validates the selected rows and hands them to ThreadProxy.Execute with CallbackMethod, which
 * clears the wait state and reports the outcome.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Authentication.xaml 的交互逻辑
    /// </summary>
    public partial class Authentication : BaseWindow
    {
        AuthenticationViewModels viewModels;

        public Authentication(AliProductItem[] aliProductItems, OnlineShop currentShop)
        {
            InitializeComponent();
            // The view model starts loading as soon as it is built, so the list stays empty until
            // its callback fills Data.
            DataContext = viewModels = new AuthenticationViewModels(aliProductItems, currentShop);
        }

        private void SelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the indeterminate state (null) unselects in the
            // same way as false.
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void Remove_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Hyperlink button = sender as Hyperlink;
            // Each row's hyperlink carries its PlaceProductionEntiy in Tag, and removing that
            // entity from the ObservableCollection drops the row from the bound list.
            viewModels.Data.Remove(button.Tag as PlaceProductionEntiy);
        }

        private void Canle_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;

        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            AliProductAttribute2ForCheckBox AliAttribute2 = listBox.Tag as AliProductAttribute2ForCheckBox;
            if (AliAttribute2 != null)
            {
                // The chosen values are copied into the attribute that the ListBox is tagged with;
                // Cast throws if any selected item is not an AliProductAttributeValue2.
                AliAttribute2.SelectedItems = listBox.SelectedItems.Cast<AliProductAttributeValue2>().ToArray();
            }
        }

        private void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PlaceProductionEntiy[] placeProductionEntiys = listView.SelectedItems.OfType<PlaceProductionEntiy>().ToArray();
            // Rows whose attribute reports an Error block the save and are listed as "category:
            // error". This check runs before the emptiness check, so an empty selection passes it
            // and falls through to the prompt below.
            if (placeProductionEntiys.Where(o => !string.IsNullOrWhiteSpace(o.BasicAttribute.Error)).IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("异常", string.Join("\r\n", placeProductionEntiys.Where(o => !string.IsNullOrWhiteSpace(o.BasicAttribute.Error)).Select(o => string.Format("{0}:错误 {1}", o.CategoryName, o.BasicAttribute.Error))), false);
                return;
            }

            if (placeProductionEntiys.IsEmptyAndGreaterThanZero())
            {
                if (MessageBoxHelper.ConfirmYesNo("提示", "您确定修改所选的类目?"))
                {
                    // The wait flags are set before the call and are cleared in CallbackMethod on
                    // both the success path and the error path.
                    viewModels.IsWaiting = true;
                    viewModels.WaitMessage = "修改数据中....";
                    ThreadProxy.Execute(viewModels.UpdatePlaceProduction, placeProductionEntiys, CallbackMethod);
                }
            }

            else
            {
                MessageBoxHelper.ShowMessage("请选中类目后操作!");
            }


        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModels.WaitMessage = "";
            viewModels.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            MessageBoxHelper.ShowMessage("修改选中项成功");


        }
    }
}
