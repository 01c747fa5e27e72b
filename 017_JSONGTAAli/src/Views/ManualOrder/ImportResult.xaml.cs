/*
 * Shows the ImportOrderResult list from an order import and lets the user either accept it or save
 * the failed orders to an .xls file. Whether only failed rows are listed comes from the
 * ImportManualOrderErrorDisplay setting, which the checkbox both applies and saves for next time.
 * The export starts from the bundled order template, clears its body rows and writes one row per
 * product line from the raw spreadsheet values. Confirm_Click closes the window with DialogResult
 * true, which the importing window needs before it takes any orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using Microsoft.Win32;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using System.IO;
namespace JSON.GTA.Ali.Views.ManualOrder
{
    public partial class ImportResult : BaseWindow
    {
        /// <summary>
        /// The full list; the filters below build views over it and never change it.
        /// </summary>
        private List<ImportOrderResult> OrderResults;
        private SettingBLL setting;
        public ImportResult(List<ImportOrderResult> orderResults)
        {
            this.OrderResults = orderResults;
            this.InitializeComponent();
            setting = SettingBLL.CreateInstance();
            // The setting is stored as text; a blank value, as before the checkbox has ever been
            // used, shows every result.
            var ErrorDisplay = setting.GetSetting(SettingKeys.ImportManualOrderErrorDisplay);
            if (!string.IsNullOrWhiteSpace(ErrorDisplay))
            {
                if (ConvertExt.ToBoolean(ErrorDisplay) == true)
                {
                    // Only results with a non-blank Message, the failed orders, are listed.
                    listView.ItemsSource = orderResults.Where(o => !string.IsNullOrWhiteSpace(o.Message));
                }
                else
                {
                    listView.ItemsSource = orderResults;
                }
                return;
            }
            listView.ItemsSource = orderResults;

        }

       
        /// <summary>
        /// 导出错误订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportFailing_Click(object sender, RoutedEventArgs e)
        {
            // Failed orders are those with a non-blank Message.
            var Error = OrderResults.Where(o => !string.IsNullOrWhiteSpace(o.Message));
            if (!Error.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("无失败的订单可以导出");
                return;
            }
            string fileName = string.Empty;
            string callName = "失败订单";
            if (MessageBoxHelper.ShowSaveFileDialog("导出失败订单", "Excel 2003 文件(*.xls)|*.xls", out  fileName, callName))
            {
                // The bundled template supplies the header row and layout of the exported file.
                string Path = System.IO.Path.Combine(AppUtility.ExecPath, "ManualOrder", "订单导入模板.xls");
                // If the destination cannot be deleted, for example because it is open elsewhere,
                // the error is shown and the export stops.
                if (File.Exists(fileName))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                        return;
                    }
                }
                // FileMode.Create creates the file or truncates an existing one.
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    IWorkbook workbook = null;
                    // Path ends in ".xls", for which IndexOf(".xlsx") returns -1, so
                    // ReadTemplateWorkbook is the branch taken.
                    if (System.IO.Path.GetExtension(Path).IndexOf(".xlsx") < 0)
                    {
                        workbook = ExcelHelper.ReadTemplateWorkbook(Path);
                    }
                    else if (System.IO.Path.GetExtension(Path).IndexOf(".xlsx") > 0)
                    {
                        workbook = ExcelHelper.ReadTemplateWorkbookTall(Path);
                    }
                    // The sheet is cast to HSSFSheet, the NPOI type for the .xls format of the
                    // template.
                    HSSFSheet sheet1 = workbook.GetSheetAt(0) as HSSFSheet;
                    // Row 0, the header, is kept; from row 1 on, each row is recreated and removed
                    // so that whatever the template holds below the header is not exported.
                    for (int k = 1; k < sheet1.LastRowNum; k++)//把模版下面的内容清空
                    {
                        sheet1.RemoveRow(sheet1.CreateRow(k));
                    }
                    // Each ManualProduct becomes its own row, so an order merged from three sheet
                    // rows is written as three rows that repeat the order columns.
                    int rowIndex = 1;
                    foreach (var o in Error)
                    {
                        foreach (var da in o.ManualProduct)
                        {
                            var newRow = sheet1.CreateRow(rowIndex);
                            // The cells get the raw strings read from the sheet, not the parsed
                            // values, so rejected input appears unchanged for the user to correct;
                            // the column positions are fixed here and need to match the template's
                            // header row.
                            newRow.CreateCell(0).SetCellValue(o.OrderExcel.OrderID);
                            newRow.CreateCell(1).SetCellValue(o.OrderExcel.ContactName);
                            newRow.CreateCell(2).SetCellValue(o.OrderExcel.Mobile);
                            newRow.CreateCell(3).SetCellValue(o.OrderExcel.PhoneNumber);
                            newRow.CreateCell(4).SetCellValue(o.OrderExcel.ZIP);
                            newRow.CreateCell(5).SetCellValue(o.OrderExcel.CountryCode);
                            newRow.CreateCell(6).SetCellValue(o.OrderExcel.Province);
                            newRow.CreateCell(7).SetCellValue(o.OrderExcel.City);
                            newRow.CreateCell(8).SetCellValue(o.OrderExcel.DetailAddress);
                            newRow.CreateCell(9).SetCellValue(o.OrderExcel.DetailAddress1);
                            newRow.CreateCell(10).SetCellValue(o.OrderExcel.Remark);
                            newRow.CreateCell(11).SetCellValue(o.OrderExcel.OrderAmount);
                            newRow.CreateCell(12).SetCellValue(da.StoreCode);
                            newRow.CreateCell(13).SetCellValue(da.Quantity);
                            newRow.CreateCell(14).SetCellValue(da.ProductUnitPrice);
                            newRow.CreateCell(15).SetCellValue(o.OrderExcel.Currency);
                            newRow.CreateCell(16).SetCellValue(da.ProductTitle);
                            newRow.CreateCell(17).SetCellValue(da.ProductImageUrl);
                            newRow.CreateCell(18).SetCellValue(o.OrderExcel.DutyCpf);
                            newRow.CreateCell(19).SetCellValue(da.CustomsCode);
                            newRow.CreateCell(20).SetCellValue(da.DeclaredWeight);
                            newRow.CreateCell(21).SetCellValue(da.DeclaredValue);
                            newRow.CreateCell(22).SetCellValue(da.CHDeclareName);
                            newRow.CreateCell(23).SetCellValue(da.ENDeclareName);
                            rowIndex++;
                        }
                    }
                    // The workbook is written while the FileStream is still open, before the using
                    // block disposes of it.
                    workbook.Write(fs);
                    workbook.Close();
                }
                MessageBoxHelper.ShowMessage("导出成功");
            }
        }


        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // ImportManualOrder's confirm_Click goes on to build Orders only when this window
            // returns true.
            this.DialogResult = true;
        }

        /// <summary>
        /// Switches the list between failed-only and all results and saves the choice, so the next
        /// ImportResult window opens with the same view.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var Box = sender as CheckBox;
            if (Box.IsChecked == true)
            {
                listView.ItemsSource = OrderResults.Where(o => !string.IsNullOrWhiteSpace(o.Message));
            }
            else
            {
                listView.ItemsSource = OrderResults;
            }
            // bool?.ToString() saves "True" or "False", or an empty string if IsChecked is null,
            // which the constructor treats as show all.
            setting.SaveSetting(SettingKeys.ImportManualOrderErrorDisplay, Box.IsChecked.ToString());
        }
    }
}
