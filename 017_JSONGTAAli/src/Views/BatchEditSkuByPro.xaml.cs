/*
 * Edits and generates SKU codes on the shared BatchSkuViewModel, running each heavy step in the
 * background through ThreadProxy. Construction starts InitEditMainSkuData. Generate sets the wait
 * state and runs GenerateSku, and DefaultCallBack clears that state. Closing the window sets the
 * wait flag and runs ImportMainSku, and ImpotrSkuCallBack sets DialogResult true when no error
 * occurred. The combo box inserts format tokens in the same way as BatchEditSku.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 管理商家编码：批量编辑SKU界面（进行编辑）
    /// </summary>
    public partial class BatchEditSkuByPro : BaseWindow
    {
        private BatchSkuViewModel _viewModel;

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="viewModel"></param>
        public BatchEditSkuByPro(BatchSkuViewModel viewModel)
        {
            InitializeComponent();

            // The view model is the one passed in by BatchEditSku, so data prepared here is held
            // on that shared instance.
            this.DataContext = this._viewModel = viewModel;

            // Starts loading the edit data in the background with no callback passed.
            ThreadProxy.Execute(() => this._viewModel.InitEditMainSkuData());
        }

        #endregion

        #region  Event Handle
        /// <summary>
        /// On closing, IsWaiting is raised and the main SKUs are imported in the background;
        /// ImpotrSkuCallBack receives the outcome.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            _viewModel.IsWaiting = true;
            ThreadProxy.Execute(() => _viewModel.ImportMainSku(), this.ImpotrSkuCallBack);
        }

        /// <summary>
        /// Clears the wait flag first; on error it shows the message and leaves DialogResult unset,
        /// otherwise it sets DialogResult to true.
        /// </summary>
        private void ImpotrSkuCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            if(result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            this.DialogResult = true;
        }

        private void Generate_Click(object sender, RoutedEventArgs e)
        {
            // The wait flag and message are set before the background call starts, and
            // DefaultCallBack clears both when it ends.
            _viewModel.IsWaiting = true;
            this._viewModel.WaitMessage = "请稍后...";
            ThreadProxy.Execute(() => _viewModel.GenerateSku(),this.DefaultCallBack);
        }

        /// <summary>
        /// Resets the wait state after any background call and shows a message only on error;
        /// success is silent.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if(result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// 修改combox把值加入format
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.txtSkuFormat.Focus();
            // Same insertion rule as BatchEditSku: with text "X", caret at 1 and the name "Size",
            // the result is "X[Size]" with the caret at 7.
            if (this.cmbProperNames.SelectedItem != null)
            {
                string properName = (string)this.cmbProperNames.SelectedItem;
                if (properName == lang.GrowthId)
                {
                    properName = "1,4";
                }
                string tip = "[" + properName + "]";
                // A token already in the format is skipped, so it is never duplicated.
                if (this.txtSkuFormat.Text.IndexOf(tip) < 0)
                {
                    StringBuilder sb = new StringBuilder();
                    int caretInex = this.txtSkuFormat.SelectionStart;
                    if (this.txtSkuFormat.SelectionStart > 0)
                    {
                        sb.Append(this.txtSkuFormat.Text.Substring(0, caretInex));
                    }
                    sb.Append(tip);
                    if (caretInex + this.txtSkuFormat.SelectionLength < this.txtSkuFormat.Text.Length)
                    {
                        sb.Append(this.txtSkuFormat.Text.Substring(caretInex + this.txtSkuFormat.SelectionLength));
                    }
                    this.txtSkuFormat.Text = sb.ToString();
                    this.txtSkuFormat.Focus();
                    this.txtSkuFormat.SelectionStart = caretInex + tip.Length;
                }
            }
        }
        #endregion
    }
}
