/*
 * Dialog for creating or editing a basis product template for one shop. The constructor builds a
 * BasisViewModels1 as the data context; when given an existing config, it switches to edit mode
 * and remembers the config's original file name. Save checks the chosen name against the loaded
 * template list, copies the name onto the config and runs SaveInfo off the UI thread. The callback
 * reports the outcome and closes the window only on success.
 */
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// AddProductBasisDataInteractive.xaml 的交互逻辑
    /// </summary>
    public partial class AddProductBasisDataInteractive : BaseWindow
    {
        BasisViewModels1 _viewModels;
        /// <summary>
        /// Stays true unless an existing config is passed in, and Save uses it to decide how the
        /// duplicate-name check applies.
        /// </summary>
        bool IsNew = true;
        /// <summary>
        /// Name the template had when the dialog opened, so an edit that keeps its own name is not
        /// rejected as a duplicate.
        /// </summary>
        string TemplateName;

        public AddProductBasisDataInteractive(OnlineShop shop,BasisProductConfigInfo info=null)
        {
            InitializeComponent();
            DataContext = _viewModels = new BasisViewModels1(shop);
            if(info != null)
            {
                IsNew = false;
                TemplateName = info.FileName;
                _viewModels.FileName = info.FileName;
                _viewModels.BasisInfo = info;
            }
        }

        private void RefreshPromise_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.PromiseBLL.AsyncLoadDatas(true);
        }

        private void RefreshFreight_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.FreightBLL.AsyncLoadDatas(true);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {

            if (!IsNew)
            {
                // Only a renamed template is checked here, because an unchanged name would always
                // match its own entry in BasisItems.
                if (_viewModels.FileName != TemplateName)
                {
                   if( _viewModels.bll.BasisItems.Where(m => m.FileName == _viewModels.FileName).Count()>0)
                    {
                        MessageBoxHelper.ShowMessage("已存在模板名称!");
                        return;
                    }
                }
            }
            else
            {
                if (_viewModels.bll.BasisItems.Where(m => m.FileName == _viewModels.FileName).Count() > 0)
                {
                    MessageBoxHelper.ShowMessage("已存在模板名称!");
                    return;
                }
            }
                _viewModels.BasisInfo.FileName = _viewModels.FileName;
            ThreadProxy.Execute<bool>(_viewModels.SaveInfo,DefaultCallBack);
        }

        /// <summary>
        /// A null result is ignored and the window stays open. An error shows its message and also
        /// keeps the window open so the user can retry.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }

                MessageBoxHelper.ShowMessage("操作成功");
                this.Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
