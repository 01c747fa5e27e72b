/*
 * Turns the first sheet of an .xls or .xlsx workbook into a DataTable of string columns named from
 * its header row. It then fills entity objects from that table by reflection, driven by
 * ExcelMappingColumn entries that tie a property name to one or more column indexes. Mapping lists
 * are loaded from JSON files in a Setting folder next to the assembly. The usual order is
 * ReadConfig, then GenerateDataFromExcel or GenerateDataFromExcelTall, then GetTableSource.
 * Conversion errors are not thrown. They go into ErrorMessage on the shared Instance, which later
 * errors overwrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using System.Data;
using NPOI.HSSF.UserModel;
using System.Reflection;
using System.IO;
namespace JSON.GTA.BLL
{
    using System.Drawing.Imaging;

    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    public class ImportExcelBLL
    {
        public string ErrorMessage { get; set; }

        public static ImportExcelBLL Instance { get; private set; }

        static ImportExcelBLL()
        {
            Instance = new ImportExcelBLL();
        }
        /// <summary>
        /// 根据模板List和DataTable生成 T[]
        /// </summary>
        /// <typeparam name="T">sheet对应的实体</typeparam>
        /// <param name="listColum">Excel模板,如ExcelMappingColumn数组</param>
        /// <param name="table">列匹配后的数据</param>
        /// <returns>实体数组</returns>
        public T[] GetTableSource<T>(List<ExcelMappingColumn> listColum, DataTable table) where T : new()
        {
            // The result array has one slot per data row, so an empty table gives an empty array,
            // not null.
            int rowCount = table.Rows.Count;
            var tables = new T[rowCount];
            if (rowCount > 0)
            {
                Type type = new T().GetType();
                PropertyInfo[] properties = type.GetProperties();
                for (int i = 0; i < rowCount; i++)
                {
                    T t = new T();
                    for (int j = 0; j < properties.Length; j++)
                    {
                        var propertyName = properties[j].Name;

                        // A property named Multiple_S collects every mapping entry with that name
                        // as "DisplayName:cell", joined with ";". For example, entries Color
                        // (column 2) and Size (column 3) with cells Red and L give
                        // "Color:Red;Size:L". When nothing is collected, the property is set to
                        // null.
                        if (propertyName == "Multiple_S")
                        {
                            object obj = null;
                            var strMule = "";
                            var listMules = new List<string>();
                            var arrAtt = listColum.Where(m => m.AttrName == propertyName).ToArray();
                            if (arrAtt.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var column in arrAtt)
                                {
                                    listMules.Add(column.DisplayName + ":" + table.Rows[i][column.AttrValue.Index].ToString());
                                }
                            }
                            if (listMules.IsEmptyAndGreaterThanZero())
                            {
                                strMule = string.Join(";", listMules);
                            }
                            obj = string.IsNullOrEmpty(strMule) ? null : strMule;
                            properties[j].SetValue(t, obj, null);
                            continue;
                        }
                        // Only the first mapping entry for a property is used. A property with no
                        // entry keeps the value its constructor gave it.
                        var modelColum = listColum.Where(m => m.AttrName == propertyName).FirstOrDefault();
                        string value = "";
                        if (object.ReferenceEquals(modelColum, null))
                        {
                            continue;
                        }
                        else if (modelColum.ColumnNames != null)
                        {
                            // ColumnNames takes priority over AttrValue. Its cells are joined in
                            // order with no separator, so "A" and "12" become "A12".
                            for (var m = 0; m < modelColum.ColumnNames.Length; m++)
                            {
                                value += table.Rows[i][modelColum.ColumnNames[m].Index].ToString();
                            }
                        }
                        else if (modelColum.AttrValue != null)
                        {
                            value = table.Rows[i][modelColum.AttrValue.Index].ToString();
                        }

                        object val = null;
                        var type1 = properties[j].PropertyType;
                        if (type1.IsGenericType == false)
                        {
                            try
                            {
                                // PricePropertys is parsed by intChange into a sorted long array.
                                // Every other non-generic property goes through
                                // Convert.ChangeType, and an empty cell gives null.
                                if (modelColum.AttrName != "PricePropertys")
                                {
                                    val = string.IsNullOrEmpty(value) ? null : Convert.ChangeType(value, type1);
                                }
                                else
                                {
                                    val = string.IsNullOrEmpty(value) ? null : intChange(value);
                                }
                            }
                            catch (Exception)
                            {
                                val = null;
                                // ErrorMessage is assigned, not appended to, so only the latest
                                // failure stays. The row number counts data rows from 1, and the
                                // column is the 1-based AttrValue index.
                                ErrorMessage = Environment.NewLine + string.Format("第{0}行,第{1}列  {2}列对应出错!", i + 1, modelColum.AttrValue.Index + 1, modelColum.DisplayName);
                            }
                        }
                        else if (type1.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            try
                            {
                                // Nullable properties are converted to their underlying type. Any
                                // other generic property type falls through with val still null.
                                val = string.IsNullOrEmpty(value) ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(type1));
                            }
                            catch (Exception)
                            {
                                val = null;
                                ErrorMessage = Environment.NewLine + string.Format("第{0}行,第{1}列  {2}列对应出错!", i + 1, modelColum.AttrValue.Index + 1, modelColum.DisplayName);
                            }
                        }

                        properties[j].SetValue(t, val, null);
                    }
                    tables[i] = t;
                }
            }
            return tables;
        }

        /// <summary>
        /// Copies the properties named by mapping entries that have an AttrValue from source to
        /// target, looked up by name on each object's runtime type. A null argument throws a plain
        /// Exception. Names missing on either side are skipped, and a failing copy is swallowed so
        /// the remaining entries still run.
        /// </summary>
        public static void Clone<T>(T source,T target,List<ExcelMappingColumn> items)
        {
            if (items == null)
            {
                throw new Exception();
            }
            if (source == null)
            {
                throw new Exception();
            }
            var sourceType = source.GetType();
            if (target == null)
            {
                throw new Exception();
            }
            var targetType = target.GetType();
            foreach (ExcelMappingColumn item in items)
            {
                try
                {
                    if (item.AttrValue != null)
                    {
                        var sourceProperty = sourceType.GetProperty(item.AttrName);
                        if (sourceProperty != null)
                        {
                            PropertyInfo propertyInfo = targetType.GetProperty(item.AttrName);
                            if (propertyInfo != null)
                            {
                                propertyInfo.SetValue(target, sourceProperty.GetValue(source, null), null);
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }


        public string GetConfigFile(string fileName)
        {
            // The Setting folder is created on demand. For example, "Goods" resolves to
            // Setting\Goods.json beside the executing assembly.
            string dirPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Setting");
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            string filePath = Path.Combine(dirPath, fileName + ".json");
            return filePath;
        }

        public List<ExcelMappingColumn> ReadConfig(string fileName)
        {
            try
            {
                // A missing file or unreadable JSON yields an empty list, so GetTableSource then
                // fills no mapped properties.
                return SerializeHelper.Deserialize<List<ExcelMappingColumn>>(GetConfigFile(fileName), SerializeType.Json);
            }
            catch
            {
                return new List<ExcelMappingColumn>();
            }
        }

        /// <summary>
        /// 通过HSSFWorkbook生成DataTable
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        public DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {

            ISheet sheet = workbook.GetSheetAt(0);
            string tableName = "importTable";
            // The table takes the sheet's name, or "importTable" when that name is blank.
            if (!string.IsNullOrWhiteSpace(sheet.SheetName))
            {
                tableName = sheet.SheetName;
            }
            DataTable table = new DataTable(tableName);
            IRow headerRow = sheet.GetRow(0);
            if (headerRow != null)
            {
                for (int i = 0; i < headerRow.Cells.Count; ++i)
                {
                    string columnName = GetCellValue(headerRow.GetCell(i));
                    string columnNameResult = columnName;
                    int index = 0;
                    // Repeated header names get a counter suffix: a second "Price" becomes
                    // "Price(1)" and a third becomes "Price(2)", because DataTable column names
                    // must be unique.
                    while (table.Columns.Contains(columnNameResult))
                    {
                        index++;
                        columnNameResult = string.Format("{0}({1})", columnName, index);
                    }
                    table.Columns.Add(new DataColumn(columnNameResult, typeof(string)));
                }
                // Data starts at row 1, with row 0 as the header. The loop limit is
                // PhysicalNumberOfRows, the count of rows that exist in the sheet.
                for (int i = 1; i < sheet.PhysicalNumberOfRows; ++i)
                {
                    IRow row = sheet.GetRow(i);
                    if (!object.ReferenceEquals(row, null))
                    {
                        // LastCellNum is one past the last cell index. A row with cells up to
                        // index 4 gives 5, which a 3-column header caps at 3. Cells beyond the
                        // header are dropped, and shorter rows leave their remaining columns
                        // unset.
                        int columnCount = Math.Min(row.LastCellNum, table.Columns.Count);
                        if (columnCount > 0)
                        {
                            DataRow dataRow = table.NewRow();
                            // handle cells
                            for (int j = 0; j < columnCount; ++j)
                            {
                                dataRow[j] = GetCellValue(row.GetCell(j));
                            }
                            // append data row
                            table.Rows.Add(dataRow);

                        }
                    }
                }
            }
            else
            {
                // A sheet without a header row is treated as having no data.
                throw new Exception("Excel错误,请检查是否有数据！");
            }
            return table;
        }


        /// <summary>
        /// 获得单元格值
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private string GetCellValue(ICell cell)
        {
            if (!object.ReferenceEquals(cell, null))
            {
                try
                {
                    // Booleans give "True" or "False", and text is returned as is. Numbers go
                    // through decimal, falling back to the double's own text when they don't fit.
                    // Dates, which Excel stores as numbers, come out as serial numbers. Formula,
                    // blank and error cells, a null cell, and any read failure all give an empty
                    // string.
                    switch (cell.CellType)
                    {
                        case CellType.Boolean:
                            return cell.BooleanCellValue.ToString();
                        case CellType.Numeric:
                            try
                            {
                                return Convert.ToDecimal(cell.NumericCellValue).ToString();
                            }
                            catch
                            {
                                return cell.NumericCellValue.ToString();
                            }
                        case CellType.String:
                            return cell.StringCellValue;

                    }
                }
                catch
                {
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 字符串转数组
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private long[] intChange(string value)
        {
            // Splits on newlines and drops the last piece. Each remaining piece is read as the
            // number after its first ':', and the results are sorted. For example, "a:5\nb:2\n"
            // gives [2, 5]. Text without a newline gives null, and a bad number throws, which
            // GetTableSource catches and records in ErrorMessage.
            if (value.Contains("\n"))
            {
                var valueLong = new long[value.Split('\n').Length - 1];
                for (int i = 0; i < value.Split('\n').Length - 1; i++)
                {
                    valueLong[i] = long.Parse(value.Split('\n')[i].Split(':')[1]);
                }
                Array.Sort(valueLong);
                return valueLong;
            }
            return null;
        }

        /// <summary>
        /// Works like GenerateDataFromExcel for .xlsx workbooks, except that it also skips rows
        /// whose cells are all blank.
        /// </summary>
        public DataTable GenerateDataFromExcelTall(XSSFWorkbook workbook)
        {

            ISheet sheet = workbook.GetSheetAt(0);
            var headerRow = sheet.GetRow(0);
            string tableName = "importTable";
            if (!string.IsNullOrWhiteSpace(sheet.SheetName))
            {
                tableName = sheet.SheetName;
            }
            DataTable table = new DataTable(tableName);
            if (headerRow != null)
            {
                //列名
                for (int i = 0; i < headerRow.Cells.Count; ++i)
                {
                    string columnName = GetCellValue(headerRow.GetCell(i));
                    string columnNameResult = columnName;
                    int index = 0;
                    while (table.Columns.Contains(columnNameResult))
                    {
                        index++;
                        columnNameResult = string.Format("{0}({1})", columnName, index);
                    }
                    table.Columns.Add(new DataColumn(columnNameResult, typeof(string)));
                }

                //列值
                for (int i =  1; i < sheet.PhysicalNumberOfRows; ++i)
                {
                    IRow row = sheet.GetRow(i);
                    string rowStr = string.Empty;
                    if (!object.ReferenceEquals(row, null))
                    {
                        foreach (ICell ir in row.Cells)
                        {
                            // The cells' text is joined only to test for content, so a row of
                            // empty or whitespace cells adds no DataRow.
                            rowStr += ir?.ToString();
                        }
                    }
                    if (!object.ReferenceEquals(row, null) && !string.IsNullOrWhiteSpace(rowStr))
                    {
                        int columnCount = Math.Min(row.LastCellNum, table.Columns.Count);
                        if (columnCount > 0)
                        {
                            DataRow dataRow = table.NewRow();
                            // handle cells
                            for (int j = 0; j < columnCount; ++j)
                            {
                                dataRow[j] = GetCellValue(row.GetCell(j));
                            }
                            // append data row
                            table.Rows.Add(dataRow);
                        }
                    }
                }
            }
            else
            {
                throw new Exception("Excel错误,请检查是否有数据！");
            }
            return table;
        }
    }
}
