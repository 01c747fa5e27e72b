/*
 * Parses a delimited text file into records with a single character-by-character state machine,
 * ReadRecords, which both public methods consume lazily. GetCsvHeadFromCsv takes only the first
 * yielded record as the header. ToDataTable2 turns that first record into columns and every later
 * record into a row.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 读取 CSV 文件（如淘宝助理导出的数据包）：分隔符为制表符或逗号，带引号的字段可含分隔符、换行与成对的引号；
    /// 表头前只有一个字段的行（如“version 1.00”）被跳过。编码按文件的 BOM，没有时为 UTF-8。
    /// </summary>
    public static class CSVHelper
    {
        /// <summary>
        /// 表头的各列名
        /// </summary>
        public static string[] GetCsvHeadFromCsv(string fileName)
        {
            return ReadRecords(fileName).FirstOrDefault() ?? new string[0];
        }

        /// <summary>
        /// 读为 DataTable：列为表头，其后每条记录一行（缺的字段为空，多出的字段舍去）
        /// </summary>
        public static DataTable ToDataTable2(string fileName)
        {
            var table = new DataTable();
            bool isHead = true;
            foreach (string[] record in ReadRecords(fileName))
            {
                if (isHead)
                {
                    foreach (string name in record)
                        table.Columns.Add(table.Columns.Contains(name) ? name + table.Columns.Count : name);
                    isHead = false;
                    continue;
                }
                DataRow row = table.NewRow();
                for (int i = 0; i < table.Columns.Count && i < record.Length; i++)
                    row[i] = record[i];
                table.Rows.Add(row);
            }
            return table;
        }

        private static IEnumerable<string[]> ReadRecords(string fileName)
        {
            string text;
            // The whole file is read into memory before parsing begins.
            using (var reader = new StreamReader(fileName, Encoding.UTF8, true))
                text = reader.ReadToEnd();
            char separator = '\0';
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, headFound = false;
            // The loop runs one step past the end and treats that position as a newline, so a last
            // line without a line break is still emitted.
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    // Inside quotes, a doubled quote becomes one literal quote and the second
                    // character is skipped; a single quote closes quoting, and separators and
                    // newlines stay in the field as text.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                    continue;
                }
                // The separator is set by the first tab or comma seen outside quotes; before the
                // header is found it is reset after every line, so each leading line chooses it
                // afresh.
                if (separator == '\0' && (c == '\t' || c == ','))
                    separator = c;
                // A quote opens quoted mode only at the start of a field; a quote later in a field
                // is kept as text.
                if (c == '"' && field.Length == 0)
                    quoted = true;
                else if (c == separator)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n')
                {
                    // TrimEnd drops the carriage return of a CRLF line ending, which can only sit
                    // at the end of the line's last field.
                    fields.Add(field.ToString().TrimEnd('\r'));
                    field.Clear();
                    // Before the header, lines with fewer than two fields are skipped, such as a
                    // lone "version 1.00"; after it, only a line made of one empty field, a blank
                    // line, is dropped.
                    bool skip = !headFound && fields.Count < 2;
                    if (!skip && (fields.Count > 1 || fields[0].Length > 0))
                    {
                        headFound = true;
                        yield return fields.ToArray();
                    }
                    fields.Clear();
                    if (!headFound)
                        separator = '\0';
                }
                else
                    field.Append(c);
            }
        }
    }
}
