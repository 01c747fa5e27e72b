/*
 * Window for creating or editing a product basis template for one shop, bound to a BasisViewModels
 * instance. Passing an existing info switches it to edit mode. Save checks the name for
 * duplicates, then runs the view model's SaveInfo on a ThreadProxy and reports through
 * DefaultCallBack, which closes the window on success.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// AddProductBasisData.xaml 的交互逻辑
    /// </summary>
    public partial class AddProductBasisData : BaseWindow
    {
        BasisViewModels _viewModels = null;
        public AddProductBasisData(OnlineShop shop, BasisProductConfigInfo info = null)
        {
            InitializeComponent();
            // The view model is also the DataContext, so the XAML bindings and this code-behind
            // share one state.
            this.DataContext = _viewModels = new BasisViewModels(shop);
            // A non-null info means edit mode: it replaces the fresh BasisInfo the view model
            // created, and its old name is kept in TemplateName for the rename check.
            if (info != null)
            {
                this.IsNew = false;
                this.TemplateName = info.FileName;
                _viewModels.FileName = info.FileName;
                _viewModels.BasisInfo = info;
            }
        }
        private bool IsNew = true;
        private string TemplateName;

        private void RefreshPromise_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _viewModels.PromiseBLL.AsyncLoadDatas(true);
        }

        private void RefreshFreight_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _viewModels.FreightBLL.AsyncLoadDatas(true);
        }

        private void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new template must not match any existing FileName. An edit is checked only when
            // renamed, so saving "A" as "A" passes, while renaming it to an existing "B" is
            // rejected.
            if (IsNew)
            {
                if (_viewModels.bll.BasisItems.Where(m => m.FileName == _viewModels.FileName).Count() > 0)
                {
                    MessageBoxHelper.ShowMessage("已存在模板名称!");
                    return;
                }
            }
            else
            {
                if (_viewModels.FileName != TemplateName)
                {
                    if (_viewModels.bll.BasisItems.Where(m => m.FileName == _viewModels.FileName).Count() > 0)
                    {
                        MessageBoxHelper.ShowMessage("已存在模板名称!");
                        return;
                    }
                }
            }
            // The view model keeps the name apart from BasisInfo, so it is copied in right before
            // saving.
            _viewModels.BasisInfo.FileName = _viewModels.FileName;
            ThreadProxy.Execute<bool>(_viewModels.SaveInfo, DefaultCallBack);
        }
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // A null result does nothing and leaves the window open.
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("操作成功");
                    base.Close();
                }
            }
        }
        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.Close();
        }
    }

}
