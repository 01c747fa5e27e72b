/*
 * Shows a dialog that maps spreadsheet columns for an order import. The caller supplies the column
 * dictionary and the allowed scanning types, then calls ShowDialogExcel. That method returns the
 * chosen import column and the optional weight column, and passes the confirmed scanning type back
 * through an out parameter. Ok_Click requires a scanning type and an import column before the
 * dialog can close with true.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 订单导入自定义列对照画面
    /// </summary>
    public partial class SubmitOrdersExcelMap : BaseWindow
    {
        /// <summary>
        /// This keeps the caller's initial type, which ShowDialogExcel hands back unchanged when
        /// the dialog is cancelled.
        /// </summary>
        private Entity.ScanningType _selectScanningType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SubmitOrdersExcelMap()
        {
            InitializeComponent();
        }

        /// SubmitOrdersExcelMap构造函数
        public SubmitOrdersExcelMap(Dictionary<int, string> excelDic, Entity.ScanningType selectScanningType, IEnumerable<Entity.ScanningType> ScanningTypes): this()
        {
            this.cmbScanningType.ItemsSource = ScanningTypes;
            this.cmbScanningType.SelectedItem = selectScanningType;
            this._selectScanningType = selectScanningType;

            this.cmbExcel.ItemsSource = excelDic;
            // Both column pickers share one dictionary. ShowDialogExcel casts their SelectedValue
            // to int.
            this.cmbWeigth.ItemsSource = excelDic;
        }

        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="selectScanningType">选择的导入类型</param>
        /// <returns>选择的列号码，0是导入列，1是重量列（未选为-1）</returns>
        public List<int> ShowDialogExcel(out Entity.ScanningType selectScanningType)
        {
            // The out parameter is assigned first so it has a value on the cancel path too.
            selectScanningType = this._selectScanningType;
            if (this.ShowDialog().Value)
            {
                List<int> backList = new List<int>();
                // The type is re-derived from the selected item's text. If the parse fails,
                // TryParse leaves the type at its default value.
                Enum.TryParse(this.cmbScanningType.SelectedItem.ToString(), out selectScanningType);
                // Ok_Click has already required an import column, so this value is present.
                backList.Add((int)this.cmbExcel.SelectedValue);

                if (this.cmbWeigth.SelectedValue != null)
                {
                    backList.Add((int)this.cmbWeigth.SelectedValue);
                }
                else
                {
                    // The weight column is optional. For example, choosing column 2 with no weight
                    // column returns [2, -1].
                    backList.Add(-1);
                }

                return backList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Ok按钮按下
        /// </summary>
        /// <param name="sender">控件</param>
        /// <param name="e">路由事件</param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.cmbScanningType.SelectedItem?.ToString()))
            {
                MessageBoxHelper.ShowDialogMessage("导入类型不能为空");
                return;
            }

            // Only the import column is checked here, because ShowDialogExcel handles a missing
            // weight column.
            if (string.IsNullOrWhiteSpace(this.cmbExcel.SelectedItem?.ToString()))
            {
                MessageBoxHelper.ShowDialogMessage("导入列不能为空");
                return;
            }
            this.DialogResult = true;
        }
    }
}
