/*
 * WPF window code-behind for maintaining barcode print templates for one product and producing
 * barcode PDFs. The constructor builds a BarcodePrintingViewModel from the product and makes it
 * the DataContext, so bindings and handlers share one state object. Save, update, delete and print
 * work runs through ThreadProxy. CallbackMethod is the shared completion handler: it clears the
 * wait state, reports the outcome using the Tag passed in, and reloads the template list. The
 * text-change and size-change handlers rebuild the row and column lists and recompute preview
 * sizes through BarcodeHeight, which needs _itemsControl to be laid out first.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// BarcodePrinting.xaml 的交互逻辑
    /// </summary>
    public partial class BarcodePrinting : BaseWindow
    {

        /// <summary>
        /// Assigned once in the constructor; every handler reads and writes the template being
        /// edited through its DisplayData.
        /// </summary>
        BarcodePrintingViewModel ViewModel;

        #region 构造函数
        public BarcodePrinting(Product pro)
        {
            InitializeComponent();
            DataContext = ViewModel = new BarcodePrintingViewModel(pro);
        }
        #endregion

        #region 事件

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty Error on DisplayData blocks saving; the error text is shown instead.
            if (string.IsNullOrWhiteSpace(ViewModel.DisplayData.Error))
            {
                // An Id of 0 or a blank name is treated as an unsaved template, so a name is
                // requested and Add is used. Otherwise the existing template is updated after
                // confirmation.
                if (ViewModel.DisplayData.Id == 0 || string.IsNullOrWhiteSpace(ViewModel.DisplayData.TemplateName))
                {
                    string templateName = string.Empty;
                    // The dialog fills templateName by ref, and saving proceeds only when it
                    // returns true.
                    if (InputDialog.ShowInputDialog("条码模板命名", ref templateName))
                    {
                        ViewModel.IsWaiting = true;
                        ViewModel.WaitMessage = "正在保存....";
                        // The trailing string comes back as obj.Tag, and CallbackMethod builds its
                        // success message from it.
                        ThreadProxy.Execute(ViewModel.Add, templateName.Trim(), CallbackMethod, "保存");
                    }
                }
                else
                {

                    if (MessageBoxHelper.ConfirmYesNo("是否更新 " + ViewModel.DisplayData.TemplateName + " 模版?"))
                    {
                        ViewModel.IsWaiting = true;
                        ViewModel.WaitMessage = "正在更新....";
                        ThreadProxy.Execute(ViewModel.Update, CallbackMethod, "更新");
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(ViewModel.DisplayData.Error);
            }
        }

        /// <summary>
        /// On error, only the text before the first "\r\n" of the exception message is shown. On
        /// success, Load refreshes Datas so the list reflects the change.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            ViewModel.IsWaiting = false;
            ViewModel.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message.SplitExt("\r\n")[0]);
            }
            else
            {
                MessageBoxHelper.ShowMessage(string.Format("{0}成功", obj.Tag.ToString()));
                ViewModel.Load();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Reference_Click(object sender, RoutedEventArgs e)
        {
            // The clicked hyperlink's Tag carries the template of its list row.
            var bcp = (sender as Hyperlink).Tag as BarcodePrintingData;
            if (MessageBoxHelper.ConfirmYesNo("是否引用 " + bcp.TemplateName + " 模版?"))
            {
                // The clone is used instead of the list entry. Resetting Id to 0 and clearing the
                // name makes the next Print_Click take the add path and ask for a new name.
                ViewModel.DisplayData = bcp.Clone();
                ViewModel.DisplayData.Id = 0;
                ViewModel.DisplayData.TemplateName = "";
                MessageBoxHelper.ShowMessage("引用成功");
            }
        }

        private void Editor_Click(object sender, RoutedEventArgs e)
        {
            var bcp = (sender as Hyperlink).Tag as BarcodePrintingData;
            if (MessageBoxHelper.ConfirmYesNo("是否编辑 " + bcp.TemplateName + " 模版?"))
            {
                // Id and name are kept, so the next Print_Click takes the update path for this
                // template.
                ViewModel.DisplayData = bcp.Clone();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var bcp = (sender as Hyperlink).Tag as BarcodePrintingData;
            if (MessageBoxHelper.ConfirmYesNo("是否删除 " + bcp.TemplateName + " 模版?"))
            {
                ViewModel.IsWaiting = true;
                ViewModel.WaitMessage = "正在删除....";
                // Delete sends only this template's Id. CallbackMethod then reloads the list.
                ThreadProxy.Execute(ViewModel.Delete, bcp, CallbackMethod, "删除");
            }
        }

        private void GeneratePDF_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ViewModel.DisplayData.Error))
            {
                // The default file name combines a quoted literal prefix with the current time in
                // yyyyMMdd_HHmmss format.
                var dialog = new Microsoft.Win32.SaveFileDialog() { Filter = "PDF文件|*.pdf", FilterIndex = 0, FileName = DateTime.Now.ToString("'条码文件'yyyyMMdd_HHmmss") };
                if (dialog.ShowDialog() == true)
                {
                    // Print writes the PDF to the chosen path and then asks whether to open it.
                    // Any exception reaches CallbackMethod.
                    ThreadProxy.Execute(ViewModel.Print, dialog.FileName, CallbackMethod, "打印");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(ViewModel.DisplayData.Error);
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Copies the typed text straight into DisplayData.CustomText on every change.
            ViewModel.DisplayData.CustomText = textBox.Text;
        }

        private void ColumnCount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A count of 0 or less leaves the previous list and width unchanged.
            if (ViewModel.DisplayData.ColumnCount > 0)
            {
                // Contains only nulls, so only its length, the column count, carries information.
                List<String> ccs = new List<string>();
                for (int i = 0; i < ViewModel.DisplayData.ColumnCount; i++)
                {
                    ccs.Add(null);
                }
                ViewModel.ColumnCounts = ccs;
                // Example: a width of 620 and 3 columns give 620 / 3 - 10 ≈ 196.67 per cell.
                ViewModel.ActualWidth = _itemsControl.ActualWidth / ViewModel.DisplayData.ColumnCount - 10;
            }
            BarcodeHeight();
        }

        private void RowCount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ViewModel.DisplayData.RowCount > 0)
            {
                List<String> rcs = new List<string>();
                for (int i = 0; i < ViewModel.DisplayData.RowCount; i++)
                {
                    rcs.Add(null);
                }
                ViewModel.RowCounts = rcs;
            }
            BarcodeHeight();
        }

        /// <summary>
        /// Does nothing until the control has a height. For a single cell, the real height is
        /// scaled by barcode/paper height: 400 × (35 / 70) = 200. With more columns, a fixed 600 is
        /// used and divided by the column count: 600 × (35 / 70) / 2 = 150.
        /// </summary>
        public void BarcodeHeight()
        {
            if (_itemsControl.ActualHeight <= 0)
                return;
            if (ViewModel.DisplayData.RowCount == 1 && ViewModel.DisplayData.ColumnCount == 1)
            {
                ViewModel.BarcodeHeight = _itemsControl.ActualHeight * ((double)ViewModel.DisplayData.BarcodeHeight / (double)ViewModel.DisplayData.PaperHeight);
            }
            else if (ViewModel.DisplayData.ColumnCount > 0 && ViewModel.DisplayData.PaperHeight > 0)
            {
                ViewModel.BarcodeHeight = 600 * ((double)ViewModel.DisplayData.BarcodeHeight / (double)ViewModel.DisplayData.PaperHeight) / ViewModel.DisplayData.ColumnCount;
            }
        }

        /// <summary>
        /// Size choices change the barcode-to-paper ratio, so the preview height is recomputed.
        /// </summary>
        private void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            BarcodeHeight();
        }

        /// <summary>
        /// Both formulas depend on the control's size, so layout changes trigger a recompute.
        /// </summary>
        private void _itemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            BarcodeHeight();
        }

        #endregion

    }
}
