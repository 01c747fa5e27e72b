/*
 * Window for editing platform-attribute-to-category mappings, bound to a CategoryMapFormViewModels
 * created in the constructor. Saving first checks JudgementCondition, then raises the view model's
 * wait flag and message and passes SaveData to ThreadProxy.Execute; the callback clears the wait
 * state and shows either the error's message or a success notice.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 平台属性映射--类目表操作窗口
    /// </summary>
    public partial class CategoryMapForm : BaseWindow
    {
        CategoryMapFormViewModels viewModels = null;
        public CategoryMapForm()
        {
            this.InitializeComponent();
            this.DataContext = viewModels = new CategoryMapFormViewModels();

        }

        #region 事件
        private void cmbShops_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (viewModels.JudgementCondition())
            {
                viewModels.IsWaiting = true;
                viewModels.WaitMessage = "正在保存类目对应数据,请稍等.....";
                ThreadProxy.Execute(() => { viewModels.SaveData(); }, callback, null);
            }
        }

        private void callback(ThreadProxyCallbackResult obj)
        {
            // The wait flag and message are cleared before the error check, so the waiting state
            // ends on failure as well as on success.
            viewModels.IsWaiting = false;
            viewModels.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("保存该类目系统属性对应成功");
        }
        #endregion
    }
}
