/*
 * Converts packet data from other selling platforms into eBay entities. The private helpers each
 * parse one field: colon-separated item specifics, comma-separated picture URLs, and a product
 * description that may point to a UTF-8 side file. GenerateDataFromExcel reads the first sheet of
 * an .xls workbook into a DataTable of string columns that follow the fixed list from
 * GetExcelHead. It first checks that the header row names every expected column, then copies cells
 * into columns by position. No helper keeps state between calls.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using JSON.GTA.Ebay.Entity;
using JSON.Libraries.ExcelTemplate;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace JSON.GTA.Ebay.BLL
{
    public class AnyToEbay
    {
        /// <summary>
        /// 阿里巴巴导入数据
        /// </summary>
        /// <param name="packetFile"></param>
        /// <param name="toShop"></param>
        /// <param name="EbaySite"></param>
        public void AliToEbay(string packetFile, JSON.GTA.Entity.OnlineShop toShop, EbaySiteDetails EbaySite)
        {
            UserInterfaceFactory.Message.ShowMessage("提示", "目前暂时只支持Ebay数据包导入！");
        }

        /// <summary>
        /// Each CRLF-separated line becomes one custom attribute, and the split drops empty lines.
        /// Within a line, pieces at even positions after splitting on ':' set Name, and pieces at
        /// odd positions replace Value with a one-element array. So "Color:Red" gives Name "Color"
        /// and Value ["Red"], while "a:b:c:d" ends with Name "c" and Value ["d"]. A line with no
        /// colon gets a Name and keeps Value at its default.
        /// </summary>
        private EbayItemAttr[] GetItemSpeecificesNameAndValues(string content)
        {
            string[] attrArray = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            List<EbayItemAttr> attrList = new List<EbayItemAttr>();
            EbayItemAttr attr = null;
            for (int i = 0; i < attrArray.Length; i++)
            {
                attr = new EbayItemAttr();

                string[] attrs = attrArray[i].Split(':');
                for (int n = 0; n < attrs.Length; n++)
                {
                    attr.IsCustom = true;
                    if ((n + 1) % 2 == 1)
                    {
                        attr.Name = attrs[n];
                    }
                    else
                    {
                        List<string> value = new List<string>();
                        value.Add(attrs[n]);
                        attr.Value = value.ToArray();
                    }
                }
                attrList.Add(attr);
            }
            return attrList.ToArray();
        }

        /// <summary>
        /// Trimmed content that starts with the four characters 关联文件 is treated as a pointer.
        /// Everything from index 5 on, which skips the prefix and one separator character, is a
        /// file name under filePath, and that file's whole UTF-8 text replaces the content. For
        /// example, "关联文件:desc.html" reads filePath\desc.html. Other content comes back trimmed,
        /// null or empty content comes back as given, and any exception, such as a missing file,
        /// yields an empty string.
        /// </summary>
        private string GetProductDescription(string content, string filePath)
        {
            string productDescriptionFileName = "";
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    content = content.Trim();
                    if (content.Length > 4 && content.Substring(0, 4) == "关联文件")
                    {
                        productDescriptionFileName = content.Substring(5);

                        using (StreamReader sr = new StreamReader(Path.Combine(filePath, productDescriptionFileName), Encoding.UTF8))
                        {
                            content = sr.ReadToEnd();
                        }
                    }
                }
                return content;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Splits on commas without trimming and makes one EbayPictures per piece, so "a.jpg,b.jpg"
        /// gives two entries with FullURL "a.jpg" and "b.jpg". Null or empty input returns null
        /// rather than an empty array.
        /// </summary>
        private EbayPictures[] GeneratePhotoInfo(string content)
        {
            if (content != null && content != "")
            {
                List<EbayPictures> picList = new List<EbayPictures>();
                EbayPictures pic = null;
                string[] imageArray = content.Split(',');
                for (int i = 0; i < imageArray.Length; i++)
                {
                    pic = new EbayPictures();

                    pic.FullURL = imageArray[i];

                    picList.Add(pic);
                }
                return picList.ToArray();
            }
            return null;
        }

        public void DhGateToEbay(string packetFile, JSON.GTA.Entity.OnlineShop toShop)
        {
        }

        /// <summary>
        /// Reads only sheet 0, and row 0 must be the header. A missing expected name throws, but
        /// extra or reordered header columns still pass the check, and data cells are placed by
        /// index into the expected column list regardless.
        /// </summary>
        private System.Data.DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            DataTable table = new DataTable("importTable");
            ISheet sheet = workbook.GetSheetAt(0);
            List<string> tableHead = new List<string>();
            List<string> currTableHead = GetExcelHead();
            // Header texts are trimmed here and expected names are trimmed when compared, so
            // surrounding spaces in the sheet don't fail the check.
            foreach (ICell cell in sheet.GetRow(0).Cells)
            {
                tableHead.Add(cell.StringCellValue.Trim());
            }

            foreach (string column in currTableHead)
            {
                if (!tableHead.Contains(column.Trim()))
                {
                    throw new Exception(string.Format(Lang.NotFoundTheColumn, column));
                }
            }

            foreach (string column in currTableHead)
            {
                DataColumn date = new DataColumn(column, typeof(string));
                table.Columns.Add(date);
            }

            // Data starts at row 1, and rows that NPOI returns as null are skipped.
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {
                // n advances for every j, including missing cells, so it always equals j. Cell 5
                // of a row lands in the sixth expected column, 商品图片, and missing cells leave their
                // column DBNull.
                int n = 0;//跳过无用和累加无用列
                IRow row = sheet.GetRow(i);
                if (row == null) continue;
                // LastCellNum is one past the last cell index, so capping it at the header count
                // ignores cells beyond the 34 expected columns. A row with no cells reports -1 and
                // is skipped below.
                int columnNum = row.LastCellNum;
                if (columnNum > currTableHead.Count)
                    columnNum = currTableHead.Count;
                if (columnNum <= 0) continue;

                DataRow tableRow = table.NewRow();
                for (int j = 0; j < columnNum; j++)
                {
                    ICell cell = row.GetCell(j);
                    if (cell == null) { n++; continue; }
                    try
                    {
                        switch (cell.CellType)
                        {
                            case CellType.Boolean:
                                // The column is string-typed, so the DataRow stores the string
                                // form of booleans, numbers and error codes.
                                tableRow[currTableHead[n]] = cell.BooleanCellValue;
                                break;
                            case CellType.Error:
                                tableRow[currTableHead[n]] = cell.ErrorCellValue;
                                break;
                            // Formula cells are read as their numeric result. A formula with a
                            // text result makes this throw, and the catch below then stores the
                            // string value instead.
                            case CellType.Formula:
                                tableRow[currTableHead[n]] = cell.NumericCellValue;
                                break;
                            case CellType.Numeric:
                                tableRow[currTableHead[n]] = cell.NumericCellValue;
                                break;
                            case CellType.String:
                                tableRow[currTableHead[n]] = cell.StringCellValue;
                                break;
                            default:
                                tableRow[currTableHead[n]] = cell.StringCellValue;
                                break;
                        }
                    }
                    catch
                    {
                        tableRow[currTableHead[n]] = cell.StringCellValue;
                    }
                    n++;
                }
                table.Rows.Add(tableRow);
            }
            return table;
        }

        /// <summary>
        /// Returns a new list of the 34 expected names on each call. Its order defines both the
        /// DataTable columns and which column each cell position maps to.
        /// </summary>
        private List<string> GetExcelHead()
        {
            return new List<string>() { "产品ID", "产品名称", "产品关键字", "产品其它关键1", "产品其它关键2", "商品图片", "产品类型", "产品分组", "产品简述", "产品详细描述", "系统属性",
                    "自定义属性", "最小计量单位", "销售方式", "每包数量", "零售价", "是否支持批发价", "批发最小数量", "批发优惠百分比", "交货时间", "商家编码", "价格信息", "自定义计重", 
                    "产品包装后的重量", "最少多少包内按单件运费", "增加件数", "增加重量", "产品包装尺寸(长)", "产品包装尺寸(宽)", "产品包装尺寸(高)", "运费模板", "有效期", "支付宝", "数据来源" };
        }
    }
}
