/*
 * Lets the user choose and order the Excel columns to export, in a window closed through
 * DialogResult. The constructor keeps the caller's column list and a config path, and GetDatas
 * builds the list items from the saved config when one is usable, otherwise from the defaults. The
 * drag handlers reorder _columns: MouseMove starts the drag, DragOver marks the nearest item with
 * a top or bottom border and keeps it in _dropElement, and Drop moves the dragged item next to
 * that item. Export fills SelectedColumns, saves the order and checked state to the config file,
 * and sets DialogResult to true.
 */
using JSON.Libraries.ExcelTemplate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SelectExportColumns.xaml 的交互逻辑
    /// </summary>
    public partial class SelectExportColumns : BaseWindow
    {
        public static readonly RoutedUICommand MoveToUp = new RoutedUICommand();
        public static readonly RoutedUICommand MoveToDown = new RoutedUICommand();

        /// <summary>
        /// First line of the config file. ReadConfig ignores any file whose first line differs.
        /// </summary>
        private const string ConfigHeader = "ExportColumns";

        /// <summary>
        /// The same collection is assigned to listBox.ItemsSource, so calling Move on it reorders
        /// the displayed items directly.
        /// </summary>
        private ObservableCollection<CanSelectInstance<ExcelColumn>> _columns = null;
        private IList<ExcelColumn> _defaultColumns = null;
        /// <summary>
        /// Set only while DoDragDrop runs, so QueryContinueDrag refreshes the drag image only
        /// during a drag.
        /// </summary>
        private AdornerLayer _adornerLayer = null;
        /// <summary>
        /// The item currently marked by DragOver. Drop places the dragged item relative to it,
        /// using its border to tell above from below.
        /// </summary>
        private ContentControl _dropElement = null;
        private string _configPath = null;

        /// <summary>
        /// 拖拽定时哟
        /// </summary>
        private DateTime _startHoverTime = DateTime.MinValue;

        private SelectExportColumns()
        {
            InitializeComponent();
        }

        public SelectExportColumns(IList<ExcelColumn> columns, string configPath)
            : this()
        {
            // columns must not be null. configPath may be blank, in which case nothing is read or
            // saved.
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            // Both fields must be set before GetDatas runs, because it reads them.
            _defaultColumns = columns;
            _configPath = configPath;

            this.listBox.ItemsSource = _columns = GetDatas();
        }

        /// <summary>
        /// 取得数据，可来自默认或者配置
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<CanSelectInstance<ExcelColumn>> GetDatas()
        {
            // Works on a copy so that the removals below leave the caller's list untouched.
            List<ExcelColumn> dataList = new List<ExcelColumn>(_defaultColumns);
            List<CanSelectInstance<ExcelColumn>> canSelectInstancesList = new List<CanSelectInstance<ExcelColumn>>();
            if (!string.IsNullOrWhiteSpace(_configPath) && File.Exists(_configPath))
            {
                //从配置中读取列表信息
                KeyValuePair<string, bool>[] columnStates = ReadConfig();
                try
                {
                    if (columnStates != null && columnStates.Length > 0)
                    {
                        foreach (var column in columnStates)
                        {
                            string columnName = column.Key;
                            if (!string.IsNullOrWhiteSpace(columnName))
                            {
                                // Looks up the saved title among the default columns that are
                                // still unused; -1 means the title no longer exists and the entry
                                // is skipped.
                                var oldIndex = dataList.IndexOf(tmp =>
                                {
                                    return tmp.Title == columnName;
                                });
                                if (oldIndex != -1)
                                {
                                    canSelectInstancesList.Add(new CanSelectInstance<ExcelColumn>(dataList[oldIndex], column.Value));
                                    // Removing the match keeps each column in the list once. A
                                    // title repeated in the config finds nothing the second time.
                                    dataList.RemoveAt(oldIndex);
                                }
                            }
                        }
                        //把剩下的数据加入到集合中
                        if (dataList.Count > 0)
                        {
                            // Default columns missing from the config are appended unchecked, in
                            // their default order.
                            canSelectInstancesList.AddRange(CanSelectInstance<ExcelColumn>.CreateInstances(dataList, false));
                        }
                        // With defaults A, B, C and config lines "0\tC", "1\tA", "1\tX", the
                        // result is C unchecked, A checked, then B unchecked; X is ignored.
                        return new ObservableCollection<CanSelectInstance<ExcelColumn>>(canSelectInstancesList);
                    }
                }
                catch
                {
                }
            }
            // Used when there is no path, no file, no valid entries, or an exception: every
            // default column is checked, in default order.
            return new ObservableCollection<CanSelectInstance<ExcelColumn>>(CanSelectInstance<ExcelColumn>.CreateInstances(_defaultColumns, true));
        }

        #region 拖拽功能

        private void listBox_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A drag starts only while the left button is held as the mouse moves over the list.
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                Point mousePosition = e.GetPosition(this.listBox);
                HitTestResult result = VisualTreeHelper.HitTest(this.listBox, mousePosition);
                if (result != null)
                {
                    ListBoxItem listBoxItem = Utils.FindVisualParent<ListBoxItem>(result.VisualHit);
                    // The item must already be selected, so the press first selects a row and the
                    // following movement drags it.
                    if (listBoxItem != null && listBoxItem.IsSelected && listBoxItem.Content is CanSelectInstance<ExcelColumn>)
                    {
                        DragDropAdorner dragDropAdorner = new DragDropAdorner(listBoxItem, e.GetPosition(listBoxItem));
                        this._adornerLayer = AdornerLayer.GetAdornerLayer(this.grid);
                        // The adorner draws a copy of the item on the grid's layer, offset by
                        // where the pointer grabbed it.
                        this._adornerLayer.Add(dragDropAdorner);

                        DataObject dataObject = new DataObject(listBoxItem.Content as CanSelectInstance<ExcelColumn>);
                        // DoDragDrop returns only after the drop or cancel, so the adorner is
                        // removed afterwards.
                        DragDrop.DoDragDrop(this.listBox, dataObject, DragDropEffects.Move);

                        if (_adornerLayer != null)
                        {
                            _adornerLayer.Remove(dragDropAdorner);
                            _adornerLayer = null;
                        }
                    }
                }
            }
        }

        private void listBox_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (this._dropElement != null)
            {
                var dragData = e.Data.GetData(typeof(CanSelectInstance<ExcelColumn>)) as CanSelectInstance<ExcelColumn>;
                var dropData = _dropElement.Content as CanSelectInstance<ExcelColumn>;

                if (dropData != null && dragData != null && dragData != dropData)
                {
                    // When moving upward with a bottom mark, target is raised by one. With source
                    // 4, target 1 and a bottom border, Move(4, 2) puts the item just after item 1.
                    // With a top border it lands at index 1, before it.
                    int source = this._columns.IndexOf(dragData);
                    int target = this._columns.IndexOf(dropData);
                    if (source > target)
                    {
                        if (this._dropElement.BorderThickness.Top == 0)
                        {
                            target++;
                        }
                    }
                    this._columns.Move(source, target);
                }
                // Clears the border after every drop, whether or not anything moved.
                UnMarkDropElement();
            }
        }

        private void listBox_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            double diff = double.NaN;
            ContentControl result = null, element;
            bool isTop = false;
            // Scans every item container. The last item whose top lies above the pointer gets a
            // bottom mark; if the pointer is above all items, the first item gets a top mark. For
            // 20-pixel rows and a pointer 30 pixels below item 0's top, item 1 gets a bottom mark.
            for (int i = 0; i < this.listBox.Items.Count; i++)
            {
                element = this.listBox.ItemContainerGenerator.ContainerFromIndex(i) as ContentControl;
                Point position = e.GetPosition(element);
                if (position.X > 0)
                {
                    // diff starts as NaN, which compares unequal to any number, so the first
                    // container with X greater than 0 always enters here.
                    if (diff != position.X)
                    {
                        diff = position.X;
                        result = element;
                        isTop = true;
                    }
                    if (position.Y > 0)
                    {
                        result = element;
                        isTop = false;
                    }
                }
            }
            MarkDropElement(result, isTop);
        }

        private void listBox_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            UnMarkDropElement();
        }

        private void UnMarkDropElement()
        {
            if (this._dropElement != null)
            {
                _dropElement.BorderThickness = new Thickness(0);
            }
        }

        private void MarkDropElement(ContentControl element, bool isTop)
        {
            // Clears the previous item first, so only one item carries a border at a time.
            UnMarkDropElement();
            _dropElement = element;
            if (element != null)
            {
                if (isTop)
                {
                    // A 2-pixel top border marks a drop above the item, and a bottom border marks
                    // a drop below it. Drop reads Top == 0 to tell the two apart.
                    this._dropElement.BorderThickness = new Thickness(0, 2, 0, 0);
                }
                else
                {
                    this._dropElement.BorderThickness = new Thickness(0, 0, 0, 2);
                }
            }
        }

        private void listBox_QueryContinueDrag(object sender, System.Windows.QueryContinueDragEventArgs e)
        {
            if (this._adornerLayer != null)
            {
                // Asks the layer to re-render its adorners on each drag step, so the drag image
                // follows the pointer.
                this._adornerLayer.Update();
            }
        }

        #endregion

        private void reset_Click(object sender, RoutedEventArgs e)
        {
            // GetDatas re-reads the config, so reset returns to the last saved state, or to all
            // defaults if there is none.
            this.listBox.ItemsSource = _columns = GetDatas();
        }

        private void selectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in _columns)
            {
                item.IsSelected = true;
            }
        }

        private void selectInvert_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in _columns)
            {
                // Flips each row on its own, so checked rows become unchecked and the rest become
                // checked.
                item.IsSelected = !item.IsSelected;
            }
        }

        /// <summary>
        /// 选中的列
        /// </summary>
        public ExcelColumn[] SelectedColumns { get; private set; }

        private void export_Click(object sender, RoutedEventArgs e)
        {
            // Collects the checked columns in their current list order, which is the order the
            // user arranged by dragging.
            SelectedColumns = _columns.Where(item => item.IsSelected).Select(item => item.Value).ToArray();
            if (SelectedColumns.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectedExcelColumnMessage);
            }
            else
            {
                SaveConfig();
                // Saving happens before closing, so the next window opens with this order and
                // selection. Setting DialogResult closes the window.
                this.DialogResult = true;
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(_configPath))
                {
                    //保存配置，保存用户上一次选择的结果
                    KeyValuePair<string, bool>[] columnStates = new KeyValuePair<string, bool>[this._columns.Count];
                    // Records every column, checked or not, in its displayed order, so the next
                    // GetDatas can restore the full arrangement.
                    for (int i = 0; i < this._columns.Count; i++)
                    {
                        columnStates[i] = new KeyValuePair<string, bool>(_columns[i].Value.Title, _columns[i].IsSelected);
                    }
                    List<string> lines = new List<string>();
                    lines.Add(ConfigHeader);
                    // Each line holds the state, a tab, then the title, for example "1\tAmount"
                    // for a checked Amount column.
                    lines.AddRange(columnStates.Select(item => (item.Value ? "1" : "0") + "\t" + item.Key));
                    File.WriteAllLines(_configPath, lines.ToArray());
                }
            }
            catch { };
        }

        /// <summary>
        /// 读取保存的配置
        /// </summary>
        /// <returns></returns>
        private KeyValuePair<string, bool>[] ReadConfig()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(_configPath))
                {
                    string[] lines = File.ReadAllLines(_configPath);
                    // An empty file or a wrong first line gives null, which makes GetDatas fall
                    // back to the defaults.
                    if (lines.Length == 0 || lines[0] != ConfigHeader)
                    {
                        return null;
                    }
                    List<KeyValuePair<string, bool>> columnStates = new List<KeyValuePair<string, bool>>();
                    for (int i = 1; i < lines.Length; i++)
                    {
                        // Splits at the first tab only, so a title that contains later tabs stays
                        // whole. Lines without a tab are skipped.
                        int separator = lines[i].IndexOf('\t');
                        if (separator < 0)
                        {
                            continue;
                        }
                        // Only the text "1" counts as checked; any other state text reads as
                        // unchecked.
                        columnStates.Add(new KeyValuePair<string, bool>(lines[i].Substring(separator + 1), lines[i].Substring(0, separator) == "1"));
                    }
                    return columnStates.ToArray();
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
