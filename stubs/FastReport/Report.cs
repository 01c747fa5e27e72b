// Stand-in for FastReport .NET (not served here): loads and saves .frx templates, keeps the
// registered data and parameters, and lays the bands out row by row into prepared pages.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using FastReport.Data;
using FastReport.Preview;
using FastReport.Table;

namespace FastReport
{
    public class ReportInfo
    {
        public string Name { get; set; }
    }

    public class Dictionary
    {
        public Dictionary()
        {
            Connections = new List<DataConnectionBase>();
            Parameters = new Dictionary<string, object>();
            DataSources = new Dictionary<string, DataTable>();
        }

        public List<DataConnectionBase> Connections { get; private set; }

        public Dictionary<string, object> Parameters { get; private set; }

        public Dictionary<string, DataTable> DataSources { get; private set; }
    }

    public class Report : Base, IDisposable
    {
        public Report()
        {
            TypeName = "Report";
            ReportInfo = new ReportInfo();
            Dictionary = new Dictionary();
            PreparedPages = new List<PreparedPage>();
        }

        public string FileName { get; set; }

        public ReportInfo ReportInfo { get; private set; }

        public Dictionary Dictionary { get; private set; }

        public List<PreparedPage> PreparedPages { get; private set; }

        public void Load(string fileName)
        {
            LoadFromString(File.ReadAllText(fileName));
            FileName = fileName;
        }

        public void LoadFromString(string frx)
        {
            var doc = new XmlDocument();
            doc.LoadXml(frx);
            ChildObjects.Clear();
            Attributes.Clear();
            Dictionary.Connections.Clear();
            _dictionaryXml = null;
            var root = doc.DocumentElement;
            foreach (XmlAttribute a in root.Attributes)
            {
                if (a.Name == "ReportInfo.Name") ReportInfo.Name = a.Value;
                else ReadAttribute(a.Name, a.Value);
            }
            foreach (XmlNode n in root.ChildNodes)
            {
                var e = n as XmlElement;
                if (e == null) continue;
                if (e.Name == "Dictionary") ReadDictionary(e);
                else AddChild(ReadObject(e));
            }
        }

        private string _dictionaryXml;

        /// <summary>The dictionary is kept as written, so saving gives back its data sources and parameters.</summary>
        private void ReadDictionary(XmlElement e)
        {
            _dictionaryXml = e.OuterXml;
            foreach (XmlNode n in e.ChildNodes)
            {
                var c = n as XmlElement;
                if (c == null) continue;
                // A connection gets only its name. No connection string, tables or schema are
                // read, and InitSchema is never called. FastReport instead builds the typed
                // connection and its data sources from these attributes.
                if (c.Name.EndsWith("Connection"))
                    Dictionary.Connections.Add(new DataConnectionBase { Name = c.GetAttribute("Name") });
                else if (c.Name == "Parameter")
                    Dictionary.Parameters[c.GetAttribute("Name")] = c.GetAttribute("Value");
            }
        }

        private static Base CreateObject(string typeName)
        {
            switch (typeName)
            {
                case "ReportPage": return new ReportPage();
                case "TextObject": return new TextObject();
                case "DataBand": return new DataBand();
                case "TableObject": return new TableObject();
                case "TableColumn": return new TableColumn();
                case "TableRow": return new TableRow();
                case "TableCell": return new TableCell();
                // A type this stub does not know becomes a plain band or component that keeps its
                // attributes. Prepare lays out only texts and tables, so pictures, lines, shapes
                // and the like produce no output, unlike in FastReport.
                default:
                    return typeName.EndsWith("Band") || typeName.EndsWith("Header") || typeName.EndsWith("Footer")
                        ? new BandBase() : (Base)new ReportComponentBase();
            }
        }

        private static Base ReadObject(XmlElement e)
        {
            var obj = CreateObject(e.Name);
            obj.TypeName = e.Name;
            foreach (XmlAttribute a in e.Attributes)
                obj.ReadAttribute(a.Name, a.Value);
            foreach (XmlNode n in e.ChildNodes)
            {
                var c = n as XmlElement;
                if (c != null) obj.AddChild(ReadObject(c));
            }
            return obj;
        }

        public void Save(string fileName)
        {
            File.WriteAllText(fileName, SaveToString(), Encoding.UTF8);
            FileName = fileName;
        }

