/*
 * Produces an .xls export from a template workbook whose first sheet describes the columns in
 * fixed rows: an optional head row, the title row, a row of data templates, a row that sets each
 * cell's type and style, and an optional bottom row. GetTemplateColumns reads those rows and an
 * optional .ini file with the same base name into a TemplateInfo. Export compiles each column's
 * templates and rebuilds the first sheet with one rendered row per data item, then writes the
 * workbook to the save path. Export records, per thread, which template it is using. The
 * GetDataFromFile and GetDataFromSheet lookups use that entry to resolve relative file names, so
 * they need a prior Export on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JSON.Libraries.ExcelTemplate.Engine;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;

namespace JSON.Libraries.ExcelTemplate
{
    using System.Net;
    using System.Text.RegularExpressions;
    using CellType = NPOI.SS.UserModel.CellType;

    /// <summary>
    /// Static entry points for reading a template, exporting data through it, and looking up values
    /// in companion .xls files. All state is held in static dictionaries, so every caller in the
    /// process shares it.
    /// </summary>
    public class ExcelTemplates
    {
        /// <summary>
        /// Maps a managed thread id to the template path most recently exported on that thread.
        /// Export adds or overwrites the entry, and nothing in this class removes it. The lookup
        /// methods index this map directly, so they throw KeyNotFoundException on a thread that has
        /// never called Export.
        /// </summary>
        private static Dictionary<int, string> exportingTemplateFiles = new Dictionary<int, string>();

        /// <summary>
        /// 根据模板文件导出文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="templateFile"></param>
        /// <param name="saveFile"></param>
        /// <param name="datas"></param>
        /// <param name="namespaces"></param>
        public static void Export<T>(string templateFile, string saveFile, IEnumerable<T> datas, IEnumerable<string> namespaces)
        {
            // Reads the columns, row styles and .ini settings from the template, then hands the
            // result to the overload that does the actual writing.
            var templateInfo = GetTemplateColumns(templateFile);

            Export<T>(saveFile, templateInfo, datas, namespaces);
        }

        /// <summary>
        /// 根据列信息列表导出文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="saveFile"></param>
        /// <param name="templateInfo"></param>
        /// <param name="datas"></param>
        /// <param name="namespaces"></param>
        /// <exception cref="Exception"></exception>
        public static void Export<T>(string saveFile, TemplateInfo templateInfo, IEnumerable<T> datas, IEnumerable<string> namespaces)
        {
            // The try block has no handling of its own; it exists so the finally block can clear
            // the per-export style caches on the TemplateInfo whether or not the export fails.
            try
            {

                //编译View
                CompileColumns(templateInfo.SelectedColumns, namespaces);
                //记录正在导出的模板文件名以便于如果数据文件为文本格式的文件时候查询用
                if (!exportingTemplateFiles.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                {
                    // Records the template so the lookup methods can later resolve relative
                    // data-file names against its directory. Another export on the same thread
                    // replaces the entry.
                    exportingTemplateFiles.Add(Thread.CurrentThread.ManagedThreadId, templateInfo.TemplateFile);
                }
                else
                {
                    exportingTemplateFiles[Thread.CurrentThread.ManagedThreadId] = templateInfo.TemplateFile;
                }
                //copy模板作为导出文件
                File.Copy(templateInfo.TemplateFile, saveFile, true);
                // The workbook is built from the template file itself, not from the copy made
                // above. The copy at saveFile is truncated later by FileMode.Create and replaced
                // with this in-memory workbook. Sheets other than the first are left untouched, so
                // they carry over into the output.
                using (Stream fs = new FileStream(templateInfo.TemplateFile, FileMode.Open))
                {
                    var workbook = new HSSFWorkbook(fs);
                    //取Template文件的sheet
                    HSSFSheet sheet = workbook.GetSheetAt(0) as HSSFSheet;
                    workbook.CreateDataFormat();
                    var sheetName = sheet.SheetName;//取Template文件的sheet的名字作为导出文件中的新的名字
                    //从模板文件中删除这个sheet
                    workbook.RemoveSheetAt(0);
                    //新建一个sheet
                    var newSheet = workbook.CreateSheet(sheetName);
                    // CreateSheet appends the new sheet at the end; moving it back to index 0
                    // keeps the generated sheet in the template's first-sheet position.
                    workbook.SetSheetOrder(sheetName, 0);
                    // Zero-based index of the next row to create. It advances past the optional
                    // head row, then the title row, then each data row, so later positions depend
                    // on whether a head row was written.
                    int dtRowIndex = 0;//数据行开始行序号
                    IRow titleRow = null;//标题行

                    // The head row is created lazily, on the first column that has a HeadCell. If
                    // no column has one, the title row lands at row 0 instead of row 1.
                    for (int i = 0; i < templateInfo.SelectedColumns.Length; i++)
                    {
                        if (templateInfo.SelectedColumns[i].HeadCell != null)
                        {

                            if (titleRow == null)
                            {
                                titleRow = newSheet.CreateRow(dtRowIndex);
                                if (templateInfo.HeadRowHeight > 0 && templateInfo.Setting.SetHeight)
                                {
                                    titleRow.Height = templateInfo.HeadRowHeight;
                                }
                                if (templateInfo.HeaderRowStyle != null && templateInfo.Setting.CopyRowStyle)
                                {
                                    // The NowStyle fields cache the style cloned into this
                                    // workbook, so CreateCellStyle runs once per source style
                                    // rather than once per row. This matters because an .xls file
                                    // can hold only a limited number of cell styles. The finally
                                    // block resets these caches.
                                    if (templateInfo.HeadRowNowStyle == null)
                                    {
                                        var style = workbook.CreateCellStyle();
                                        style.CloneStyleFrom(templateInfo.HeaderRowStyle);
                                        titleRow.RowStyle = style;
                                        templateInfo.HeadRowNowStyle = style;
                                    }
                                    else titleRow.RowStyle = templateInfo.HeadRowNowStyle;
                                }
                                dtRowIndex++;
                            }

                            // The head cell keeps the type that the template's head cell had.
                            var headCell = titleRow.CreateCell(i, templateInfo.SelectedColumns[i].HeadCell.cellType);
                            if (templateInfo.SelectedColumns[i].HeadCell.iCellStyle != null && templateInfo.Setting.CopyCellStyle)
                            {
                                if (templateInfo.SelectedColumns[i].HeadCellNowStyle == null)
                                {
                                    var style = workbook.CreateCellStyle();
                                    style.CloneStyleFrom(templateInfo.SelectedColumns[i].HeadCell.iCellStyle);
                                    headCell.CellStyle = style;
                                    templateInfo.SelectedColumns[i].HeadCellNowStyle = style;
                                }
                                else headCell.CellStyle = templateInfo.SelectedColumns[i].HeadCellNowStyle;

                            }
                            // Head text is written literally from the template as a string; it is
                            // not rendered through a template and does not depend on the data.
                            headCell.SetCellValue(templateInfo.SelectedColumns[i].HeadCell.DataTemplate);
                        }
                    }

                    // The title row is always created, whether or not the template row had a style
                    // or height.
                    IRow headerRow = newSheet.CreateRow(dtRowIndex);
                    if (templateInfo.TitleRowHeight > 0 && templateInfo.Setting.SetHeight)
                    {
                        headerRow.Height = templateInfo.TitleRowHeight;
                    }
                    if (templateInfo.TitleRowStyle != null && templateInfo.Setting.CopyRowStyle)
                    {
                        if (templateInfo.TitleRowNowStyle == null)
                        {
                            var style = workbook.CreateCellStyle();
                            style.CloneStyleFrom(templateInfo.TitleRowStyle);
                            headerRow.RowStyle = style;
                            templateInfo.TitleRowNowStyle = style;
                        }
                        else headerRow.RowStyle = templateInfo.TitleRowNowStyle;

                    }

                    for (int i = 0; i < templateInfo.SelectedColumns.Length; i++)
                    {
                        var headCell = headerRow.CreateCell(i);
                        if (templateInfo.SelectedColumns[i].CellStyle != null && templateInfo.Setting.CopyCellStyle)
                        {

                            if (templateInfo.SelectedColumns[i].TitleNowStyle == null)
                            {
                                var style = workbook.CreateCellStyle();
                                style.CloneStyleFrom(templateInfo.SelectedColumns[i].TitleStyle);
                                headCell.CellStyle = style;
                                templateInfo.SelectedColumns[i].TitleNowStyle = style;
                            }
                            else headCell.CellStyle = templateInfo.SelectedColumns[i].TitleNowStyle;

                        }
                        // Width is copied from the template's column, in NPOI's units of 1/256 of
                        // a character width.
                        if (templateInfo.Setting.SetWidth)
                        {
                            //设置列宽
                            newSheet.SetColumnWidth(i, templateInfo.SelectedColumns[i].Width);
                        }
                        headCell.SetCellValue(templateInfo.SelectedColumns[i].Title);

                    }
                    dtRowIndex++;
                    // One-based Excel row number of the first data row, used later by bottom-row
                    // formulas. With a head row, the title is at index 1 and dtRowIndex becomes 2,
                    // so this is 3, matching Excel row 3.
                    int firstDatarRow = dtRowIndex + 1;//第一行数据行序号
                    //循环创建数据行
                    foreach (var item in datas)
                    {

                        // One row per item, in enumeration order. An empty sequence creates no
                        // data rows, and the bottom row follows the title directly.
                        var row = newSheet.CreateRow(dtRowIndex);
                        if (templateInfo.DataRowHeight > 0 && templateInfo.Setting.SetHeight)
                        {
                            row.Height = templateInfo.DataRowHeight;
                        }
                        if (templateInfo.DataRowStyle != null && templateInfo.Setting.CopyRowStyle)
                        {
                            if (templateInfo.DataRowNowStyle == null)
                            {
                                var style = workbook.CreateCellStyle();
                                style.CloneStyleFrom(templateInfo.DataRowStyle);
                                row.RowStyle = style;
                                templateInfo.DataRowNowStyle = style;
                            }
                            else row.RowStyle = templateInfo.DataRowNowStyle;

                        }
                        //创建该行数据行的所有单元格数据
                        for (int i = 0; i < templateInfo.SelectedColumns.Length; i++)
                        {
                            // A column whose data template was empty has no compiled template, so
                            // no cell is created for it in the data rows.
                            if (templateInfo.SelectedColumns[i].OwnTemplate != null)
                            {
                                var cell = row.CreateCell(i, templateInfo.SelectedColumns[i].CellType);

                                if (templateInfo.Setting.CopyCellStyle)
                                {
                                    if (templateInfo.SelectedColumns[i].CellNowStyle == null)
                                    {
                                        var cellStyle = workbook.CreateCellStyle();
                                        cellStyle.CloneStyleFrom(templateInfo.SelectedColumns[i].CellStyle);
                                        cell.CellStyle = cellStyle;
                                        templateInfo.SelectedColumns[i].CellNowStyle = cellStyle;
                                    }
                                    else cell.CellStyle = templateInfo.SelectedColumns[i].CellNowStyle;

                                }


                                //数据模板解析，不准确的地方就不解析了
                                //首先查看是不是有指定图片路径，这个数据格式为key是CellData，值为[img:http://www.img/a.jpg]
                                var dataTemplate = templateInfo.SelectedColumns[i].OwnTemplate.Render(item);
                                // The image marker "[word:@...]" is checked against the raw
                                // template text, not the rendered value. For such columns
                                // CompileColumns compiled only the part starting at "@", so the
                                // rendered text here is the image path or URL.
                                Regex imgRegex = new Regex(@"\[(\w+):(@.*)\]");
                                if (imgRegex.IsMatch(templateInfo.SelectedColumns[i].DataTemplate))
                                {
                                    cell.SetCellValue(string.Empty);
                                    //开始加载图片
                                    var imgId = LoadImage(dataTemplate, workbook);
                                    // LoadImage returns -1 when the path is empty, the file is
                                    // missing or the download fails; the cell then stays an empty
                                    // string with no picture.
                                    if (imgId != -1)
                                    {
                                        //将图片设置为指定位置
                                        var patriarch = newSheet.CreateDrawingPatriarch();
                                        //1,2 左上角的col row,3,4右下角的col row
                                        var achor = new HSSFClientAnchor(0, 0, 0, 0, i, dtRowIndex, i + 1, dtRowIndex + 1);
                                        // MoveAndResize makes the picture follow its cell when the
                                        // rows or columns around it are resized or moved.
                                        achor.AnchorType = AnchorType.MoveAndResize;
                                        HSSFPicture picture = patriarch.CreatePicture(achor, imgId) as HSSFPicture;
                                    }
                                }
                                //数据类型，主要是为了string类型的数字也能存储为数字类型
                                else
                                {
                                    // The column's cell type comes from the template's type row
                                    // (row 3) and defaults to String. Parsing lets text such as
                                    // "12.5" or "true" be stored as a real number or boolean. Text
                                    // that fails to parse falls back to a string cell instead of
                                    // throwing.
                                    switch (templateInfo.SelectedColumns[i].CellType)
                                    {

                                        case CellType.Boolean:
                                            // bool.TryParse accepts "true" or "false" in any
                                            // letter case; anything else, such as "1" or "yes", is
                                            // stored as text.
                                            if (bool.TryParse(dataTemplate, out bool xx))
                                            {
                                                cell.SetCellValue(xx);
                                            }
                                            else
                                            {
                                                cell.SetCellValue(dataTemplate);
                                            }
                                            break;
                                        // Each letters-plus-digits reference in the rendered
                                        // formula is moved onto the current row, so a formula
                                        // written for the template row works on every data row.
                                        case CellType.Formula:
                                            //将主数据表替换成实际的表，匹配类似这样的数据E1，H12，S19，SZ12323
                                            var xx1 = dataReg.Matches(dataTemplate);
                                            // For example, the formula "B3*C3" on the data row at
                                            // index 4 yields the matches "B3" and "C3", which
                                            // become "B5" and "C5".
                                            foreach (Match m in xx1)
                                            {
                                                var mm = columnReg.Match(m.Value);
                                                // Group 1 holds the column letters. dtRowIndex is
                                                // zero-based, so 1 is added to get the one-based row
                                                // number that Excel formulas use.
                                                var mmdd = mm.Groups[1].Value + (dtRowIndex + 1);
                                                dataTemplate = dataTemplate.Replace(m.Value, mmdd);
                                            }
                                            cell.SetCellFormula(dataTemplate);
                                            break;
                                        case CellType.Numeric:

                                            // double.TryParse uses the current culture, so the
                                            // decimal separator that is accepted depends on the
                                            // thread's culture settings.
                                            if (double.TryParse(dataTemplate, out double d))
                                            {
                                                cell.SetCellValue(d);
                                            }
                                            else
                                            {
                                                cell.SetCellValue(dataTemplate);
                                            }
                                            break;
                                        default:
                                            cell.SetCellValue(dataTemplate);
                                            break;
                                    }

                                }


                                //设置链接
                                if (templateInfo.SelectedColumns[i].Hyperlink != null)
                                {
                                    // The hyperlink type is taken from the template cell, with
                                    // Unknown already mapped to Url when the template was read.
                                    // The address is rendered per item, so each row can link
                                    // somewhere different.
                                    cell.Hyperlink = new HSSFHyperlink(templateInfo.SelectedColumns[i].Hyperlink.HyperlinkType);
                                    cell.Hyperlink.Address = templateInfo.SelectedColumns[i].Hyperlink.OwnTemplate.Render(item);
                                }
                            }
                        }
                        dtRowIndex++;
                    }
                    // After the loop, dtRowIndex is one past the last data row's zero-based index,
                    // which equals that row's one-based Excel number. For three items starting at
                    // index 2, rows 2..4 are written and this is 5, matching Excel rows 3..5.
                    int lastDataRow = dtRowIndex;
                    IRow bottomRow = null;
                    // Like the head row, the bottom row is created only when some column has a
                    // BottomCell (template row 4). It sits directly under the last data row.
                    for (int i = 0; i < templateInfo.SelectedColumns.Length; i++)
                    {
                        if (templateInfo.SelectedColumns[i].BottomCell != null)
                        {
                            if (bottomRow == null)
                            {
                                bottomRow = newSheet.CreateRow(dtRowIndex);
                                if (templateInfo.BottomRowHeight > 0 && templateInfo.Setting.SetHeight)
                                {
                                    bottomRow.Height = templateInfo.BottomRowHeight;
                                }
                                if (templateInfo.DataRowStyle != null && templateInfo.Setting.CopyRowStyle)
                                {
                                    if (templateInfo.BottomRowNowStyle == null)
                                    {
                                        var style = workbook.CreateCellStyle();
                                        style.CloneStyleFrom(templateInfo.BottomRowStyle);
                                        bottomRow.RowStyle = style;
                                        templateInfo.BottomRowNowStyle = style;
                                    }
                                    else bottomRow.RowStyle = templateInfo.BottomRowNowStyle;
                                }
                            }

                            var bottomCell = bottomRow.CreateCell(i);
                            if (templateInfo.SelectedColumns[i].BottomCell.iCellStyle != null && templateInfo.Setting.CopyCellStyle)
                            {
                                if (templateInfo.SelectedColumns[i].BottomCellNowStyle == null)
                                {
                                    var style = workbook.CreateCellStyle();
                                    style.CloneStyleFrom(templateInfo.SelectedColumns[i].BottomCell.iCellStyle);
                                    bottomCell.CellStyle = style;
                                    templateInfo.SelectedColumns[i].BottomCellNowStyle = style;
                                }
                                else bottomCell.CellStyle = templateInfo.SelectedColumns[i].BottomCellNowStyle;

                            }


                            // The bottom cell's template is compiled only when its text was
                            // non-empty. Without one, the cell keeps its style but gets no value.
                            if (templateInfo.SelectedColumns[i].BottomCell.OwnTemplate != null)
                            {
                                // The bottom template is rendered with its own template text as
                                // the model; it does not receive any data item.
                                var dataTemplate = templateInfo.SelectedColumns[i].BottomCell.OwnTemplate.Render(templateInfo.SelectedColumns[i].BottomCell.DataTemplate);
                                switch (templateInfo.SelectedColumns[i].BottomCell.cellType)
                                {
                                    case CellType.Boolean:
                                        if (bool.TryParse(dataTemplate, out bool xx))
                                        {
                                            bottomCell.SetCellValue(xx);
                                        }
                                        else
                                        {
                                            bottomCell.SetCellValue(dataTemplate);
                                        }
                                        break;
                                    case CellType.Formula:
                                        {
                                            //为了实现innerxml的功能，这边只解析最后一个括号内的所有数据
                                            var regEx = new Regex(@"^(.*?)\((\w).*?\)$");
                                            // Group 1 is the text before the first "(", taken as
                                            // the function name. Group 2 is only the first word
                                            // character after that parenthesis, taken as the
                                            // column letter. The original range is dropped and
                                            // rebuilt to cover the data rows.
                                            var r = regEx.Match(dataTemplate);
                                            var func = r.Groups[1].Value;
                                            var column = r.Groups[2].Value;
                                            // For example, "SUM(C3:C3)" with data in Excel rows
                                            // 3..7 becomes "SUM(C3:C7)". With no data rows, the
                                            // range runs backwards, such as C3:C2.
                                            var rr = string.Format("{0}({1}{2}:{1}{3})", func, column, firstDatarRow, lastDataRow);
                                            bottomCell.SetCellFormula(rr);
                                        }

                                        break;
                                    case CellType.Numeric:
                                        if (double.TryParse(dataTemplate, out double d))
                                        {
                                            bottomCell.SetCellValue(d);
                                        }
                                        else
                                        {
                                            bottomCell.SetCellValue(dataTemplate);
                                        }
                                        break;
                                    default:
                                        bottomCell.SetCellValue(dataTemplate);
                                        break;
                                }

                            }
                        }
                    }

                    //保存文件
                    using (FileStream fss = new FileStream(saveFile, FileMode.Create))
                    {
                        // FileMode.Create truncated the copy made at the start, so the saved file
                        // holds only the workbook built here.
                        workbook.Write(fss);
                        fss.Flush();
                        fss.Position = 0;
                    }

                }


            }
            catch
            {
                // A bare throw rethrows with the original stack trace; the finally block still
                // runs first.
                throw;
            }
            finally
            {
                // The cached styles belong to the workbook just written. Clearing them lets a
                // TemplateInfo be reused for another export, which builds a new workbook, without
                // attaching a style from the old one.
                templateInfo.HeadRowNowStyle = null;
                for (int i = 0; i < templateInfo.SelectedColumns.Length; i++)
                {
                    templateInfo.SelectedColumns[i].HeadCellNowStyle = null;
                    templateInfo.SelectedColumns[i].TitleNowStyle = null;
                    templateInfo.SelectedColumns[i].CellNowStyle = null;
                    templateInfo.SelectedColumns[i].BottomCellNowStyle = null;

                }
                templateInfo.TitleRowNowStyle = null;
                templateInfo.DataRowNowStyle = null;
                templateInfo.BottomRowNowStyle = null;
            }



        }

        /// <summary>
        /// 加载图片从本地路径或者网络路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="wb"></param>
        /// <returns></returns>
        public static int LoadImage(string path, HSSFWorkbook wb)
        {
            // A null, empty or whitespace path means there is no image; -1 is the signal that
            // Export checks.
            if (string.IsNullOrWhiteSpace(path))
                return -1;
            // The path must be absolute, either a local file path or a URL. The Uri constructor
            // throws on a relative string, and this happens outside the try block, so the
            // exception reaches Export.
            var uri = new Uri(path);
            byte[] bytes = null;
            // IsFile holds for local paths and file: URIs. Existence is checked on the original
            // string, and a missing file gives -1 instead of an exception.
            if (uri.IsFile)
            {
                if (!File.Exists(path))
                {
                    return -1;
                }
                bytes = File.ReadAllBytes(path);
            }
            else
            {
                // The address may come from text that stored "&" as the entity "&amp;", which has
                // to be turned back into "&" before the URL is requested.
                var tmp = path.Replace("&amp;", "&");
                // Any failure while requesting or reading the download returns -1, so an
                // unreachable image leaves an empty cell instead of stopping the export.
                try
                {
                    using (Stream inputStream = WebRequest.Create(tmp).GetResponse().GetResponseStream())
                    {
                        int length = 1024;
                        int r = 0;
                        using (MemoryStream ms = new MemoryStream())
                        {
                            byte[] buffer = new byte[length];
                            // Reads in 1024-byte chunks until Read returns 0. The final
                            // zero-length Write adds nothing, so the MemoryStream ends up holding
                            // exactly the response body.
                            do
                            {
                                buffer = new byte[length];
                                r = inputStream.Read(buffer, 0, length);
                                ms.Write(buffer, 0, r);
                            } while (r > 0);
                            bytes = ms.ToArray();
                        }
                    }
                }
                catch
                {
                    return -1;
                }
            }
            // The bytes are added as a JPEG picture. The returned index is what CreatePicture in
            // Export uses to place the image.
            var pictureIdx = wb.AddPicture(bytes, PictureType.JPEG);
            return pictureIdx;
        }

        /// <summary>
        /// 编译所有列的模板
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="namespaces"></param>
        private static void CompileColumns(ExcelColumn[] columns, IEnumerable<string> namespaces)
        {
            // Only columns without an OwnTemplate are compiled, so a TemplateInfo reused across
            // exports keeps its compiled templates. The bottom-cell and hyperlink templates are
            // compiled inside the same check, so they too are compiled only on the first pass.
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i].OwnTemplate == null)
                {
                    string input = string.Empty;
                    Regex imgRegex = new Regex(@"\[(\w+):(@.*)\]");
                    if (imgRegex.IsMatch(columns[i].DataTemplate))
                    {
                        // For an image column such as "[img:@X]", only group 2, "@X", is compiled;
                        // rendering it gives the image location rather than the bracketed marker.
                        input = imgRegex.Match(columns[i].DataTemplate).Groups[2].Value;
                    }
                    else
                    {
                        input = columns[i].DataTemplate;
                    }
                    // An empty data template leaves OwnTemplate null; Export then skips this
                    // column's data cells entirely.
                    if (!string.IsNullOrEmpty(input))
                    {
                        //编译模板
                        var viewModelTemplate = Template.Compile(input,namespaces);
                        columns[i].OwnTemplate = viewModelTemplate;

                    }
                    if (columns[i].BottomCell != null && !string.IsNullOrEmpty(columns[i].BottomCell.DataTemplate))
                    {
                        var viewModelTemplate = Template.Compile(columns[i].BottomCell.DataTemplate,namespaces);
                        columns[i].BottomCell.OwnTemplate = viewModelTemplate;
                    }
                    if (columns[i].Hyperlink != null)
                    {
                        // The link address read from the cell has "[" and "]" percent-encoded as
                        // "%5b" and "%5d". They are rewritten so that "%5bName%5d" compiles as
                        // "@Name". The replacement is case-sensitive.
                        var viewModelTemplate = Template.Compile(columns[i].Hyperlink.HyperLinkTemplate.Replace("%5b", "@").Replace("%5d", ""),namespaces);
                        columns[i].Hyperlink.OwnTemplate = viewModelTemplate;
                    }
                }

            }
        }

        /// <summary>
        /// 获取表格的列信息列表
        /// </summary>
        /// <param name="templateFile"></param>
        /// <returns></returns>
        public static TemplateInfo GetTemplateColumns(string templateFile)
        {
            // The exception carries no file name; callers only learn that the template path did
            // not exist.
            if (!File.Exists(templateFile))
            {
                throw new FileNotFoundException();
            }
            IList<ExcelColumn> columns = new List<ExcelColumn>();
            TemplateInfo templateInfo = null;
            using (Stream fs = new FileStream(templateFile, FileMode.Open))
            {
                templateInfo = new TemplateInfo(templateFile);
                HSSFWorkbook workbook = new HSSFWorkbook(fs);

                // Only the first sheet is read, and each row has a fixed role. Row 0 is the head,
                // row 1 the titles, row 2 the data templates, row 3 the cell type and style, and
                // row 4 the bottom row. Every row except the title row may be absent.
                HSSFSheet sheet = workbook.GetSheetAt(0) as HSSFSheet;

                HSSFRow headRow = sheet.GetRow(0) as HSSFRow;

                HSSFRow titleRow = sheet.GetRow(1) as HSSFRow;
                HSSFRow dataRow = sheet.GetRow(2) as HSSFRow;
                HSSFRow footerRow = sheet.GetRow(3) as HSSFRow;
                HSSFRow footerImgRow= sheet.GetRow(4) as HSSFRow;
                // The title row drives the columns: one ExcelColumn is made per cell index from
                // FirstCellNum up to, but not including, LastCellNum. A missing title row throws
                // NullReferenceException here.
                for (int i = titleRow.FirstCellNum; i < titleRow.LastCellNum; i++)
                {
                    ExcelCell headCell = null;
                    if (headRow != null)
                    {
                        var h = headRow.GetCell(i);
                        if (h != null)
                        {
                            string s = null;
                            // A formula cell is kept as its formula text and a number as its
                            // ToString form; other cells are read as strings, so the head text can
                            // later be written back as is.
                            if (h.CellType == CellType.Formula)
                            {
                                s = h.CellFormula;
                            }
                            else
                            {
                                if (h.CellType == CellType.Numeric)
                                {
                                    var dcv = h.NumericCellValue;
                                    s = dcv.ToString();
                                }
                                else s = h.StringCellValue;
                            }
                            var hs = h.CellStyle;
                            headCell = new ExcelCell(s, h.CellType, hs);
                        }
                    }
                    var title = string.Empty;
                    var titleCell = titleRow.GetCell(i);
                    if (titleCell != null)
                    {
                        title = titleCell.StringCellValue;
                    }
                    var titleS = titleCell.CellStyle;
                    var dataCell = dataRow.GetCell(i);
                    var dataTemplate = string.Empty;
                    CellType cellType = CellType.String;
                    ICellStyle ddStyle = null;
                    Hyperlink hyperlink = null;
                    // If the template row has no cell in this column, the data template stays
                    // empty, the type stays String and there is no style, which makes Export skip
                    // the column.
                    if (dataCell != null)
                    {
                        ddStyle = dataCell.CellStyle;
                        if (dataCell.CellType == CellType.Numeric)
                        {
                            var dcv = dataCell.NumericCellValue;
                            dataTemplate = dcv.ToString();
                        }
                        else if (dataCell.CellType == CellType.Formula)
                        {
                            dataTemplate = dataCell.CellFormula;
                        }
                        else dataTemplate = dataCell.StringCellValue;
                        if (dataCell.Hyperlink != null)
                        {
                            hyperlink = new Hyperlink(dataCell.Hyperlink.Address, dataCell.Hyperlink.Type == HyperlinkType.Unknown ? HyperlinkType.Url : dataCell.Hyperlink.Type);
                        }
                        // A cell in row 3 overrides the data cell: its type decides how rendered
                        // values are parsed, and its style replaces the data cell's style. For
                        // example, a numeric placeholder in row 3 makes the column Numeric.
                        if (footerRow != null)
                        {
                            var footerCell = footerRow.GetCell(i);
                            if (footerCell != null)
                            {
                                cellType = footerCell.CellType;
                                ddStyle = footerCell.CellStyle;
                            }
                        }
                    }
                    //底部一行，一般用于合计
                    ExcelCell footerColumn = null;
                    // Row 4 defines the bottom cell, such as a total. Its text, type and style are
                    // kept separately and later rebuilt under the data rows.
                    if (footerImgRow != null)
                    {
                        var footerCell = footerImgRow.GetCell(i);
                        if (footerCell != null)
                        {
                            var d = string.Empty;
                            if (footerCell.CellType == CellType.Formula)
                            {
                                d = footerCell.CellFormula;
                            }
                            else
                            {
                                if (footerCell.CellType == CellType.Numeric)
                                {
                                    d = footerCell.NumericCellValue.ToString();
                                }
                                else d = footerCell.StringCellValue;
                            }
                            var ds = footerCell.CellStyle;
                            footerColumn = new ExcelCell(d, footerCell.CellType, ds);
                        }
                    }

                    ExcelColumn column = new ExcelColumn(title, dataTemplate, cellType);
                    // The width is stored in NPOI's units of 1/256 of a character and copied back
                    // by Export when SetWidth is on.
                    column.Width = (int)sheet.GetColumnWidth(i);
                    column.Hyperlink = hyperlink;
                    column.CellStyle = ddStyle;
                    column.TitleStyle = titleS;
                    column.BottomCell = footerColumn;
                    column.HeadCell = headCell;
                    column.ColumnIndex = i;
                    columns.Add(column);
                }
                templateInfo.ExcelColumns = columns;
                //设置行样式，高度等
                try
                {
                    if (headRow != null)
                    {
                        templateInfo.HeaderRowStyle = headRow.RowStyle;
                        templateInfo.HeadRowHeight = headRow.Height;
                    }
                    if (titleRow != null)
                    {
                        templateInfo.TitleRowStyle = titleRow.RowStyle;
                        templateInfo.TitleRowHeight = titleRow.Height;
                    }
                    if (dataRow != null)
                    {
                        templateInfo.DataRowStyle = dataRow.RowStyle;
                        templateInfo.DataRowHeight = dataRow.Height;
                    }
                    // The bottom row's style and height come from row 4; row 3, which only sets
                    // the cell types, has no row-level settings recorded.
                    if (footerImgRow != null)
                    {
                        templateInfo.BottomRowStyle = footerImgRow.RowStyle;
                        templateInfo.BottomRowHeight = footerImgRow.Height;
                    }
                }
                catch
                {
                }

                workbook = null;
                sheet = null;
                headRow = null;
                titleRow = null;
                footerRow = null;
                footerImgRow = null;
            }
            // The settings file shares the template's directory and base name. For example,
            // "C:\t\Report.xls" reads "C:\t\Report.ini".
            string settingName = Path.GetFileNameWithoutExtension(templateFile) + ".ini";//获取配置的名字
            string tmpDir = Path.GetDirectoryName(templateFile);

            string settingPath = Path.Combine(tmpDir, settingName);
            // A fresh SettingInfo is assigned even when no .ini exists, so Export can always read
            // Setting without a null check.
            templateInfo.Setting = new SettingInfo();
            if (File.Exists(settingPath))
            {
                var settingFile = new IniFile();
                settingFile.Load(settingPath);
                //数据
                var dataSection = settingFile.GetSection("Data");
                if (dataSection != null)
                {
                    // The DataType value is stored as plain text; nothing in this method
                    // interprets it.
                    var d = dataSection.GetKey("DataType").Value;
                    templateInfo.Setting.DataType = d;

                }
                //样式
                var styleSection = settingFile.GetSection("Style");
                if (styleSection != null)
                {
                    var setWidth = styleSection.GetKey("SetWidth");
                    if (setWidth != null)
                    {
                        // bool.Parse accepts only "true" or "false" in any letter case. Any other
                        // value in the .ini throws FormatException and stops the template from
                        // loading.
                        templateInfo.Setting.SetWidth = bool.Parse(setWidth.Value);
                    }
                    var setHeight = styleSection.GetKey("SetHeight");
                    if (setHeight != null)
                    {
                        templateInfo.Setting.SetHeight = bool.Parse(setHeight.Value);
                    }
                    var copyCellStyle = styleSection.GetKey("CopyCellStyle");
                    if (copyCellStyle != null)
                    {
                        templateInfo.Setting.CopyCellStyle = bool.Parse(copyCellStyle.Value);
                    }
                    var copyRowStyle = styleSection.GetKey("CopyRowStyle");
                    if (copyRowStyle != null)
                    {
                        templateInfo.Setting.CopyRowStyle = bool.Parse(copyRowStyle.Value);
                    }

                }
            }
            return templateInfo;
        }
        /// <summary>
        /// Cache of workbooks opened by the lookup methods, keyed by thread id plus file path.
        /// Entries are only ever added, so later changes to a cached file are not seen.
        /// </summary>
        static Dictionary<string, object> cacheData = new Dictionary<string, object>();
        /// <summary>
        /// Finds cell references such as "E1", "H12" or "SZ12323" in data-row formulas, matching
        /// letters of either case followed by digits.
        /// </summary>
        static Regex dataReg = new Regex(@"[a-z]+\d+", RegexOptions.IgnoreCase);
        /// <summary>
        /// Splits one matched reference into its column letters (group 1) and row digits (group 2);
        /// Export keeps the letters and replaces the digits.
        /// </summary>
        static Regex columnReg = new Regex(@"([a-z]+)(\d+)", RegexOptions.IgnoreCase);


        /// <summary>
        /// Looks up one value in a companion data file, searching the first sheet. A name that
        /// isn't found as given is retried relative to the directory of the template this thread is
        /// exporting; if that also fails, the result is an empty string.
        /// </summary>
        public static string GetDataFromFile(string file, string dataColumn, string filterColumnName, string filter)
        {
            if (!File.Exists(file))
            {
                //需要将文件名转换为绝对路径再试一次
                var templateFile = exportingTemplateFiles[Thread.CurrentThread.ManagedThreadId];
                var tmpDir = Path.GetDirectoryName(templateFile);
                var realFile = Path.Combine(tmpDir, file);
                if (!File.Exists(realFile))
                {
                    return string.Empty;
                }
                file = realFile;
            }
            //当数据文件是普通表格文件的时候
            var ext = Path.GetExtension(file).Trim(new[] { '.' });
            if (string.Compare(ext, "xls", true) == 0)
            {
                // Passing an empty sheet name makes the shared lookup search the workbook's first
                // sheet.
                return GetDataFromFile(file, string.Empty, dataColumn, filterColumnName, filter);


            }
            else if (string.Compare(ext, "txt", true) == 0)
            {

                // Text files and unsupported types return fixed marker strings rather than data;
                // callers have to tell those markers apart from real values.
                return "txt";
            }
            //不支持的文件类型返回2B
            return "2B";
        }

        private static HSSFWorkbook EnsureExcelCacheDataKey(string file)
        {

            // For example, thread 7 and "C:\d.xls" give the key "7C:\d.xls", so each thread opens
            // and caches its own copy of the same file.
            var key = Thread.CurrentThread.ManagedThreadId.ToString() + file;

            // A cached workbook is returned as is, so repeated lookups against one file during an
            // export do not reopen it.
            if (cacheData.ContainsKey(key))
            {
                return cacheData[key] as HSSFWorkbook;
            }
            else
            {
                // The stream is closed once the workbook has been constructed; the cached
                // HSSFWorkbook is used from memory afterwards.
                using (Stream fs = new FileStream(file, FileMode.Open))
                {
                    HSSFWorkbook hssfworkbook = new HSSFWorkbook(fs);
                    cacheData.Add(key, hssfworkbook);
                    return hssfworkbook;
                }
            }
        }

        /// <summary>
        /// Same file resolution as the overload above, but with an explicit sheet name and a
        /// caller-supplied fallback that is returned when the file cannot be found.
        /// </summary>
        public static string GetDataFromFile(string file, string sheetName, string dataColumn, string filterColumnName, string filter, string defaultValue = "")
        {
            if (!File.Exists(file))
            {
                //需要将文件名转换为绝对路径再试一次
                var templateFile = exportingTemplateFiles[Thread.CurrentThread.ManagedThreadId];
                var tmpDir = Path.GetDirectoryName(templateFile);
                var realFile = Path.Combine(tmpDir, file);
                if (!File.Exists(realFile))
                {
                    return defaultValue;
                }
                file = realFile;

            }
            HSSFWorkbook hssfworkbook = EnsureExcelCacheDataKey(file);
            return GetDataFromSheet(hssfworkbook, sheetName, dataColumn, filterColumnName, filter, defaultValue);
        }
        private static string GetDataFromSheet(HSSFWorkbook workBook, string sheetName, string dataColumn, string filterColumnName, string filter, string defaultValue = "")
        {
            ISheet sheet = null;
            // A null or empty sheet name selects the first sheet; a name that doesn't exist
            // returns the default value.
            if (string.IsNullOrEmpty(sheetName))
            {
                sheet = workBook.GetSheetAt(0);
            }
            else
            {
                sheet = workBook.GetSheet(sheetName);
            }
            if (sheet == null)
            {
                return defaultValue;
            }
            HSSFRow headRow = sheet.GetRow(0) as HSSFRow;
            if (headRow == null)
            {
                return defaultValue;
            }
            int filterColumnIndex = -1;
            int dataColumnIndex = -1;
            // Row 0 holds the column names, matched without regard to case. If a name appears
            // twice, the later column wins, because the loop keeps overwriting the index.
            for (int i = headRow.FirstCellNum; i < headRow.LastCellNum; i++)
            {


                if (string.Compare(headRow.GetCell(i).StringCellValue, filterColumnName, true) == 0)
                {
                    filterColumnIndex = i;
                }
                if (string.Compare(headRow.GetCell(i).StringCellValue, dataColumn, true) == 0)
                {
                    dataColumnIndex = i;
                }
            }
            // Both the filter column and the data column must exist in the header; otherwise the
            // default is returned without scanning any rows.
            if (filterColumnIndex == -1 || dataColumnIndex == -1)
            {
                return defaultValue;
            }
            // Rows are scanned from 1 downward, and the first row whose filter cell equals the
            // filter text, ignoring case, supplies the result. A numeric filter cell is compared
            // through its ToString form, so a cell holding 42 matches the filter "42".
            for (int i = 1; i <= sheet.LastRowNum; i++)
            {
                IRow dataRow = sheet.GetRow(i);
                if (dataRow == null)
                {
                    continue;
                }
                ICell dataCell = dataRow.GetCell(filterColumnIndex);
                if (dataCell == null)
                {
                    continue;
                }
                string cellData = string.Empty;
                if (dataCell.CellType == CellType.Numeric)
                {
                    var dcv = dataCell.NumericCellValue;
                    cellData = dcv.ToString();
                }
                else
                    cellData = dataCell.StringCellValue;
                if (string.Compare(cellData, filter, true) == 0)
                {
                    var cell = dataRow.GetCell(dataColumnIndex);
                    // A matching row with an empty data cell doesn't end the search; the scan
                    // moves on to later rows and returns the default only if none of them supplies
                    // a value.
                    if (cell != null)
                    {
                        if (cell.CellType == CellType.Numeric)
                        {
                            return cell.NumericCellValue.ToString();

                        }
                        return cell.StringCellValue;
                    }
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// 获取数据从模板相关的表格文件，如果模板没有，则在这里读取
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="dataColumn"></param>
        /// <param name="filterColumnName"></param>
        /// <param name="filter"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetDataFromSheet(string sheetName, string dataColumn, string filterColumnName, string filter, string defaultValue = "")
        {
            // Reads from the template file currently being exported on this thread, which lets
            // templates keep lookup tables in the template workbook itself. Without a prior Export
            // on this thread, this indexer throws.
            var templateFile = exportingTemplateFiles[Thread.CurrentThread.ManagedThreadId];

            if (!File.Exists(templateFile))
            {
                return defaultValue;
            }

            // The template workbook is cached under the same thread-plus-path key as companion
            // files, so repeated lookups during one export open it once.
            HSSFWorkbook hssfworkbook = EnsureExcelCacheDataKey(templateFile);
            return GetDataFromSheet(hssfworkbook, sheetName, dataColumn, filterColumnName, filter, defaultValue);

        }

    }
    /// <summary>
    /// 链接
    /// </summary>
    public class Hyperlink
    {
        /// <summary>
        /// Holds the link address text from the template's data cell and its link type.
        /// CompileColumns compiles the address into OwnTemplate, and Export renders it per data
        /// item.
        /// </summary>
        public Hyperlink(string hyperlinkTemplate, HyperlinkType linkType)
        {
            HyperLinkTemplate = hyperlinkTemplate;
            HyperlinkType = linkType;
        }
        public string HyperLinkTemplate { get; set; }

        /// <summary>
        /// Null until CompileColumns runs; Export calls Render on it for each item, so it must be
        /// compiled before export.
        /// </summary>
        public ITemplate<object> OwnTemplate { get; set; }

        public HyperlinkType HyperlinkType { get; set; }
    }
}
