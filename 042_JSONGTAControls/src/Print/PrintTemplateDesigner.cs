/*
 * Customises FastReport's standard designer for editing print templates against data from a
 * DataSet. Initialize attaches the report, registers each table, makes the data connection rebuild
 * its schema from the same tables, and then builds the menu. Building the menu saves the report to
 * the designer's working file and adds one button per template file found in two fixed folders,
 * each loading its file when clicked. Save writes the report and asks for a file name when none is
 * given.
 */
using FastReport;
using FastReport.Data;
using FastReport.Design.StandardDesigner;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace JSON.GTA.Controls.Print
{
    /// <summary>
    /// Interaction logic for PrintTemplateDesigner.xaml
    /// </summary>
    public partial class PrintTemplateDesigner : FastReport.Design.StandardDesigner.Designer
    {
        /// <summary>
        /// Folder names, relative to DesignerUtils.TemplatePath, that are searched for .frx
        /// templates.
        /// </summary>
        private readonly string[] _defaultTemplatesFolder = new string[] { "PredefinedReports", "CommonPartPrintTemplates" };
        public PrintTemplateDesigner()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void InitMenu()
        {
            var oldReport = this.Preview.Report;
            oldReport.FileName = "Print.frx";

            this.Preview.Report.Save(DesignerUtils.DesignerFile);

            InitMainMenu();

            var tabFile = recentFiles.Parent as FastReport.Design.StandardDesigner.DesignerRibbonTab;
            if (tabFile != null)
            {
                //GTA template files
                var files0 = System.IO.Directory.GetFiles(System.IO.Path.Combine(DesignerUtils.TemplatePath, _defaultTemplatesFolder[0]), "*.frx");
                var files1 = System.IO.Directory.GetFiles(System.IO.Path.Combine(DesignerUtils.TemplatePath, _defaultTemplatesFolder[1]), "*.frx");
                // Templates from the first folder come before those from the second, and each
                // folder is searched without its subfolders.
                var files = new[] { files0, files1 }.SelectMany(l => l).ToArray();
                foreach (var file in files)
                {
                    var btn = new DesignerRibbonApplicationMenuButton();
                    btn.Image = mainButton.Image;
                    btn.Text = System.IO.Path.GetFileNameWithoutExtension(file);
                    // Each iteration's file variable is captured separately, so each button loads
                    // its own template.
                    btn.Click += (s, e) =>
                    {
                        Load(file);
                    };
                    tabFile.Groups[0].Items.Add(btn);
                }
            }
        }

        #region IDesignerPlugin Members

        public void Initialize(Report report, DataSet dataSource)
        {
            this.Preview.Report = report;

            foreach (DataTable table in dataSource.Tables)
            {
                this.Preview.Report.RegisterData(table, table.TableName);
            }

            // Relies on the registration above having created a connection at index 0. The
            // replacement schema builder clears the connection's tables and adds one
            // TableDataSource per DataTable, named and aliased by the table name.
            this.Preview.Report.Dictionary.Connections[0].InitSchema = (c) =>
            {
                c.Clear();
                foreach (DataTable table in dataSource.Tables)
                {
                    var tc = new TableDataSource();
                    tc.TableName = table.TableName;
                    tc.DataSource = dataSource.Tables[table.TableName];
                    tc.Name = tc.TableName;
                    tc.Alias = tc.TableName;
                    c.Add(tc);
                }
            };

            // Runs last because it saves the report, which by then has its data registered.
            this.InitMenu();
        }

        public void Save(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                this.saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow.GetIWin32Window());
                fileName = this.saveFileDialog.FileName;
            }
            SaveReport(fileName);
            // Cleared so the designer no longer treats the report as having unsaved changes.
            this.Modified = false;
        }

        #endregion
    }
}