        public string SaveToString()
        {
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("Report");
                WriteAttributes(w);
                if (ReportInfo.Name != null) w.WriteAttributeString("ReportInfo.Name", ReportInfo.Name);
                // The dictionary is written back exactly as it was loaded. Data registered and
                // parameter values set afterwards do not reach the saved text, unlike FastReport,
                // which writes its dictionary from its current contents.
                if (_dictionaryXml != null)
                {
                    w.WriteRaw(_dictionaryXml);
                }
                foreach (var c in ChildObjects) WriteObject(w, c);
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        private static void WriteObject(XmlWriter w, Base obj)
        {
            w.WriteStartElement(obj.TypeName ?? obj.GetType().Name);
            obj.WriteAttributes(w);
            foreach (var c in obj.ChildObjects) WriteObject(w, c);
            w.WriteEndElement();
        }

        public void RegisterData(DataSet data)
        {
            foreach (DataTable t in data.Tables)
                RegisterData(t, t.TableName);
        }

        public void RegisterData(DataTable data, string name)
        {
            Dictionary.DataSources[name] = data;
        }

        public void SetParameterValue(string name, object value)
        {
            Dictionary.Parameters[name] = value;
        }

        /// <summary>
        /// Lays out each page's bands from the top: a data band once per row of its data source,
        /// any other band once; a band that does not fit starts a new page. [Table.Column] and
        /// [Parameter] in texts are replaced by their values.
        /// </summary>
        public void Prepare()
        {
            PreparedPages.Clear();
            foreach (var page in ChildObjects)
            {
                var rp = page as ReportPage;
                if (rp == null || !rp.Visible) continue;
                var width = (rp.Landscape ? rp.PaperHeight : rp.PaperWidth) * MillimeterToPixel;
                var height = (rp.Landscape ? rp.PaperWidth : rp.PaperHeight) * MillimeterToPixel;
                var bottom = height - rp.BottomMargin * MillimeterToPixel;
                var current = NewPage(width, height);
                var top = rp.TopMargin * MillimeterToPixel;
                // Bands are taken once each in the order they appear in the template, each at its
                // fixed Height. A page header or footer is therefore not repeated on the new pages
                // a page break starts, and bands do not grow with their text, unlike in
                // FastReport.
                foreach (var child in rp.ChildObjects)
                {
                    var band = child as BandBase;
                    if (band == null || !band.Visible) continue;
                    DataTable table = null;
                    var dataBand = band as DataBand;
                    if (dataBand != null && dataBand.DataSourceName != null)
                        Dictionary.DataSources.TryGetValue(dataBand.DataSourceName, out table);
                    // Rows are used in table order, with no filter or sort. A data band with no
                    // registered table prints once with a null row, so its column names stay as
                    // written.
                    var rows = table != null ? (IEnumerable<DataRow>)table.Rows.Cast() : new DataRow[] { null };
                    foreach (var row in rows)
                    {
                        if (top + band.Height > bottom && current.Objects.Count > 0)
                        {
                            current = NewPage(width, height);
                            top = rp.TopMargin * MillimeterToPixel;
                        }
                        var left = rp.LeftMargin * MillimeterToPixel;
                        LayOut(band, left, top, table != null ? dataBand.DataSourceName : null, row, current);
                        top += band.Height;
                    }
                }
            }
        }

        private PreparedPage NewPage(float width, float height)
        {
            var p = new PreparedPage { Width = width, Height = height };
            PreparedPages.Add(p);
            return p;
        }

        private void LayOut(Base parent, float left, float top, string tableName, DataRow row, PreparedPage page)
        {
            foreach (var child in parent.ChildObjects)
            {
                var c = child as ComponentBase;
                if (c == null || !c.Visible) continue;
                var table = c as TableObject;
                if (table != null)
                {
                    var y = top + table.Top;
                    foreach (var r in table.Rows)
                    {
                        var x = left + table.Left;
                        var cells = r.ChildObjects;
                        var columns = table.Columns;
                        // Cell i is placed under column i, and widths come only from the columns.
                        // Unlike FastReport, ColSpan and RowSpan are not honored, and extra cells
                        // or columns beyond the shorter list are dropped.
                        for (int i = 0; i < cells.Count && i < columns.Count; i++)
                        {
                            if (!columns[i].Visible) continue;
                            var cell = cells[i] as TextObject;
                            if (cell != null)
                                page.Objects.Add(new PreparedObject(x, y, columns[i].Width, r.Height, Expand(cell.Text, tableName, row)));
                            x += columns[i].Width;
                        }
                        y += r.Height;
                    }
                    continue;
                }
                var text = c as TextObject;
                if (text != null)
                    page.Objects.Add(new PreparedObject(left + c.Left, top + c.Top, c.Width, c.Height, Expand(text.Text, tableName, row)));
                else
                    LayOut(c, left + c.Left, top + c.Top, tableName, row, page);
            }
        }

        /// <summary>
        /// Unlike FastReport, which compiles the text in brackets as an expression, this stub only
        /// looks up a plain name. For example, "[Total]" becomes the parameter Total's value, while
        /// "[A + B]" stays as written because no parameter has that name.
        /// </summary>
        private static readonly Regex Expression = new Regex(@"\[([^\[\]]+)\]");

        /// <summary>Names that are neither a column of the current row nor a parameter stay as written.</summary>
        internal string Expand(string text, string tableName, DataRow row)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return Expression.Replace(text, m =>
            {
                var name = m.Groups[1].Value;
                object value;
                // A parameter is checked first, so a parameter named "Orders.Id" wins over the
                // column Id of the table Orders.
                if (Dictionary.Parameters.TryGetValue(name, out value)) return Convert.ToString(value);
                var dot = name.IndexOf('.');
                if (row != null && dot > 0 && name.Substring(0, dot) == tableName)
                {
                    var column = name.Substring(dot + 1);
                    if (row.Table.Columns.Contains(column)) return Convert.ToString(row[column]);
                }
                return m.Value;
            });
        }

