/*
 * Lets the user build the format used to generate merchant SKU codes on a BatchSkuViewModel, which
 * is also the DataContext. Choosing a property name in cmbProperNames inserts a bracketed token at
 * the caret in txtSkuFormat. OK asks for confirmation before closing with true, Generate opens
 * BatchEditSkuByPro on the same view model, and Cancel closes the window.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 管理商家编码：批量编辑SKU界面
    /// </summary>
    public partial class BatchEditSku : BaseWindow
    {
        /// <summary>
        /// The same instance is handed to BatchEditSkuByPro, so both windows work on one view
        /// model.
        /// </summary>
        private BatchSkuViewModel _viewModel;

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public BatchEditSku(BatchSkuViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = this._viewModel = viewModel;
        }
        #endregion

        #region Event Handler

        
        

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation is owned by this window; only a Yes answer sets DialogResult to
            // true.
            if (MessageBoxHelper.ConfirmYesNo("确定按此格式生成商家编码？", this))
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Inserts "[name]" at the caret and replaces any selected text. For example, with text
        /// "AB", caret at 1, no selection and the name "Color", the result is "A[Color]B" and the
        /// caret moves to 1 + 7 = 8, just after the token.
        /// </summary>
        private void cmbProperNames_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.txtSkuFormat.Focus();
            if (this.cmbProperNames.SelectedItem != null)
            {
                string properName = (string)this.cmbProperNames.SelectedItem;
                if (properName == lang.GrowthId)
                {
                    // The GrowthId entry becomes the token "[1,4]" instead of its display name.
                    properName = "1,4";
                }
                string tip = "[" + properName + "]";
                // A token already present in the format is not inserted again, so each token
                // appears at most once.
                if (this.txtSkuFormat.Text.IndexOf(tip) < 0)
                {
                    StringBuilder sb = new StringBuilder();
                    int caretInex = this.txtSkuFormat.SelectionStart;
                    // With the caret at 0 there is no text before the token.
                    if (this.txtSkuFormat.SelectionStart > 0)
                    {
                        sb.Append(this.txtSkuFormat.Text.Substring(0, caretInex));
                    }
                    sb.Append(tip);
                    // Text after the selection is kept only when the selection does not reach the
                    // end of the text.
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

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Generate_Click(object sender, RoutedEventArgs e)
        { 
            // Opens the editing window modally, owned by this window and on the same view model.
            new BatchEditSkuByPro(this._viewModel)
					{
					   Owner = Window.GetWindow(this)
					}.ShowDialog();
        }
        #endregion

    }
}
