/*
 * Fills a customs invoice Excel template (legacy .xls, read with NPOI's HSSF classes) with one
 * order's recipient details and its customs line items, then saves the result to a path chosen by
 * the caller. DownloadInvoiceExcel loads the template from the settings folder into the static
 * workbook field and closes the file stream. It then writes into fixed rows and cells of the first
 * sheet and saves the workbook under the given file name. NoReturnValueCallback has the shape of a
 * ThreadProxy completion handler and reports failure or success in a message box. The stream and
 * workbook fields are static, so every instance shares them.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.Trackers;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 海关电子信息
    /// </summary>
    public class OrderRemarkCustomBLL
    {
        static FileStream fs = null;
        static IWorkbook workbook = null;


        public OrderRemarkCustomBLL()
        {
        }

        /// <summary>
        /// Read-only template path; output always goes to the caller's file name, so the template
        /// itself is never modified.
        /// </summary>
        public static string DownloadUrl = Path.Combine(AppUtility.SettingsPath, "快递发票.xls");

        /// <summary>
        /// 下载海关电子发票文件
        /// </summary>
        /// <param name="order">订单</param>
        /// <param name="customData">海关数据</param>
        /// <param name="fileName">文件名</param>
        public void DownloadInvoiceExcel(AliOrder order,OrderRemarkCustom customData,string fileName)
        {
            var sheet = null as ISheet;
            fs = new FileStream(DownloadUrl, FileMode.Open, FileAccess.Read);
            // The fixed path ends in ".xls", so this branch always runs and builds a fresh
            // workbook on each call; edits from a previous call are therefore not carried over.
            if (DownloadUrl.IndexOf(".xls") > 0) // 2003版本
                workbook = new HSSFWorkbook(fs);
            // HSSFWorkbook has already read the whole file into memory, so the template stream can
            // be closed before any editing.
            fs.Close();
            sheet = workbook.GetSheetAt(0);
            if (sheet != null)
            {
                string unit = string.Empty;
                string jiuzhong = string.Empty; ;
                // A remark containing 欧元 selects the euro sign and "Euro"; any other remark,
                // including null or blank, falls back to "$" and "USD". The unit prefixes every
                // money cell, and the name goes into the header labels.
                if (!string.IsNullOrWhiteSpace(customData.LocalRemark) && customData.LocalRemark.Contains("欧元"))
                {
                    unit = "€";
                    jiuzhong = "Euro";
                }
                else
                {
                    unit = "$";
                    jiuzhong = "USD";
                }
                // Cells[n] is the n-th existing cell of the template row, so these positions
                // depend on the template's layout. Cell 0 receives "TaskNo-InternalNo", for
                // example task 12 and internal number 3 give "12-3".
                sheet.GetRow(1).Cells[0].SetCellType(CellType.String);
                sheet.GetRow(1).Cells[0].SetCellValue(string.Format("{0}-{1}",customData.TaskNo,customData.InternalNo));

                sheet.GetRow(1).Cells[9].SetCellType(CellType.String);
                sheet.GetRow(1).Cells[9].SetCellValue(DateTime.Now.ToString("yyyy/MM/dd"));

                sheet.GetRow(3).Cells[4].SetCellType(CellType.String);
                sheet.GetRow(3).Cells[4].SetCellValue(customData.CompanyName);

                sheet.GetRow(6).Cells[4].SetCellValue(order.Address);

                sheet.GetRow(8).Cells[4].SetCellValue(order.ZIP);
                // Mobile is preferred, and Tel is used only when Mobile is blank.
                if (string.IsNullOrWhiteSpace(order.Mobile))
                {
                    sheet.GetRow(10).Cells[4].SetCellValue(order.Tel);
                }
                else
                {
                    sheet.GetRow(10).Cells[4].SetCellValue(order.Mobile);
                }
                sheet.GetRow(12).Cells[4].SetCellValue(order.ContactName);

                // Only Additional1 is collected; an empty list joins to an empty string, which
                // clears the cell.
                List<string> additionalList = new List<string>();
                if (!string.IsNullOrWhiteSpace(customData.Additional1))
                {
                    additionalList.Add(customData.Additional1);
                }
                sheet.GetRow(13).Cells[4].SetCellType(CellType.String);
                sheet.GetRow(13).Cells[4].SetCellValue(string.Join(",", additionalList));


                // Items fill one row each, starting at row 16: item 0 goes to row 16 and item 2 to
                // row 18. The template must already contain these rows, because GetRow returns
                // null for rows that do not exist.
                for (int i = 0; i < customData.Items.Count; i++)
                {
                    sheet.GetRow(i + 16).Cells[0].SetCellType(CellType.String);
                    sheet.GetRow(i + 16).Cells[0].SetCellValue(customData.Items[i].Goods);
                    sheet.GetRow(i + 16).Cells[3].SetCellType(CellType.String);
                    sheet.GetRow(i + 16).Cells[3].SetCellValue( customData.Items[i].Quantity.ToString()??"0");
                    string price = customData.Items[i].Price.ToString();
                    if (!string.IsNullOrWhiteSpace(price))
                    {
                        // Formats to two decimals with the currency prefix, for example 12.5 with
                        // "$" gives "$12.50".
                        sheet.GetRow(i + 16).Cells[5].SetCellValue(unit + double.Parse(price).ToString("0.00"));
                    }
                    else
                    {
                        sheet.GetRow(i + 16).Cells[5].SetCellValue(unit + "0.00");
                    }
                    string totalAmount = customData.Items[i].TotalAmount.ToString();
                    if (!string.IsNullOrWhiteSpace(totalAmount))
                    {
                        sheet.GetRow(i + 16).Cells[7].SetCellValue(unit + double.Parse(totalAmount).ToString("0.00"));
                    }
                    else
                    {
                        sheet.GetRow(i + 16).Cells[7].SetCellValue(unit + "0.00");
                    }
                }
                // Header labels carry the currency name, for example "Shipping Fee(USD)".
                sheet.GetRow(15).Cells[8].SetCellType(CellType.String);
                sheet.GetRow(15).Cells[8].SetCellValue(string.Format("Shipping Fee({0})", jiuzhong));

                sheet.GetRow(28).Cells[0].SetCellType(CellType.String);
                sheet.GetRow(28).Cells[0].SetCellValue(string.Format("Total ({0})", jiuzhong));

                sheet.GetRow(16).Cells[8].SetCellType(CellType.String);
                string ship = customData.CustomsShippingCost.ToString();
                // A shipping cost of zero writes "Free Shipping"; otherwise a cost of 8 in euros
                // writes "€8.00".
                if (!string.IsNullOrWhiteSpace(ship) && customData.CustomsShippingCost != 0)
                {
                    sheet.GetRow(16).Cells[8].SetCellValue(unit + double.Parse(ship).ToString("0.00"));
                }
                else
                {
                    sheet.GetRow(16).Cells[8].SetCellValue("Free Shipping");
                }

                sheet.GetRow(28).Cells[4].SetCellType(CellType.String);
                // The grand total comes from customData.TotalAmount and is not summed from the
                // item rows.
                string total = customData.TotalAmount.ToString();
                if (!string.IsNullOrWhiteSpace(total))
                {
                    sheet.GetRow(28).Cells[4].SetCellValue(unit + double.Parse(total).ToString("0.00"));
                }
                else
                {
                    sheet.GetRow(28).Cells[4].SetCellValue(unit + "0.00");
                }
            }

            // File.Create replaces any existing file at this path.
            var stream = File.Create(fileName);
            workbook.Write(stream);
            stream.Close();
        }

        /// <summary>
        /// On error, only the exception message is shown; otherwise a fixed success text is shown.
        /// </summary>
        public void NoReturnValueCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            else
            {
                MessageBoxHelper.ShowMessage("下载成功!");
            }
        }
    }
}
