/*
 * Lists the export template files in one directory and lets the user delete, rename, copy, edit or
 * add them, or open their folder. loadTemplate reads the top level of _directory for *.xml files
 * and wraps each in an ExcelTemplateInfo. It then replaces AllReportTemplates, which raises
 * PropertyChanged so the bound list refreshes. Each action that changes files calls loadTemplate
 * again. A template can have sibling files with the same base name and the extensions .config,
 * .abs and .ini, which delete and rename handle too. Copy and edit open ExportExcelDialog or
 * ExcelManage, depending on IsNew. A child result other than "Save" is copied into btSelect and
 * isCoale and this window closes, so callers read those fields after it closes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;

using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Controls;
using System.Collections.Generic;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.ControlLibrary.Excel;
using System.Windows.Controls;
using System.Windows.Data;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    public partial class ExprotExcelTemplateView : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Extensions of the sibling files that share a template's base name; delete and rename
        /// also handle a ".ini" sibling that is written inline.
        /// </summary>
        private const string ConfigExtension = ".config";
        private const string ConfigProduct = ".abs";
        private string _directory;
        private string _format;
        private ExportSheet[] _sheets;
        private ShopType _shop;
        /// <summary>
        /// True sends Copy_Click and Edit_Click to ExcelManage; false sends them to
        /// ExportExcelDialog.
        /// </summary>
        private bool IsNew;

        #region IPropertyChanged

        /// <summary>
        /// NonSerialized can mark only fields, so the event uses explicit add and remove accessors
        /// over this marked delegate field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Skips raising when nothing has subscribed.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Both fields stay empty until a child dialog ends with something other than "Save"; they
        /// are copied just before this window closes, so callers read them after it closes.
        /// </summary>
        public string btSelect = string.Empty;
        public string isCoale = string.Empty;

        /// <summary>
        /// sheets goes to the child dialogs and to ExcelUtility.SetTemplate; passing isAdd false
        /// sets gridRow to zero height, hiding it.
        /// </summary>
        public ExprotExcelTemplateView(ShopType shop, string directory, string format = "*.xls", ExportSheet[] sheets = null, bool isAdd = true, bool isNew = false)
        {
            _directory = directory;
            _format = format;
            _sheets = sheets;
            _shop = shop;
            IsNew = isNew;
            InitializeComponent();
            loadTemplate();
            // The list is loaded before DataContext is set; the bindings read AllReportTemplates
            // once DataContext is assigned, so the first list still appears.
            this.DataContext = this;
            if (!isAdd)
            {
                gridRow.Height = new GridLength(0);
            }
        }

        ObservableCollection<ExcelTemplateInfo> _allTemplates;
        public ObservableCollection<ExcelTemplateInfo> AllReportTemplates
        {
            get { return _allTemplates; }
            set
            {
                // This is a reference check, and loadTemplate always builds a new collection, so
                // every reload raises PropertyChanged.
                if (_allTemplates != value)
                {
                    _allTemplates = value;
                    this.OnPropertyChanged("AllReportTemplates");
                }
            }
        }

        private void loadTemplate()
        {
            var path = _directory;
            // If the directory is missing, AllReportTemplates keeps its old value, which is null
            // on the first load.
            if (Directory.Exists(path))
            {
                var d = new DirectoryInfo(path);
                var files = d.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
                IList<ExcelTemplateInfo> list = new List<ExcelTemplateInfo>();
                foreach (var item in files)
                {
                    // The shop type comes from AppContext.CurrentShop, not from _shop, and the
                    // write time is stored as text in the current culture's format.
                    list.Add(new ExcelTemplateInfo(item.FullName, (int)AppContext.CurrentShop.ShopType, item.LastWriteTime.ToString()));
                }
                AllReportTemplates = new ObservableCollection<ExcelTemplateInfo>(list);
            }
        }

        private void Delete_Click(Object sender, RoutedEventArgs e)
        {
            // sender is the row's button; its DataContext is the ExcelTemplateInfo of that row,
            // reached through dynamic whatever the control type is.
            var template = ((dynamic)sender).DataContext as ExcelTemplateInfo;

            if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmDeletePrintTemplateFormat, template.TemplateName)))
            {
                // File.Delete does not throw for a file that is absent, so a missing sibling is
                // fine; the template file itself is deleted last.
                File.Delete(Path.ChangeExtension(template.TemplateFile, ConfigExtension));
                File.Delete(Path.ChangeExtension(template.TemplateFile, ConfigProduct));
                File.Delete(Path.ChangeExtension(template.TemplateFile, ".ini"));
                File.Delete(template.TemplateFile);
                loadTemplate();
            }
        }

        private void Rename_Click(Object sender, RoutedEventArgs e)
        {
            var template = ((dynamic)sender).DataContext as ExcelTemplateInfo;
            String targetFile;
            // Returns true with the chosen path in targetFile; on false nothing is moved.
            if (JSON.GTA.Controls.Print.InputFileName.GetFileName(this, out targetFile, template.TemplateFile, true))
            {
                try
                {
                    // The template file moves first, and each sibling moves only if it exists:
                    // renaming Sales.xml to Totals.xml moves Sales.config to Totals.config. If a
                    // move throws, the files already moved stay moved and the reload is skipped.
                    var configFileName = Path.ChangeExtension(template.TemplateFile, ConfigExtension);
                    File.Move(template.TemplateFile, targetFile);
                    if (File.Exists(configFileName))
                    {
                        var targetConfigFileName = Path.ChangeExtension(targetFile, ConfigExtension);
                        File.Move(configFileName, targetConfigFileName);
                    }
                    configFileName = Path.ChangeExtension(template.TemplateFile, ".ini");
                    if (File.Exists(configFileName))
                    {
                        var targetConfigFileName = Path.ChangeExtension(targetFile, ".ini");
                        File.Move(configFileName, targetConfigFileName);
                    }
                    configFileName = Path.ChangeExtension(template.TemplateFile, ConfigProduct);
                    if (File.Exists(configFileName))
                    {
                        var targetConfigFileName = Path.ChangeExtension(targetFile, ConfigProduct);
                        File.Move(configFileName, targetConfigFileName);
                    }

                    loadTemplate();
                }
                catch (ArgumentOutOfRangeException)
                {
                    MessageBoxHelper.ShowMessage(lang.InvalidPrintTemplate);
                }
                catch (FileNotFoundException)
                {
                    MessageBoxHelper.ShowMessage(lang.FileNotFoundException);
                }
                catch (PathTooLongException)
                {
                    MessageBoxHelper.ShowMessage(lang.PathTooLongException);
                }
                catch (IOException)
                {
                    // This catch comes after FileNotFoundException and PathTooLongException
                    // because both derive from IOException and must be caught first.
                    MessageBoxHelper.ShowMessage(lang.InvalidFileName);
                }
                catch (UnauthorizedAccessException)
                {
                    MessageBoxHelper.ShowMessage(lang.UnauthorizedAccessException);
                }
            }
        }



        private void Copy_Click(Object sender, RoutedEventArgs e)
        {
            var template = ((dynamic)sender).DataContext as ExcelTemplateInfo;
            if (Path.GetExtension(template.TemplateFile) == ".xml")
            {
                if (!IsNew)
                {
                    // The directory is TemplateFile with "\" plus its file name removed, so
                    // C:\T\Sales.xml gives C:\T; the last argument is true here and false in
                    // Edit_Click.
                    ExportExcelDialog dialog = new ExportExcelDialog(_shop, _sheets, template.TemplateName, template.TemplateFile.Replace("\\" + Path.GetFileName(template.TemplateFile), ""), null, true, false, true);
                    dialog.ShowDialog();
                    // "Save" keeps this window open and reloads the list; any other answer passes
                    // btSelect and isCoale up and closes this window.
                    if (dialog.btSelect == "Save")
                    {
                        this.loadTemplate();
                    }
                    else
                    {
                        this.btSelect = dialog.btSelect;
                        this.isCoale = dialog.isCoale;
                        this.Close();
                    }
                }
                else
                {
                    ExcelManage manage = new ExcelManage(_shop, _sheets, template.TemplateName, template.TemplateFile.Replace("\\" + Path.GetFileName(template.TemplateFile), ""), true);
                    manage.ShowDialog();
                    if (manage.btSelect == "Save")
                    {
                        this.loadTemplate();
                    }
                    else
                    {
                        this.btSelect = manage.btSelect;
                        this.isCoale = manage.isCoale;
                        this.Close();
                    }
                }
            }
            else if (Path.GetExtension(template.TemplateFile) == ".xls")
            {
                // Files with the .xls extension are not edited here; the file opens through
                // ProcessHelper.
                ProcessHelper.OpenUri(template.TemplateFile);
            }
        }

        private void OpenFolder_Click(Object sender, RoutedEventArgs e)
        {
            var template = ((dynamic)sender).DataContext as ExcelTemplateInfo;
            ProcessHelper.OpenDirectory(Path.GetDirectoryName(template.TemplateFile));
        }

        private void CollectionViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            // Rows whose TemplateName equals ExcelTemplateInfo.EmptyName are hidden from the view;
            // each item is treated as an ExcelTemplateInfo.
            e.Accepted = (e.Item as ExcelTemplateInfo).TemplateName != ExcelTemplateInfo.EmptyName;
        }

        private void Edit_Click(Object sender, RoutedEventArgs e)
        {
            var template = ((dynamic)sender).DataContext as ExcelTemplateInfo;
            if (Path.GetExtension(template.TemplateFile) == ".xml")
            {
                if (!IsNew)
                {
                    // Same flow as Copy_Click; only the last argument here, and the ExcelManage
                    // flag below, are false.
                    ExportExcelDialog dialog = new ExportExcelDialog(_shop, _sheets, template.TemplateName, template.TemplateFile.Replace("\\" + Path.GetFileName(template.TemplateFile), ""), null, true, false, false);
                    dialog.ShowDialog();
                    if (dialog.btSelect == "Save")
                    {
                        this.loadTemplate();
                    }
                    else
                    {
                        this.btSelect = dialog.btSelect;
                        this.isCoale = dialog.isCoale;
                        this.Close();
                    }
                }
                else
                {
                    ExcelManage manage = new ExcelManage(_shop, _sheets, template.TemplateName, template.TemplateFile.Replace("\\" + Path.GetFileName(template.TemplateFile), ""), false);
                    manage.ShowDialog();
                    if (manage.btSelect == "Save")
                    {
                        this.loadTemplate();
                    }
                    else
                    {
                        this.btSelect = manage.btSelect;
                        this.isCoale = manage.isCoale;
                        this.Close();
                    }
                }
            }
            else if (Path.GetExtension(template.TemplateFile) == ".xls")
            {
                ProcessHelper.OpenUri(template.TemplateFile);
            }
        }

        private void Add_Click(Object sender, RoutedEventArgs e)
        {
            ExportExcelDialog dialog = new ExportExcelDialog(_shop, _sheets, null, _directory, null, true, false, true);
            dialog.ShowDialog();
            // A cancelled dialog also answers "Save", with no name: nothing is written then.
            if (dialog.btSelect == "Save" && !string.IsNullOrEmpty(dialog.addName))
            {
                // The template is written here from _sheets, not by the dialog: an addName of
                // "Daily" gives Daily.xml inside _directory.
                var path = Path.Combine(_directory, dialog.addName + ".xml");
                ExcelUtility.SetTemplate(_sheets, path);
                loadTemplate();
            }
        }
    }
}
