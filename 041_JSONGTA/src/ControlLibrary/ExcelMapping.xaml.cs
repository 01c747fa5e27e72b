/*
 * Lets the user map each target field to a column of an Excel sheet and remembers those mappings.
 * GetDataTable reads the first sheet of a workbook into a string DataTable whose columns are named
 * by position, and returns the header titles as ExcelColumn items led by a placeholder. The
 * window's view model holds the fields, the columns and the names of saved mappings. When the
 * window opens, the view model restores the last mapping from an XML file keyed by header title.
 * OK writes that mapping back once every mandatory field has a column. Named mappings are also
 * kept as JSON files in a folder per setting name; choosing a name in the combo box loads one and
 * the hyperlink deletes one.
 */
using JSON.GTA.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using System.IO;
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ExcelMapping.xaml 的交互逻辑
    /// </summary>
    public partial class ExcelMapping : BaseWindow
    {
        #region 字段
        /// <summary>
        /// Created once in the public constructor and also set as the DataContext, so the handlers
        /// and the window work on the same Fields, ExcelColumns and ModelNames.
        /// </summary>
        readonly ViewModel _viewModel;

        /// <summary>
        /// Names both the folder that holds named JSON mappings and, with ".xml" added, the file of
        /// the last confirmed mapping.
        /// </summary>
        readonly string settingName;
        #endregion

        #region 构造函数
        /// <summary>
        /// Private, so every window goes through the public constructor, which chains here to load
        /// the XAML before the view model is set.
        /// </summary>
        ExcelMapping()
        {
            InitializeComponent();
        }

        /// <summary>
        /// settingName must be non-blank, because the view model throws otherwise. The view model
        /// wraps the Field objects of the given array, so the caller sees the chosen columns on its
        /// own instances after DialogResult is true.
        /// </summary>
        public ExcelMapping(string settingName, Field[] fields, ExcelColumn[] excelColumns)
            : this()
        {
            this.settingName = settingName;
            this.DataContext = this._viewModel = new ViewModel(settingName, fields, excelColumns);
        }
        #endregion

        #region 逻辑代码
        /// <summary>
        /// Stops at the first field whose Error is non-empty, which means a mandatory field is
        /// still on the placeholder, and names that field by its Title. Only when every field
        /// passes is the XML mapping saved and the dialog closed with true.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            foreach (Field field in this._viewModel.Fields)
            {
                if (!string.IsNullOrWhiteSpace(field.Error))
                {
                    MessageBoxHelper.ShowMessage(string.Format("请选择<B>{0}</B>的对应列", field.Title));
                    return;
                }
            }

            this._viewModel.SaveSetting();
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Returns the data rows of the first sheet found and, through excelColumns, the header
        /// titles the user maps fields to.
        /// </summary>
        public static DataTable GetDataTable(string fileName, out ExcelColumn[] excelColumns)
        {
            HSSFWorkbook wb = ExcelHelper.ReadTemplateWorkbook(fileName);
            // Only the first sheet that GetSheetAt returns non-null is read, because that sheet
            // either returns a table or throws, so later sheets are never reached.
            for (int iSheet = 0; iSheet <= wb.NumberOfSheets; iSheet++)
            {
                ISheet sheet = wb.GetSheetAt(iSheet);
                if (null != sheet)
                {
                    List<ExcelColumn> columns = new List<ExcelColumn>();
                    IRow headerRow = sheet.GetRow(0);
                    if (null != headerRow)
                    {
                        using (DataTable dt = new DataTable("importTable"))
                        {
                            // Row 0 is the header. Each position c gives an ExcelColumn with Index
                            // c and the header text as Title, and a string DataColumn named c, so
                            // DataTable column j and ExcelColumn Index j refer to the same sheet
                            // column.
                            for (int c = 0; c <= headerRow.LastCellNum; c++)
                            {
                                columns.Add(new ExcelColumn(c, GetCellValue(headerRow.GetCell(c))));

                                DataColumn column = new DataColumn(c.ToString(), typeof(string));
                                dt.Columns.Add(column);
                            }

                            // Data starts at row 1. Rows that are null or hold only blank cells
                            // are skipped, so the table can have fewer rows than the sheet, and
                            // missing cells become null.
                            for (int i = 1; i <= sheet.LastRowNum; i++)
                            {
                                IRow irow = sheet.GetRow(i);
                                if (IsEmptyRow(irow))
                                    continue;
                                DataRow dataRow = dt.NewRow();
                                for (int j = 0; j < columns.Count; j++)
                                {
                                    dataRow[j] = GetCellValue(irow.GetCell(j));
                                }
                                dt.Rows.Add(dataRow);
                            }

                            // The placeholder is inserted after the loops so it does not shift the
                            // DataColumn positions: excelColumns[0] is ExcelColumn.Empty and
                            // excelColumns[k+1].Index is k.
                            columns.Insert(0, ExcelColumn.Empty);
                            excelColumns = columns.ToArray();
                            return dt;
                        }
                    }
                    // Reached when the chosen sheet has no row 0.
                    throw new Exception("第一个Sheet中不包含任何数据");
                }
            }
            // Reached when no sheet was found at all.
            throw new Exception("Excel电子表格中不包含任何数据");
        }

        /// <summary>
        /// Renders a cell as text by its type: booleans as "True" or "False", numbers through
        /// double.ToString in the current culture, and error cells as their error code number.
        /// Every other type, including formulas and blanks, falls through to StringCellValue, and a
        /// null cell gives null.
        /// </summary>
        private static string GetCellValue(ICell cell)
        {
            if (null != cell)
            {
                switch (cell.CellType)
                {
                    case CellType.Boolean:
                        return cell.BooleanCellValue.ToString();
                    case CellType.Error:
                        return cell.ErrorCellValue.ToString();
                    case CellType.Numeric:
                        return cell.NumericCellValue.ToString();
                    case CellType.String:
                    default:
                        return cell.StringCellValue;
                }
            }
            return null;
        }

        /// <summary>
        /// A null row counts as empty; otherwise the row is empty only if every cell it enumerates
        /// gives null or whitespace text.
        /// </summary>
        private static bool IsEmptyRow(IRow rows)
        {
            if (null != rows)
            {
                foreach (ICell cell in rows)
                {
                    if (!string.IsNullOrWhiteSpace(GetCellValue(cell)))
                        return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Opens the naming dialog, handing it SaveModels as its callback and a list copy of the
        /// current mapping names.
        /// </summary>
        private void SavaConfig_Click(object sender, RoutedEventArgs e)
        {
            SavaCorrespondingRelations savaCorrespondingRelations = new SavaCorrespondingRelations(new SavaCorrespondingRelations.DelSava(this.SaveModels), this._viewModel.ModelNames.ToList());
            savaCorrespondingRelations.ShowDialog();

        }

        /// <summary>
        /// Writes the current mapping as UTF-8 JSON to the file saveName.json in the setting
        /// folder, replacing any file of that name. It then rebuilds ModelNames from the folder's
        /// files so the new name appears.
        /// </summary>
        public void SaveModels(string saveName)
        {
            string settingpath = Path.Combine(AppUtility.SettingsPath, settingName);
            if (!Directory.Exists(settingpath))
            {
                Directory.CreateDirectory(Path.Combine(AppUtility.SettingsPath, settingName));
            }
            MyData data = new MyData();
            data.ExcelColumns = this._viewModel.ExcelColumns.ToList();
            // SelectData holds one column per field in the order of Fields; ModesName_changed
            // relies on that order and pairs SelectData[i] with Fields[i].
            data.SelectData = this._viewModel.Fields.Select(s => s.SelectedExeclColumn).ToList();

            //解析设置
            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(MyData));


            //序列化 
            using (var ms = new MemoryStream())
            {
                dataContractJsonSerializer.WriteObject(ms, data);
                string re = Encoding.UTF8.GetString(ms.ToArray());
                File.WriteAllText(settingpath + "\\" + saveName + ".json", re);

            }
            this._viewModel.ModelNames = new ObservableCollection<string>(MyListFiles.GetFileNamesByFilePahts(Directory.GetFiles(settingpath)));
        }

        /// <summary>
        /// Finds a free path in a fixed Settings subfolder under ExecPath by appending "- 副本" until
        /// no file exists. For example, if "a.json" and "a- 副本.json" both exist, the result ends in
        /// "a- 副本- 副本.json".
        /// </summary>
        private string GetConfigFile(string val)
        {
            string setPath = Path.Combine(AppUtility.ExecPath, "Settings", "Logistics.Veltarix.ExcelMapping", val + ".json");
            while (File.Exists(setPath))
            {
                val += "- 副本";
                setPath = Path.Combine(AppUtility.ExecPath, "Settings", "Logistics.Veltarix.ExcelMapping", val + ".json");
            }
            return setPath;
        }

        private void ModesName_changed(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // When the selection is cleared the event arrives with no item, and nothing is loaded.
            if (comboBox.SelectedItem == null)
                return;
            string fileName = comboBox.SelectedItem.ToString();

            // The chosen name maps to its JSON file in the setting folder; ReadAllText throws if
            // that file is gone.
            string settingpath = Path.Combine(Path.Combine(AppUtility.SettingsPath, settingName), fileName + ".json");

            string str = File.ReadAllText(settingpath);

            //解析设置
            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(MyData));

            //反序列化
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(str)))
            {
                MyData dt = (MyData)dataContractJsonSerializer.ReadObject(ms);
                // Replaces the column list with the saved one, so the choices shown are those of
                // save time, not those of the sheet that is loaded now.
                _viewModel.ExcelColumns = new ObservableCollection<ExcelColumn>(dt.ExcelColumns);
                for (int i = 0; i < _viewModel.Fields.Count; i++)
                {
                    // Deserialized columns are new objects, so each field is pointed at the
                    // instance in the new ExcelColumns that has the saved Index, keeping the
                    // selection one of the listed items. First throws if no column has that Index,
                    // and a SelectData shorter than Fields throws too.
                    _viewModel.Fields[i].SelectedExeclColumn = _viewModel.ExcelColumns.First(s => s.Index == dt.SelectData[i].Index);
                }
            }

        }

        private void DelHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // CommandParameter carries the mapping name. Its JSON file in the setting folder is
            // deleted, and File.Delete does nothing if the file is absent; the name list is then
            // reloaded.
            string name = ((Hyperlink)sender).CommandParameter.ToString();
            string settingpath = Path.Combine(AppUtility.SettingsPath, settingName);
            if (!Directory.Exists(settingpath))
            {
                Directory.CreateDirectory(Path.Combine(AppUtility.SettingsPath, settingName));
            }
            File.Delete(settingpath + "//" + name + ".json");
            this._viewModel.ModelNames = new ObservableCollection<string>(MyListFiles.GetFileNamesByFilePahts(Directory.GetFiles(settingpath)));
        }

        /// <summary>
        /// Holds the state the window edits: the target fields, the selectable columns and the
        /// saved mapping names. It loads and saves the last confirmed mapping as XML.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            #region 字段
            /// <summary>
            /// Full path of settingName + ".xml" under SettingsPath; the constructor reads it and
            /// SaveSetting rewrites it.
            /// </summary>
            readonly string _settingFileName;
            #endregion
            #region 自动实现属性

            private ObservableCollection<Field> fields;
            /// <summary>
            /// 字段
            /// </summary>
            public ObservableCollection<Field> Fields
            {
                get { return this.fields; }
                set
                {
                    if (this.fields != value)
                    {
                        this.fields = value;
                        this.OnPropertyChanged("Fields");
                    }
                }
            }

            private ObservableCollection<ExcelColumn> excelColumns;
            /// <summary>
            /// 列
            /// </summary>
            public ObservableCollection<ExcelColumn> ExcelColumns
            {
                get { return this.excelColumns; }
                set
                {
                    if (this.excelColumns != value)
                    {
                        this.excelColumns = value;
                        this.OnPropertyChanged("ExcelColumns");
                    }
                }
            }

            private ObservableCollection<string> modelNames;

            public ObservableCollection<string> ModelNames
            {
                get { return modelNames; }
                set
                {
                    if (this.modelNames != value)
                    {
                        this.modelNames = value;
                        this.OnPropertyChanged("ModelNames");
                    }
                }
            }


            #endregion

            #region 自定义事件
            /// <summary>
            /// Backing delegate of PropertyChanged; NonSerialized keeps subscribers out of any
            /// binary serialization of the object.
            /// </summary>
            [field: NonSerialized()]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            /// <summary>
            /// Raises PropertyChanged only if something has subscribed; the three property setters
            /// call it only when the new value differs by reference.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #region 构造函数

            public ViewModel(string settingName, Field[] fields, ExcelColumn[] excelColumns)
            {
                #region 解析设置

                // The folder is created before it is listed, because Directory.GetFiles throws on
                // a missing directory.
                string settingpath = Path.Combine(AppUtility.SettingsPath, settingName);
                if (!Directory.Exists(settingpath))
                {
                    Directory.CreateDirectory(Path.Combine(AppUtility.SettingsPath, settingName));
                }

                this.ModelNames = new ObservableCollection<string>(MyListFiles.GetFileNamesByFilePahts(Directory.GetFiles(settingpath)));

                if (string.IsNullOrWhiteSpace(settingName))
                    throw new ArgumentNullException("key");
                // The XML file sits beside the setting folder rather than inside it, so it never
                // shows up as a mapping name.
                this._settingFileName = Path.Combine(AppUtility.SettingsPath, settingName + ".xml");

                if (File.Exists(_settingFileName))
                {
                    // Any error while loading or reading the file is swallowed, so a corrupt file
                    // only means no mapping is restored; items applied before the error keep their
                    // columns.
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(this._settingFileName);
                        // Each Item maps a field Value (Key) to a header title (Value). Matching
                        // by title rather than position lets the mapping follow a column moved in
                        // a new sheet, and with duplicate titles the first non-placeholder column
                        // wins. Items whose field or title is not found are ignored.
                        foreach (XmlNode node in doc.GetElementsByTagName("Item"))
                        {
                            string key = node.GetAttributeValue("Key");
                            string value = node.GetAttributeValue("Value");
                            if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(value))
                            {
                                Field field = fields.FirstOrDefault(f => f.Value == key);
                                if (field != null)
                                {
                                    ExcelColumn column = excelColumns.FirstOrDefault(c => c.Index != -1 && c.Title == value);
                                    if (column != null)
                                        field.SelectedExeclColumn = column;
                                }
                            }
                        }
                    }
                    catch { }
                }
                #endregion

                // The collections wrap the caller's Field and ExcelColumn objects, so selections
                // made above and later in the window land on the caller's instances.
                this.Fields = new ObservableCollection<Field>(fields);
                this.ExcelColumns = new ObservableCollection<ExcelColumn>(excelColumns);
            }

            #endregion

            #region 外部方法
            /// <summary>
            /// Rewrites the XML file with one Item per field whose column is not a placeholder
            /// (Index -1), using the field Value as Key and the column Title as Value. Unmapped
            /// optional fields are therefore not stored and come back as placeholders.
            /// </summary>
            internal void SaveSetting()
            {
                using (XmlWriter writer = XmlWriter.Create(_settingFileName))
                {
                    writer.WriteStartElement("Items");

                    foreach (Field field in this.Fields)
                    {
                        if (field.SelectedExeclColumn.Index != -1)
                        {
                            writer.WriteStartElement("Item");
                            writer.WriteAttributeString("Key", field.Value);
                            writer.WriteAttributeString("Value", field.SelectedExeclColumn.Title);
                            writer.WriteEndElement();
                        }
                    }

                    writer.WriteEndElement();
                    writer.Close();
                }
            }
            #endregion
        }


        /// <summary>
        /// One target field: Value identifies it in saved settings, Title is shown to the user, and
        /// IsNull marks it as optional.
        /// </summary>
        [Serializable()]
        public class Field : INotifyPropertyChanged, IDataErrorInfo
        {
            #region constructors


            /// <summary>
            /// Both value and title must be non-blank, or ArgumentNullException is thrown.
            /// </summary>
            public Field(string value, string title, bool isNull)
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentNullException("value");
                if (string.IsNullOrWhiteSpace(title))
                    throw new ArgumentNullException("title");
                this.Value = value;
                this.Title = title;
                this.IsNull = isNull;
            }
            #endregion

            #region public properties

            private string value1;
            public string Value
            {
                get { return this.value1; }

                set
                {
                    if (this.value1 != value)
                    {
                        this.value1 = value;
                        this.OnPropertyChanged("Value");
                    }
                }
            }
            private string title;
            public string Title
            {
                get { return this.title; }

                set
                {
                    if (this.title != value)
                    {
                        this.title = value;
                        this.OnPropertyChanged("Title");
                    }
                }
            }

            private bool isNull;

            public bool IsNull
            {
                get { return this.isNull; }

                set
                {
                    if (this.isNull != value)
                    {
                        this.isNull = value;
                        this.OnPropertyChanged("IsNull");
                    }
                }
            }


            #endregion

            #region 自定义事件
            [field: NonSerialized()]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #region 自动实现属性

            /// <summary>
            /// Starts on the shared placeholder, so a new mandatory field reports an error until a
            /// column is chosen.
            /// </summary>
            private ExcelColumn _selectedExcelColumn = ExcelColumn.Empty;
            /// <summary>
            /// Excel列
            /// </summary>
            public ExcelColumn SelectedExeclColumn
            {
                get { return this._selectedExcelColumn; }
                set
                {
                    // The comparison is by reference, because ExcelColumn does not override
                    // equality.
                    if (this._selectedExcelColumn != value)
                    {
                        this._selectedExcelColumn = value;
                        this.OnPropertyChanged("SelectedExeclColumn");
                    }
                }
            }

            #endregion

            #region IDataErrorInfo Members

            /// <summary>
            /// Reports the same message as the SelectedExeclColumn check; OK_Click reads it to
            /// block saving.
            /// </summary>
            public string Error
            {
                get { return this["SelectedExeclColumn"]; }
            }

            /// <summary>
            /// Only "SelectedExeclColumn" is validated, and only for mandatory fields (IsNull
            /// false). It is an error while the selection is the very ExcelColumn.Empty instance; a
            /// different object with Index -1 does not count.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    if (!this.IsNull)
                    {
                        if (columnName == "SelectedExeclColumn")
                        {
                            if (this.SelectedExeclColumn == ExcelColumn.Empty)
                            {
                                return "请选择对应列";
                            }
                        }
                    }
                    return string.Empty;
                }
            }

            #endregion
        }


        /// <summary>
        /// Excel列
        /// </summary>
        [Serializable()]
        public class ExcelColumn
        {

            #region constructors

            public ExcelColumn(int index, string title)
            {
                this.Index = index;
                this.Title = title;
            }
            #endregion
            /// <summary>
            /// Shared placeholder with Index -1. Field validation compares against this instance by
            /// reference, so replacing it through the setter changes which object counts as
            /// "nothing chosen".
            /// </summary>
            private static ExcelColumn _empty = new ExcelColumn(-1, " 请选择");
            public static ExcelColumn Empty
            {
                get { return ExcelColumn._empty; }
                set
                {
                    if (ExcelColumn._empty != value)
                    {
                        ExcelColumn._empty = value;
                    }
                }
            }


            #region 自定义属性
            /// <summary>
            /// 所在列索引
            /// </summary>
            public int Index
            {
                get;
                set;
            }

            /// <summary>
            /// 显示名称
            /// </summary>
            public string Title
            {
                get;
                set;
            }

            /// <summary>
            /// The placeholder shows its Title alone; other columns show their 1-based position and
            /// title. For example, Index 2 with Title "Weight" gives "3.Weight".
            /// </summary>
            public override string ToString()
            {
                if (this.Index == -1)
                {
                    return Title;
                }
                return (this.Index + 1).ToString() + "." + Title;
            }

            #endregion
        }
        /// <summary>
        /// Shape stored in the named JSON files: ExcelColumns is the view model's column list at
        /// save time, and SelectData is each field's chosen column in Fields order.
        /// </summary>
        public class MyData
        {
            /// <summary>
            /// 列
            /// </summary>
            public List<ExcelColumn> ExcelColumns
            {
                get;
                set;
            }

            public List<ExcelColumn> SelectData { get; set; }
        }
    }
}
