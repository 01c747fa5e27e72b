using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Excel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 选择导出 Excel 的列（及其顺序），并存为导出模板（模板目录下的 &lt;名称&gt;.xml）。
    /// 调用者读 btSelect（"Save"：只存模板或取消；"SaveAndExport"：存好后导出）、addName（模板名）、
    /// isCoale（"True" 时合并同一订单的产品）和 Specification（导出产品规格）。
    /// </summary>
    public partial class ExportExcelDialog : BaseWindow
    {
        public const string SaveResult = "Save";
        public const string SaveAndExportResult = "SaveAndExport";

        /// <summary>
        /// 模板名中不能有的字符
        /// </summary>
        private static readonly string[] specialChar = { "|", "\\", "*", "\"", ":", "<", ">", "/", "?" };

        private readonly ExportSheet[] _sheets;
        private readonly SheetItem[] _items;
        private readonly string _directory;
        private readonly string _fileName;
        private readonly bool _saveTemplate;
        private readonly bool _mustBeNewName;

        public string btSelect = SaveResult;
        public string addName = string.Empty;
        public string isCoale = string.Empty;

        /// <summary>
        /// 是否导出产品规格（onlyDefined 时可选）
        /// </summary>
        public bool Specification = false;

        /// <summary>
        /// shopType: the platform exported; sheets: the sheets whose columns are chosen (changed in
        /// place); fileName: the template to open (without .xml), null for a new one; filter: the
        /// template folder; template: a tip shown above the columns; onlyAdd: the choice is saved as
        /// a named template (otherwise only exported); onlyDefined: offers the product
        /// specification option; enableDialogDefiniedPath: the template is saved under a new name
        /// (add or copy) and must not overwrite another template.
        /// </summary>
        public ExportExcelDialog(ShopType shopType, ExportSheet[] sheets, string fileName = null, string filter = "", string template = null,
            bool onlyAdd = true, bool onlyDefined = false, bool enableDialogDefiniedPath = false)
        {
            InitializeComponent();
            ShopType = shopType;
            _sheets = sheets ?? new ExportSheet[0];
            _directory = filter ?? string.Empty;
            _fileName = fileName;
            _saveTemplate = onlyAdd;
            _mustBeNewName = enableDialogDefiniedPath;

            if (!string.IsNullOrEmpty(fileName))
            {
                var file = TemplateFile(fileName);
                if (File.Exists(file))
                {
                    ExcelUtility.SetTemplate(_sheets, file);
                    coaleCheck.IsChecked = ReadIsCoale(file) == "True";
                }
                nameText.Text = _mustBeNewName ? fileName + "-副本" : fileName;
            }

            if (!string.IsNullOrWhiteSpace(template))
            {
                tipText.Text = template;
                tipText.Visibility = Visibility.Visible;
            }
            if (!_saveTemplate)
            {
                namePanel.Visibility = Visibility.Collapsed;
                saveButton.Visibility = Visibility.Collapsed;
            }
            if (onlyDefined)
            {
                specificationCheck.Visibility = Visibility.Visible;
            }

            _items = _sheets.Select(s => new SheetItem(s)).ToArray();
            sheetsControl.ItemsSource = _items;
        }

        public ShopType ShopType { get; private set; }

        /// <summary>
        /// 模板文件：模板目录下的 &lt;名称&gt;.xml
        /// </summary>
        private string TemplateFile(string name)
        {
            return Path.Combine(_directory, name + ".xml");
        }

        /// <summary>
        /// 模板根元素上记下的 IsCoale（没有时为空）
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
        /// 检查模板名：不空、没有非法字符、（新建或复制时）不与已有模板同名。返回错误，没有时为 null。
        /// </summary>
        public static string CheckName(string name, string directory, string originalName, bool mustBeNewName)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "请输入模板名称";
            }
            if (specialChar.Any(name.Contains))
            {
                return "模板名称不能包含以下字符：" + string.Join(" ", specialChar);
            }
            bool sameAsOriginal = !mustBeNewName && string.Equals(name, originalName, StringComparison.OrdinalIgnoreCase);
            if (!sameAsOriginal && File.Exists(Path.Combine(directory ?? string.Empty, name + ".xml")))
            {
                return "模板名称已存在";
            }
            return null;
        }

        /// <summary>
        /// 把各表的选择（顺序与选中）写回表上；一列也没选时提示并返回 false
        /// </summary>
        private bool ApplyColumns()
        {
            foreach (var item in _items)
            {
                item.Apply();
            }
            if (!_sheets.Any(s => s.SelectedColumns.Length > 0))
            {
                MessageBoxHelper.ShowMessage("请至少选择一列");
                return false;
            }
            isCoale = coaleCheck.IsChecked == true ? "True" : "False";
            Specification = specificationCheck.IsChecked == true;
            return true;
        }

        /// <summary>
        /// 存为模板（覆盖同名文件；改名编辑时删去原文件）
        /// </summary>
        private bool SaveTemplate()
        {
            var name = nameText.Text.Trim();
            var error = CheckName(name, _directory, _fileName, _mustBeNewName);
            if (error != null)
            {
                MessageBoxHelper.ShowMessage(error);
                return false;
            }
            var file = TemplateFile(name);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.Delete(file);
            ExcelUtility.SetTemplate(_sheets, file);
            var document = XDocument.Load(file);
            document.Root.SetAttributeValue("IsCoale", isCoale);
            document.Save(file);
            if (!_mustBeNewName && !string.IsNullOrEmpty(_fileName) && !string.Equals(name, _fileName, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(TemplateFile(_fileName));
            }
            addName = name;
            return true;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (ApplyColumns() && SaveTemplate())
            {
                btSelect = SaveResult;
                DialogResult = true;
            }
        }

        private void SaveAndExport_Click(object sender, RoutedEventArgs e)
        {
            if (!ApplyColumns())
            {
                return;
            }
            if (_saveTemplate && !SaveTemplate())
            {
                return;
            }
            btSelect = SaveAndExportResult;
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            addName = string.Empty;
            btSelect = SaveResult;
            DialogResult = false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            ((SheetItem)((FrameworkElement)sender).Tag).SetAll(true);
        }

        private void SelectNone_Click(object sender, RoutedEventArgs e)
        {
            ((SheetItem)((FrameworkElement)sender).Tag).SetAll(false);
        }

        private void MoveUp_Click(object sender, RoutedEventArgs e)
        {
            ((SheetItem)((FrameworkElement)sender).Tag).Move(-1);
        }

        private void MoveDown_Click(object sender, RoutedEventArgs e)
        {
            ((SheetItem)((FrameworkElement)sender).Tag).Move(1);
        }

        /// <summary>
        /// 一张表的列（可勾选、可排序）；Apply 把顺序与勾选写回表
        /// </summary>
        public class SheetItem : PropertyChangedObject
        {
            private readonly ExportSheet _sheet;
            private ColumnItem _selectedColumn;

            public SheetItem(ExportSheet sheet)
            {
                _sheet = sheet;
                Columns = new ObservableCollection<ColumnItem>(sheet.Columns.Select(c => new ColumnItem(c)));
            }

            public string Title
            {
                get { return DisplayHelper.GetDisplayName(_sheet.DataSouece); }
            }

            public ObservableCollection<ColumnItem> Columns { get; private set; }

            public ColumnItem SelectedColumn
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
            /// 把选中的列上移（-1）或下移（1）一位；已在头尾时不动
            /// </summary>
            public void Move(int offset)
            {
                if (_selectedColumn == null)
                {
                    return;
                }
                int index = Columns.IndexOf(_selectedColumn);
                int target = index + offset;
                if (target >= 0 && target < Columns.Count)
                {
                    Columns.Move(index, target);
                }
            }

            public void Apply()
            {
                _sheet.Columns = Columns.Select(c => c.Column).ToArray();
            }
        }

        public class ColumnItem : PropertyChangedObject
        {
            public ColumnItem(ExportColumn column)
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
}
