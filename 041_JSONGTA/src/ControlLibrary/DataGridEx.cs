using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 表格：Tab 键按列的 TabIndex 顺序移到下一个可编辑的单元格并开始编辑
    /// </summary>
    public class DataGridEx : DataGrid
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None && CurrentColumn != null && CurrentItem != null)
            {
                var next = Columns.Where(c => !c.IsReadOnly && TabIndexOf(c) > TabIndexOf(CurrentColumn))
                                  .OrderBy(TabIndexOf)
                                  .FirstOrDefault();
                if (next != null)
                {
                    CommitEdit();
                    CurrentCell = new DataGridCellInfo(CurrentItem, next);
                    BeginEdit();
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        private int TabIndexOf(DataGridColumn column)
        {
            var textColumn = column as DataGridExTextColumn;
            return textColumn != null ? textColumn.TabIndex : column.DisplayIndex;
        }
    }
}
