using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.Excel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 选择导出 Excel 的列（及其顺序），并存为导出模板（模板目录下的 &lt;名称&gt;.xml，见 ExportTemplateEditor）。
    /// 调用者读 btSelect（"Save"：只存模板或取消；"SaveAndExport"：存好后导出）、addName（模板名）、
    /// isCoale（"True" 时合并同一订单的产品）和 Specification（导出产品规格）。
    /// </summary>
    public partial class ExportExcelDialog : BaseWindow
    {
        public const string SaveResult = "Save";
        public const string SaveAndExportResult = "SaveAndExport";

        private readonly ExportTemplateEditor _editor;
        private readonly bool _saveTemplate;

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
            _saveTemplate = onlyAdd;
            _editor = new ExportTemplateEditor(sheets, filter, fileName, enableDialogDefiniedPath);
            nameText.Text = _editor.Name ?? string.Empty;
            coaleCheck.IsChecked = _editor.IsCoale;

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
            sheetsControl.ItemsSource = _editor.Sheets;
        }

        public ShopType ShopType { get; private set; }

        private bool ApplyColumns()
        {
            var error = _editor.Apply();
            if (error != null)
            {
                MessageBoxHelper.ShowMessage(error);
                return false;
            }
            _editor.IsCoale = coaleCheck.IsChecked == true;
            isCoale = _editor.IsCoale ? "True" : "False";
            Specification = specificationCheck.IsChecked == true;
            return true;
        }

        private bool SaveTemplate()
        {
            var error = _editor.Save(nameText.Text);
            if (error != null)
            {
                MessageBoxHelper.ShowMessage(error);
                return false;
            }
            addName = _editor.Name;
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
            ((ExportSheetItem)((FrameworkElement)sender).Tag).SetAll(true);
        }

        private void SelectNone_Click(object sender, RoutedEventArgs e)
        {
            ((ExportSheetItem)((FrameworkElement)sender).Tag).SetAll(false);
        }

        private void MoveUp_Click(object sender, RoutedEventArgs e)
        {
            ((ExportSheetItem)((FrameworkElement)sender).Tag).Move(-1);
        }

        private void MoveDown_Click(object sender, RoutedEventArgs e)
        {
            ((ExportSheetItem)((FrameworkElement)sender).Tag).Move(1);
        }
    }
}
