/*
 * Window hosting the template designer for one report that asks on close whether and how to save.
 * Bind remembers the report and whether it is a system report, then hands the report and its data
 * to the designer. Closing runs a ConfirmSave dialog: Save writes to the report's current file,
 * Save As asks for a new .frx path, and either one records the written path in TemplatePath and
 * closes with DialogResult true. Cancel closes with false, while dismissing the dialog, declining
 * the file picker or a failed save keeps the window open.
 */
using FastReport;
using FastReport.Table;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Controls.Print
{
    /// <summary>
    /// Interaction logic for ReportDesigner.xaml
    /// </summary>
    public partial class ReportDesigner : System.Windows.Window
    {
        bool _isSystem;
        Report _sourceReport;

        public ReportDesigner()
        {
            InitializeComponent();
        }

        public void Bind(Report report, DataSet dataSource, bool isSystem)
        {
            this._isSystem = isSystem;
            this._sourceReport = report;
            _sourceReport.SaveToString();

            designer.Initialize(_sourceReport, dataSource);
        }

        /// <summary>
        /// Set only after a successful save, so it stays null when the window closes without
        /// saving.
        /// </summary>
        public string TemplatePath { get; private set; }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            var savedlg = new ConfirmSave(!this._isSystem);
            savedlg.Owner = this;
            var r = savedlg.ShowDialog();

            if (r == true)
            {
                bool result = false;

                // Choosing Cancel in the dialog still lets the window close, with DialogResult
                // false.
                if (savedlg.Result == ConfirmSaveResult.Cancel)
                {
                    result = false;
                }
                else
                {
                    string fileName;
                    if (savedlg.Result == ConfirmSaveResult.Save)
                    {
                        fileName = _sourceReport.FileName;
                        designer.Save(fileName);
                        TemplatePath = fileName;
                        result = true;
                    }
                    else if (savedlg.Result == ConfirmSaveResult.SaveAs)
                    {
                        string initFile = _sourceReport.FileName;
                        // Suggests the current file name; if the user dismisses the file picker
                        // the close is cancelled and the designer stays open.
                        if (!InputFileName.GetFileName(this, out fileName, initFile))
                        {
                            e.Cancel = true;
                            savedlg = null;
                            return;
                        }
                        else
                        {
                            // Each kind of save failure is reported in a message box and the close
                            // is cancelled, so the user can try again.
                            try
                            {
                                designer.Save(fileName);
                                TemplatePath = fileName;
                                result = true;
                            }
                            catch (UnauthorizedAccessException)
                            {
                                MessageBox.Show(lang.UnauthorizedAccessException);
                                e.Cancel = true;
                                return;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(String.Format(lang.SavePrintTemplateFailFormat, ex.Message));
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }
                savedlg = null;
                DialogResult = result;
            }
            else
            {
                e.Cancel = true;
            }
            savedlg = null;
        }
    }
}