        /// <summary>Report objects are measured in pixels at 96 per inch.</summary>
        internal const float MillimeterToPixel = 96f / 25.4f;

        /// <summary>Shows the prepared pages in a window of their own.</summary>
        public void ShowPrepared()
        {
            var window = new System.Windows.Window
            {
                Title = ReportInfo.Name,
                Width = 800,
                Height = 600,
                Content = new PreviewControl { Report = this }
            };
            window.ShowDialog();
        }

        /// <summary>Prints the prepared texts at their places on the given (or default) printer.</summary>
        public void PrintPrepared(PrinterSettings settings = null)
        {
            using (var doc = new PrintDocument())
            {
                if (settings != null) doc.PrinterSettings = settings;
                doc.DocumentName = ReportInfo.Name ?? FileName ?? "Report";
                var index = 0;
                doc.PrintPage += (s, e) =>
                {
                    e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Inch;
                    e.Graphics.PageScale = 1f / 96f;
                    // Every object is drawn in 9-point Arial black text within its rectangle,
                    // whatever its own font, color or borders, unlike FastReport's printing.
                    using (var font = new System.Drawing.Font("Arial", 9))
                    {
                        if (index < PreparedPages.Count)
                        {
                            foreach (var o in PreparedPages[index].Objects)
                                e.Graphics.DrawString(o.Text, font, System.Drawing.Brushes.Black,
                                    new System.Drawing.RectangleF(o.Left, o.Top, o.Width, o.Height));
                        }
                    }
                    index++;
                    e.HasMorePages = index < PreparedPages.Count;
                };
                doc.Print();
            }
        }

        /// <summary>
        /// Only the prepared pages and the registered tables are cleared. The loaded object tree
        /// and parameters stay, so this Report can still be prepared again.
        /// </summary>
        public void Dispose()
        {
            PreparedPages.Clear();
            Dictionary.DataSources.Clear();
        }
    }

    internal static class RowsExt
    {
        public static IEnumerable<DataRow> Cast(this DataRowCollection rows)
        {
            foreach (DataRow r in rows) yield return r;
        }
    }

    public class PreparedPage
    {
        public PreparedPage()
        {
            Objects = new List<PreparedObject>();
        }

        public float Width { get; set; }
        public float Height { get; set; }
        public List<PreparedObject> Objects { get; private set; }
    }

    public class PreparedObject
    {
        public PreparedObject(float left, float top, float width, float height, string text)
        {
            Left = left; Top = top; Width = width; Height = height; Text = text;
        }

        public float Left { get; private set; }
        public float Top { get; private set; }
        public float Width { get; private set; }
        public float Height { get; private set; }
        public string Text { get; private set; }
    }
}
