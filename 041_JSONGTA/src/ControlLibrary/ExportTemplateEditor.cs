using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JSON.GTA.Excel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// The choice behind ExportExcelDialog: which columns of each sheet are exported and in what
    /// order, kept as a named export template (&lt;name&gt;.xml in the template folder, written by
    /// ExcelUtility.SetTemplate, with the "merge an order's products" choice as the root's IsCoale
    /// attribute, which the order exports read back).
    /// </summary>
    public class ExportTemplateEditor
    {
        /// <summary>
        /// 模板名中不能有的字符
        /// </summary>
        public static readonly string[] SpecialChars = { "|", "\\", "*", "\"", ":", "<", ">", "/", "?" };

        private readonly ExportSheet[] _sheets;

        /// <summary>
        /// fileName: the template to open (without .xml), null for a new one; mustBeNewName: the
        /// choice is saved under a name no other template has (add or copy), otherwise it may
        /// overwrite the template opened.
        /// </summary>
        public ExportTemplateEditor(ExportSheet[] sheets, string directory, string fileName, bool mustBeNewName)
        {
            _sheets = sheets ?? new ExportSheet[0];
            Directory = directory ?? string.Empty;
            OriginalName = fileName;
            MustBeNewName = mustBeNewName;

            if (!string.IsNullOrEmpty(fileName))
            {
                var file = TemplateFile(fileName);
                if (File.Exists(file))
                {
                    ExcelUtility.SetTemplate(_sheets, file);
                    IsCoale = ReadIsCoale(file) == "True";
                }
                Name = mustBeNewName ? fileName + "-副本" : fileName;
            }
            Sheets = _sheets.Select(s => new ExportSheetItem(s)).ToArray();
        }

        public string Directory { get; private set; }

        public string OriginalName { get; private set; }

        public bool MustBeNewName { get; private set; }

        /// <summary>
        /// The name offered for saving: the template's own, or "&lt;name&gt;-副本" for a copy.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 合并同一订单的产品
        /// </summary>
        public bool IsCoale { get; set; }

        public ExportSheetItem[] Sheets { get; private set; }

        public string TemplateFile(string name)
        {
            return Path.Combine(Directory, name + ".xml");
        }

        /// <summary>
        /// The root's IsCoale attribute of a template file ("True"/"False"); empty when missing or
        /// the file can't be read.
        /// </summary>
        public static string ReadIsCoale(string file)
        {
            try
            {
                var root = XDocument.Load(file).Root;
                var attribute = root != null ? root.Attribute("IsCoale") : null;
                return attribute != null ? attribute.Value : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The error of a template name, or null when it can be saved: not empty, none of
        /// SpecialChars, and no other template of that name (the opened one may keep its name
        /// unless mustBeNewName).
        /// </summary>
        public static string CheckName(string name, string directory, string originalName, bool mustBeNewName)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "请输入模板名称";
            }
            if (SpecialChars.Any(name.Contains))
            {
                return "模板名称不能包含以下字符：" + string.Join(" ", SpecialChars);
            }
            bool sameAsOriginal = !mustBeNewName && string.Equals(name, originalName, StringComparison.OrdinalIgnoreCase);
            if (!sameAsOriginal && File.Exists(Path.Combine(directory ?? string.Empty, name + ".xml")))
            {
                return "模板名称已存在";
            }
            return null;
        }

        /// <summary>
        /// Writes the order and ticks back onto the sheets. Returns the error when no sheet has a
        /// column ticked, else null.
        /// </summary>
        public string Apply()
        {
            foreach (var sheet in Sheets)
            {
                sheet.Apply();
            }
            if (!_sheets.Any(s => s.SelectedColumns.Length > 0))
            {
                return "请至少选择一列";
            }
            return null;
        }

        /// <summary>
        /// Saves the applied choice as template "name" (replacing a file of that name; an edited
        /// template saved under a new name leaves no file under its old one). Returns the error,
        /// or null once saved.
        /// </summary>
        public string Save(string name)
        {
            name = (name ?? string.Empty).Trim();
            var error = CheckName(name, Directory, OriginalName, MustBeNewName);
            if (error != null)
            {
                return error;
            }
            var file = TemplateFile(name);
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.Delete(file);
            ExcelUtility.SetTemplate(_sheets, file);
            var document = XDocument.Load(file);
            document.Root.SetAttributeValue("IsCoale", IsCoale ? "True" : "False");
            document.Save(file);
            if (!MustBeNewName && !string.IsNullOrEmpty(OriginalName) && !string.Equals(name, OriginalName, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(TemplateFile(OriginalName));
            }
            Name = name;
            return null;
        }
    }

    /// <summary>
    /// One sheet's columns, tickable and in order; Apply writes them back onto the sheet.
    /// </summary>
    public class ExportSheetItem : PropertyChangedObject
    {
        private readonly ExportSheet _sheet;
        private ExportColumnItem _selectedColumn;

        public ExportSheetItem(ExportSheet sheet)
        {
            _sheet = sheet;
            Columns = new ObservableCollection<ExportColumnItem>(sheet.Columns.Select(c => new ExportColumnItem(c)));
        }

        public string Title
        {
            get { return DisplayHelper.GetDisplayName(_sheet.DataSouece); }
        }

        public ObservableCollection<ExportColumnItem> Columns { get; private set; }

        public ExportColumnItem SelectedColumn
        {
            get { return _selectedColumn; }
            set
            {
                _selectedColumn = value;
                OnPropertyChanged("SelectedColumn");
            }
        }

        public void SetAll(bool isSelected)
        {
            foreach (var column in Columns)
            {
                column.IsSelected = isSelected;
            }
        }

        /// <summary>
        /// Moves the selected column up (-1) or down (1) one place; nothing at either end.
        /// </summary>
        public void Move(int offset)
        {
            if (_selectedColumn == null)
            {
                return;
            }
            int index = Columns.IndexOf(_selectedColumn);
            int target = index + offset;
            if (index >= 0 && target >= 0 && target < Columns.Count)
            {
                Columns.Move(index, target);
            }
        }

        public void Apply()
        {
            _sheet.Columns = Columns.Select(c => c.Column).ToArray();
        }
    }

    public class ExportColumnItem : PropertyChangedObject
    {
        public ExportColumnItem(ExportColumn column)
        {
            Column = column;
        }

        public ExportColumn Column { get; private set; }

        public string Title
        {
            get { return Column.Title; }
        }

        public bool IsSelected
        {
            get { return Column.IsSelected; }
            set
            {
                if (Column.IsSelected != value)
                {
                    Column.IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
    }
}
