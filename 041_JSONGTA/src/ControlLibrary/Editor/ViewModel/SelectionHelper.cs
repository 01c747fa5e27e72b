/*
 * Builds a grid model of the HTML table around an MSHTML text selection and edits that table's DOM
 * for merge, split, insert and delete commands; it also reports whether the selection touches an
 * image, an image with the anchor class, or a link. The constructor finds the selection's parent
 * element. When a table is found, it walks every row and cell to record each cell's grid position,
 * its span and whether the selection covers it, then derives the merge and split flags from that
 * model. The edit methods all work from the first selected cell and read spans live from the DOM,
 * but grid positions are captured only once, in the constructor, and are not recomputed after an
 * edit.
 */
using mshtml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.ControlLibrary.Editor.ViewModel
{
    /// <summary>
    /// 表格单元格
    /// </summary>
    internal class SelectionHelper
    {
        public IHTMLTxtRange _selectionTxtRange;
        public IHTMLElement _selectionParentElement;

        /// <summary>
        /// When the range is null nothing is initialised: every flag stays false, and the table,
        /// image and link members are never computed.
        /// </summary>
        public SelectionHelper(IHTMLTxtRange selectionTxtRange)
        {
            _selectionTxtRange = selectionTxtRange;
            if (_selectionTxtRange != null)
            {
                // Table, image and link detection all start from this element, so it must be set
                // before the three calls below.
                _selectionParentElement = _selectionTxtRange.parentElement();
                InitialTable();
                InitialImg();
                // The nearest enclosing A element, if any; assigning it through the property also
                // sets HasLink.
                AElement = HtmlExpand.FindParentElement(_selectionParentElement, "A") as IHTMLAnchorElement;
            }
        }
        /// <summary>
        /// 单元格内容
        /// </summary>
        private class Cell
        {
            /// <summary>
            /// Top is the DOM row index. Left is the grid column computed by CalcLeft, so a cell's
            /// position accounts for cells spanning in from rows above.
            /// </summary>
            public Cell(IHTMLTable tableElement, IHTMLTableRow rowElement, IHTMLTableCell cellElement, int top, int left, bool isSelection)
            {
                TableElement = tableElement;
                RowElement = rowElement;
                CellElement = cellElement;
                Top = top;
                Left = left;
                IsSelection = isSelection;
            }

            public IHTMLTable TableElement { get; private set; }

            public IHTMLTableRow RowElement { get; private set; }

            public IHTMLTableCell CellElement { get; private set; }

            public int Top { get; private set; }

            public int Left { get; private set; }

            /// <summary>
            /// Bottom and Right are exclusive edges. A cell at Top 1 with rowSpan 2 covers rows 1
            /// and 2 and has Bottom 3.
            /// </summary>
            public int Bottom { get { return Top + Height; } }

            public int Right { get { return Left + Width; } }

            /// <summary>
            /// Width and Height are read live from the element's colSpan and rowSpan, so span
            /// changes made during an edit immediately move Right and Bottom, while Top and Left
            /// stay as captured.
            /// </summary>
            public int Width { get { return CellElement.colSpan; } }

            public int Height { get { return CellElement.rowSpan; } }

            /// <summary>
            /// Settable because InitCellls corrects this flag on a cell already added when it
            /// detects a mis-detected start of the selection.
            /// </summary>
            public bool IsSelection { get; set; }


            public void DeleteCell()
            {
                // The index is read from the element when this runs, not stored in Cell, so
                // earlier deletions in the same row do not shift it out of date.
                RowElement.deleteCell(CellElement.cellIndex);
            }
        }

        /// <summary>
        /// Populated only when a table is found. The table methods below rely on it and on
        /// _firstSelectionCell being set.
        /// </summary>
        private List<Cell> _cells;
        /// <summary>
        /// Anchor cell for every merge, split, insert and delete command: the first cell in
        /// document order that the selection covers.
        /// </summary>
        private Cell _firstSelectionCell;

        #region Table 方法
        /// <summary>
        /// 当前是否包含表格
        /// </summary>
        public bool HasTable { get; private set; }

        /// <summary>
        /// 当前表格对象
        /// </summary>
        public IHTMLTable TableElement { get; private set; }


        #region 单元格合并
        /// <summary>
        /// 当前是否可以单元格合并
        /// </summary>
        public bool TableCellCanMerger { get; private set; }

        /// <summary>
        /// 是否可以右合并
        /// </summary>
        public bool TableCellCanRightMerger { get; private set; }
        /// <summary>
        /// 是否可以下合并
        /// </summary>
        public bool TableCellCanDownstreamMerger { get; private set; }

        /// <summary>
        /// 获取右边的表格
        /// </summary>
        private Cell GetRightCell(Cell source)
        {
            // A right neighbour must share both the top and bottom edges exactly and start where
            // the source ends. For a source covering columns 0–1 in row 2, only a cell with Left
            // 2, Top 2 and the same Bottom qualifies.
            return _cells.FirstOrDefault(cell => cell.Top == source.Top && cell.Bottom == source.Bottom && cell.Left == source.Right);
        }

        /// <summary>
        /// 获取下边的表格
        /// </summary>
        private Cell GetDownstreamCell(Cell source)
        {
            // A lower neighbour must have exactly the same left and right edges and start on the
            // source's Bottom row.
            return _cells.FirstOrDefault(cell => cell.Left == source.Left && cell.Right == source.Right && cell.Top == source.Bottom);
        }
        #endregion


        /// <summary>
        /// 获取当前表格行数(包含合并的行)
        /// </summary>
        public int GetTableRowCount()
        {
            if (HasTable)
            {
                // The largest exclusive Bottom is the grid row count, so rows covered only by a
                // rowSpan are included. Without a table the method returns -1.
                return _cells.Max(c => c.Bottom);
            }
            return -1;
        }

        /// <summary>
        /// 获取当前表格列数(包含合并的列)
        /// </summary>
        public int GetTableColumnCount()
        {
            if (HasTable)
            {
                // The largest exclusive Right over all cells is the grid column count.
                return _cells.Max(c => c.Right);
            }
            return -1;
        }

        /// <summary>
        /// 获取选中的表格
        /// </summary>
        /// <returns></returns>
        public IHTMLTableCell[] GetSelectionCells()
        {
            // Selected cell elements are returned in the order they were added, which is row by
            // row in document order.
            return _cells.Where(c => c.IsSelection).Select(c => c.CellElement).ToArray();
        }

        /// <summary>
        /// 删除表格选中区域的行
        /// </summary>
        public void DeleteTableRow()
        {
            IHTMLTableRow nextRow = null;
            //准备删除行
            foreach (var cell in _cells)
            {
                {
                    // Only cells that overlap the first selected cell's row band [Top, Bottom) are
                    // touched; all others keep their spans.
                    if (cell.Bottom > _firstSelectionCell.Top && cell.Top < _firstSelectionCell.Bottom)
                    {
                        //第一种情况，只有位于选中区域之中的单元格才会删除，否则修改跨行数
                        if (cell.Top < _firstSelectionCell.Top)
                        {
                            // A cell starting above the band is kept, not deleted. Its rowSpan
                            // becomes the number of rows from the band top down to its own bottom:
                            // for Top 0, Bottom 3 and a band top of 1, rowSpan becomes 2.
                            cell.CellElement.rowSpan = cell.Bottom - _firstSelectionCell.Top;
                        }
                        else
                        {
                            //第二种情况，如果删除行为起始行等于起始单元格时
                            if (cell.Top == _firstSelectionCell.Top)
                            {
                                //如果删除行为起始行等于起始单元格，并且起始单元格的终止行小于单元格的终止行时
                                if (cell.Bottom > _firstSelectionCell.Bottom)
                                {
                                    cell.CellElement.rowSpan -= _firstSelectionCell.Width;
                                    cell.DeleteCell();
                                    if (nextRow == null)
                                    {
                                        nextRow = _firstSelectionCell.TableElement.rows.item(_firstSelectionCell.RowElement.rowIndex + 1);
                                        _cells.Where(c => c.RowElement == nextRow).OrderBy(c => c.Left);
                                    }

                                }
                                else
                                {
                                    cell.DeleteCell();
                                }

                            }
                            else
                            {
                                //如果删除行为起始行不等于起始单元格，并且起始单元格的终止行小于单元格的终止行时
                                if (cell.Bottom > _firstSelectionCell.Bottom)
                                {
                                    // A cell starting inside the band and reaching below it keeps
                                    // only the rows from its top to the band bottom: for Top 2,
                                    // Bottom 5 and a band bottom of 3, rowSpan becomes 1.
                                    cell.CellElement.rowSpan = _firstSelectionCell.Bottom - cell.Top;
                                }
                                else
                                {

                                    // A cell lying wholly within the band is removed from its row.
                                    cell.DeleteCell();
                                }
                            }


                        }
                    }

                }
            }

        }

        /// <summary>
        /// 删除表格选中区域的列
        /// </summary>
        public void DeleteTableCols()
        {
            //准备删除行
            foreach (var cell in _cells)
            {
                {
                    // Column counterpart of DeleteTableRow: only cells overlapping the first
                    // selected cell's column band [Left, Right) are changed.
                    if (cell.Right > _firstSelectionCell.Left && cell.Left < _firstSelectionCell.Right)
                    {
                        //第一种情况，只有位于选中区域之中的单元格才会删除，否则修改跨行数
                        if (cell.Left < _firstSelectionCell.Left)
                        {
                            // A cell starting left of the band keeps the columns from the band's
                            // left edge to its own right edge as its colSpan.
                            cell.CellElement.colSpan = cell.Right - _firstSelectionCell.Left;
                        }
                        else
                        {
                            //第二种情况，如果删除行为起始行等于起始单元格时
                            if (cell.Left == _firstSelectionCell.Left)
                            {
                                //如果删除行为起始行等于起始单元格，并且起始单元格的终止行小于单元格的终止行时
                                if (cell.Right > _firstSelectionCell.Right)
                                {
                                    // A cell aligned on the band's left edge and wider than the
                                    // band keeps its element, but the band's width is subtracted
                                    // from its colSpan.
                                    cell.CellElement.colSpan -= _firstSelectionCell.Width;
                                }
                                else
                                {
                                    cell.DeleteCell();
                                }
                            }
                            else
                            {
                                //如果删除行为起始行不等于起始单元格，并且起始单元格的终止行小于单元格的终止行时
                                if (cell.Right > _firstSelectionCell.Right)
                                {
                                    // A cell starting inside the band and extending right keeps
                                    // only the columns from its left edge to the band's right
                                    // edge.
                                    cell.CellElement.colSpan = _firstSelectionCell.Right - cell.Left;
                                }
                                else
                                {

                                    cell.DeleteCell();
                                }
                            }


                        }
                    }

                }
            }

        }

        /// <summary>
        /// 合并单元格
        /// </summary>
        public void TableCellMerger()
        {
            // TableCellCanMerger guarantees that all selected cells share one row band, so
            // combining them only changes colSpan.
            if (TableCellCanMerger)
            {
                // Cells are folded in from left to right, so their contents are appended in visual
                // order. The anchor cell is excluded by its Left.
                foreach (var c in _cells.Where(c => c.IsSelection && c.Left != _firstSelectionCell.Left).OrderBy(c => c.Left))
                {
                    // The spans add up: an anchor of colSpan 1 merged with cells of colSpan 1 and
                    // 2 ends with colSpan 4.
                    _firstSelectionCell.CellElement.colSpan += c.CellElement.colSpan;
                    _firstSelectionCell.CellElement.GetElement().innerHTML += c.CellElement.GetElement().innerHTML;
                    // The absorbed cell's content was appended to the anchor before it is removed.
                    c.DeleteCell();
                }
            }
        }

        /// <summary>
        /// 右合并单元格
        /// </summary>
        public void TableCellRightMerger()
        {
            if (TableCellCanRightMerger)
            {
                // Not null here, because TableCellCanRightMerger was set from this same lookup
                // during construction.
                var rightCell = GetRightCell(_firstSelectionCell);
                // Only colSpan grows, because a right neighbour by definition has the same top and
                // bottom edges.
                _firstSelectionCell.CellElement.colSpan = _firstSelectionCell.CellElement.colSpan + rightCell.CellElement.colSpan;
                _firstSelectionCell.CellElement.GetElement().innerHTML += rightCell.CellElement.GetElement().innerHTML;
                rightCell.DeleteCell();
            }
        }

        /// <summary>
        /// 下合并单元格
        /// </summary>
        public void TableCellDownstreamMerger()
        {
            if (TableCellCanDownstreamMerger)
            {
                // The lower cell lives in a different row element, and DeleteCell removes it
                // through that row's own element.
                var downstreamCell = GetDownstreamCell(_firstSelectionCell);
                _firstSelectionCell.CellElement.rowSpan = _firstSelectionCell.CellElement.rowSpan + downstreamCell.CellElement.rowSpan;
                _firstSelectionCell.CellElement.GetElement().innerHTML += downstreamCell.CellElement.GetElement().innerHTML;
                downstreamCell.DeleteCell();
            }
        }

        /// <summary>
        /// 垂直拆分单元格
        /// </summary>
        public void TableCellVerticalSplitto()
        {
            // Adds one cell below the anchor. Either a new table row is inserted for it, or the
            // anchor's rowSpan is reduced to free a row for it.
            IHTMLTableCell newTableCell;
            //获取单元格的高度
            if (_firstSelectionCell.Height == 1)
            {
                //首先将选中的单元格的同行的单元格跨行修改
                var cellsXH = _cells.Where(c => c.Bottom == _firstSelectionCell.Bottom && c.Left != _firstSelectionCell.Left);
                // Every other cell ending on the anchor's bottom row is stretched by one row to
                // cover the new row, so only the anchor's column gets a second cell.
                foreach (var cell in cellsXH)
                {
                    cell.CellElement.rowSpan++;
                }

                //插入新行
                IHTMLTableRow newTableRow = _firstSelectionCell.TableElement.insertRow(_firstSelectionCell.RowElement.rowIndex + 1);
                //插入新单元格
                newTableCell = newTableRow.insertCell(-1);
            }
            else
            {
                //获取选择范围的下一行的第一个单元格的位置
                var curRowCells = _cells.Where(c => c.Bottom == _firstSelectionCell.Bottom && c.Height == 1 && c.Left < _firstSelectionCell.Left);
                // Cells ending on the anchor's last row, with height 1 and lying to its left, mark
                // where a cell can be inserted in the anchor's bottom row element.
                if (curRowCells.Count() == 0)
                {
                    // With no such cell, a new row is inserted at the row index just past the
                    // anchor's span and receives the new cell.
                    IHTMLTableRow newTableRow = _firstSelectionCell.TableElement.insertRow(_firstSelectionCell.RowElement.rowIndex + _firstSelectionCell.Height);
                    //插入新单元格
                    newTableCell = newTableRow.insertCell(-1);
                }
                else
                {
                    //获取当前行的最后一个单元格的位置
                    Cell cell = curRowCells.OrderBy(c => c.Left).Last();
                    // Inserting after the rightmost qualifying cell places the new cell
                    // immediately left-to-right after it in that row element.
                    newTableCell = cell.RowElement.insertCell(cell.CellElement.cellIndex + 1);

                }

                //修改原来的单元格的跨行数
                _firstSelectionCell.CellElement.rowSpan--;
            }

            //获取当前单元格的样式
            this.TableCellCopy(_firstSelectionCell.CellElement, newTableCell);
            // The new cell copies the anchor's style and column span, so the two halves line up.
            // In the rowSpan branch, an anchor of height 3 becomes height 2 and the new cell takes
            // one row.
            newTableCell.colSpan = _firstSelectionCell.CellElement.colSpan;
        }

        /// <summary>
        /// 水平拆分单元格
        /// </summary>
        public void TableCellHorizontalSplitto()
        {
            IHTMLTableCell newTableCell;
            //先修改后面的行的跨列数，如果宽度为1，则将所有后面的单元格的Right相同的列的列数加1，不为1时将本单元格的跨行数减1
            if (_firstSelectionCell.Width == 1)
            {

                // With a width of 1 there is no span to give up, so cells in other rows that share
                // the anchor's right edge widen by one column to absorb the new column.
                var cellsYXauto = _cells.Where(c => c.Right == _firstSelectionCell.Right && c.Top != _firstSelectionCell.Top);
                foreach (var cell in cellsYXauto)
                {
                    cell.CellElement.colSpan++;
                }
            }
            else
            {
                // A wider anchor gives one of its columns to the new cell: width 3 becomes 2, and
                // the new cell has colSpan 1.
                _firstSelectionCell.CellElement.colSpan--;
            }

            //插入新单元格
            newTableCell = _firstSelectionCell.RowElement.insertCell(_firstSelectionCell.CellElement.cellIndex + 1);
            // The new cell goes directly after the anchor in the same row element and gets a
            // styled copy with a non-breaking space as content.
            this.TableCellCopy(_firstSelectionCell.CellElement, newTableCell);
            newTableCell.rowSpan = _firstSelectionCell.CellElement.rowSpan;
        }

        /// <summary>
        /// 完全拆 分表格
        /// </summary>
        public void TableCellFullSplitto()
        {
            // The split only happens when the anchor spans more than one row or column.
            if (TableCellCanFullSplitto)
            {
                int tempHeight = _firstSelectionCell.Height;
                int tempWidth = _firstSelectionCell.Width;
                //完全拆分本单元格所跨行的列
                for (int i = 1; i < tempWidth; i++)//跨列数
                {
                    // Fills the anchor's own row with width − 1 copies placed right after it. For
                    // width 3, copies go to cellIndex+1 and cellIndex+2.
                    this.TableCellCopy(_firstSelectionCell.CellElement, _firstSelectionCell.RowElement.insertCell(_firstSelectionCell.CellElement.cellIndex + i));
                }

                //跨行数
                for (int i = 1; i < tempHeight; i++)
                {
                    //如果当前单元格有跨行，则下面的跨行单元格应由上一行计算插入位置，如果没有，则上面插入位置为要拆分的单元格的最小左侧
                    var previousCell = _cells.Where(c => c.Top == _firstSelectionCell.Top + i && c.Left < _firstSelectionCell.Left);
                    Cell celll;
                    // The later rows under the anchor hold no element for it, so new cells go
                    // after the rightmost cell that starts on that row left of the anchor. Cells
                    // spanning in from above have no element in that row and are ignored.
                    if (previousCell.Count() > 0)
                    {
                        celll = previousCell.OrderBy(c => c.Left).Last();
                    }
                    else
                    {
                        celll = null;
                    }
                    for (int j = 0; j < tempWidth; j++)
                    {
                        if (celll != null)
                        {
                            // The neighbour's cellIndex does not change when cells are inserted
                            // after it, so +j+1 keeps the new cells in order: for a neighbour at
                            // index 0 and width 2, they go to 1 and 2.
                            TableCellCopy(_firstSelectionCell.CellElement, celll.RowElement.insertCell(celll.CellElement.cellIndex + j + 1));
                        }
                        else
                        {
                            // With no starting cell to the left, the new cells go to the front of
                            // the DOM row at offset i, in positions 0 to width − 1.
                            IHTMLTableRow rowEle = _firstSelectionCell.TableElement.rows.item(_firstSelectionCell.RowElement.rowIndex + i);
                            TableCellCopy(_firstSelectionCell.CellElement, rowEle.insertCell(j));
                        }

                    }
                }
                // The spans are reset only after all inserts, because the loops above use the
                // width and height taken before any change.
                _firstSelectionCell.CellElement.colSpan = 1;
                _firstSelectionCell.CellElement.rowSpan = 1;
            }
        }

        /// <summary>
        /// 在顶部插入行
        /// </summary>
        public void InsertTopTableRow()
        {
            //修改将以后的行的跨行数加1
            var otherCells = _cells.Where(c => c.Top < _firstSelectionCell.Top && c.Bottom > _firstSelectionCell.Top);
            // The new row goes at the anchor row's own index, so it lands above it.
            IHTMLTableRow tableRow = _firstSelectionCell.TableElement.insertRow(_firstSelectionCell.RowElement.rowIndex);
            //插入情况如下
            //1.1 插入的行跨行数均为1
            foreach (IHTMLTableCell tableCell in _firstSelectionCell.RowElement.cells)
            {
                // The new row mirrors the anchor row's DOM cells and their column spans. Columns
                // held by cells spanning in from above have no element here and are covered by the
                // rowSpan increase below.
                IHTMLTableCell newCell = tableRow.insertCell(-1);
                TableCellCopy(tableCell, newCell);
                // A cell inserted with insertCell starts with the default span, so the source's
                // colSpan is copied explicitly.
                newCell.colSpan = tableCell.colSpan;
            }

            //2.1 插入行的上一行跨行数大于1
            foreach (var item in otherCells)
            {
                //修改跨行数加1
                item.CellElement.rowSpan++;
            }
        }

        /// <summary>
        /// 复制单元格格式
        /// </summary>
        public void TableCellCopy(IHTMLTableCell source, IHTMLTableCell target)
        {
            // Only style properties that have a value are copied: the string properties are
            // skipped when empty or whitespace, and the object-valued ones when null.
            IHTMLElement eleT = (IHTMLElement)target; IHTMLElement eleS = (IHTMLElement)source;
            if (!string.IsNullOrWhiteSpace(eleS.style.border)) eleT.style.border = eleS.style.border;
            if (eleS.style.backgroundColor != null) eleT.style.backgroundColor = eleS.style.backgroundColor;
            if (!string.IsNullOrWhiteSpace(eleS.style.padding)) eleT.style.padding = eleS.style.padding;
            if (eleS.style.verticalAlign != null) eleT.style.verticalAlign = eleS.style.verticalAlign;
            if (eleS.style.textAlign != null) eleT.style.textAlign = eleS.style.textAlign;
            // The target's content is replaced with a single non-breaking space; the source's
            // content is never copied.
            eleT.innerHTML = "&nbsp;";
        }

        /// <summary>
        /// 在底部插入行
        /// </summary>
        public void InsertBottomTableRow()
        {
            //修改将以后的行的跨行数加1
            var otherCells = _cells.Where(c => c.Bottom > _firstSelectionCell.Bottom && c.Top < _firstSelectionCell.Bottom);
            // Cells ending on the anchor's bottom line can come from different DOM rows. Ordering
            // them by grid Left lays the copies out left to right across the new row.
            var currentCells = _cells.Where(c => c.Bottom == _firstSelectionCell.Bottom).OrderBy(c => c.Left); ;
            //插入情况如下
            IHTMLTableRow tableRow = _firstSelectionCell.TableElement.insertRow(_firstSelectionCell.RowElement.rowIndex + _firstSelectionCell.Height);
            //1.1 插入的行跨行数均为1
            foreach (Cell tableCell in currentCells)
            {
                // The row inserted at index + Height sits directly below the anchor's full span,
                // so a tall anchor still gets its new row underneath its last row.
                IHTMLTableCell newCell = tableRow.insertCell(-1);
                TableCellCopy(tableCell.CellElement, newCell);
                // Each copy keeps the source's colSpan so the new row covers the full table width;
                // cells straddling the line are extended by rowSpan instead.
                newCell.colSpan = tableCell.CellElement.colSpan;
            }

            //2.1 插入行的上一行跨行数大于1
            foreach (var item in otherCells)
            {
                //修改跨行数加1
                item.CellElement.rowSpan++;
            }
        }

        /// <summary>
        /// 插入左列
        /// </summary>
        public void InsertLeftTableColumn()
        {
            //修改将以后的行的跨行数加1
            var otherCellsZ = _cells.Where(c => c.Left < _firstSelectionCell.Left && c.Right > _firstSelectionCell.Left);
            // A new cell is inserted before every cell whose left edge matches the anchor's, and
            // it copies that cell's rowSpan. Cells that straddle that edge are widened afterwards
            // instead.
            foreach (Cell cell in _cells.Where(c => c.Left == _firstSelectionCell.Left))
            {
                // Inserting at the cell's own index pushes it one place right, so the new cell
                // comes first.
                IHTMLTableCell newCell = cell.RowElement.insertCell(cell.CellElement.cellIndex);
                TableCellCopy(cell.CellElement, newCell);
                newCell.rowSpan = cell.CellElement.rowSpan;
            }
            //2.1 插入行的上一行跨行数大于1
            foreach (var item in otherCellsZ)
            {
                //修改跨行数加1
                item.CellElement.colSpan++;
            }
        }

        /// <summary>
        /// 插入右列
        /// </summary>
        public void InsertRightTableColumn()
        {
            // Cells crossing the anchor's right edge are widened instead of receiving an inserted
            // neighbour.
            var otherCellsY = _cells.Where(c => c.Left < _firstSelectionCell.Right && c.Right > _firstSelectionCell.Right);
            foreach (Cell cell in _cells.Where(c => c.Right == _firstSelectionCell.Right))
            {
                // Index + 1 places the new cell immediately right of every cell whose right edge
                // matches the anchor's.
                IHTMLTableCell newCell = cell.RowElement.insertCell(cell.CellElement.cellIndex + 1);
                TableCellCopy(cell.CellElement, newCell);
                newCell.rowSpan = cell.CellElement.rowSpan;
            }
            //2.1 插入行的上一行跨行数大于1
            foreach (var item in otherCellsY)
            {
                //修改跨行数加1
                item.CellElement.colSpan++;
            }
        }

        /// <summary>
        /// 当前是否选中的单元格时否可以拆分
        /// </summary>
        public bool TableCellCanFullSplitto { get; private set; }
        #endregion

        #region IMG

        /// <summary>
        /// 当前是否包含IMG(1、不包含anchor 2、包含anchor的&lt;hr/&gt;)
        /// </summary>
        public bool HasImg { get; private set; }

        /// <summary>
        /// 当前是否包含包含anchor的&lt;hr/&gt;
        /// </summary>
        public bool HasImgAnchor { get; private set; }

        /// <summary>
        /// ImgAnchor
        /// </summary>
        public IHTMLElement ImgAnchorElement { get; private set; }
        #endregion

        #region Link
        /// <summary>
        /// 当前是否包含链接
        /// </summary>
        public bool HasLink { get; private set; }

        private IHTMLAnchorElement _aElement;

        /// <summary>
        /// The setter keeps HasLink equal to AElement not being null.
        /// </summary>
        public IHTMLAnchorElement AElement
        {
            get { return _aElement; }
            private set
            {
                _aElement = value;
                HasLink = value != null;
            }
        }
        #endregion


        /// <summary>
        /// 当前是否选择了当前对象 如果选中的IMG的Id属性包含Anchor则表示不是实际的IMG对象
        /// </summary>
        private static bool CheckIsAnchor(IHTMLElement element)
        {
            // Images carrying the ke-anchor class stand for anchors, not real pictures, so they
            // are reported through HasImgAnchor instead of HasImg.
            return element.className == "ke-anchor";
        }
        /// <summary>
        /// 初始化图片
        /// </summary>
        private void InitialImg()
        {
            // Both flags are cleared first. ImgAnchorElement is not cleared and is only assigned
            // in the anchor-class branch.
            HasImgAnchor = HasImg = false;
            if (_selectionParentElement is IHTMLImgElement)
            {
                // A selected image is either an anchor-class image or a real image, never both.
                if (CheckIsAnchor(_selectionParentElement))
                {
                    ImgAnchorElement = _selectionParentElement;
                    HasImgAnchor = true;
                }
                else
                {
                    HasImg = true;
                }

            }
            else
            {
                // When the selection holds a container, every descendant IMG is scanned. One image
                // without the anchor class is enough to set HasImg, and the scan stops there.
                var imgEles = ((IHTMLElement2)_selectionParentElement).getElementsByTagName("IMG");
                foreach (IHTMLElement itm in imgEles)
                {
                    if (!CheckIsAnchor(itm))
                    {
                        HasImg = true; break;
                    }
                }
            }
        }
        /// <summary>
        /// 初始化表格
        /// </summary>
        private void InitialTable()
        {
            HasTable = false;
            // The table is looked for first as the parent element's first child, which covers a
            // selection wrapping a whole table. Failing that, the search walks up through the
            // ancestors.
            if (_selectionParentElement.children != null)
            {
                this.TableElement = ((IHTMLElementCollection)_selectionParentElement.children).item(0) as IHTMLTable;
                HasTable = (TableElement != null);

            }
            if (!HasTable)
            {
                //跳表元素向上
                TableElement = HtmlExpand.FindParentElement(_selectionParentElement, "TABLE") as IHTMLTable;
                HasTable = TableElement != null;
            }
            if (HasTable)
            {
                // The cell model must be built before the flags below, because they all read
                // _cells and _firstSelectionCell.
                InitCellls();

                //是否可以合并单元格
                if (_cells.Count(c => c.IsSelection) > 1)
                {
                    // Merging needs at least two selected cells that all share the anchor's top
                    // and bottom edges. A selection spanning rows with different bands cannot
                    // merge.
                    TableCellCanMerger = !_cells.Exists(c => c.IsSelection && (c.Top != _firstSelectionCell.Top || c.Bottom != _firstSelectionCell.Bottom));
                }
                else
                {
                    TableCellCanMerger = false;
                }

                TableCellCanRightMerger = GetRightCell(_firstSelectionCell) != null;
                TableCellCanDownstreamMerger = GetDownstreamCell(_firstSelectionCell) != null;
                // A cell of colSpan 1 and rowSpan 1 has nothing to split.
                TableCellCanFullSplitto = _firstSelectionCell.Width > 1 || _firstSelectionCell.Height > 1;
            }
        }
        /// <summary>
        /// 初始化表格单元格
        /// </summary>
        private void InitCellls()
        {
            // Rebuilds the model from scratch, so calling it again never leaves cells from an
            // earlier pass.
            this._cells = new List<Cell>();
            //单元格选择左边
            this._firstSelectionCell = null;

            //单元格选择对象
            var cellRange = _selectionTxtRange.duplicate();
            //判断是否存在表格内


            cellRange.moveToElementText(TableElement.GetElement());
            // inRange reports whether the given range lies inside the selection, so this is true
            // when the whole table's text is selected. In that case every cell is marked selected
            // without testing each row or cell.
            var isRowSelection = _selectionTxtRange.inRange(cellRange);
            bool isTableIn = isRowSelection;
            bool isCellSelection = isRowSelection;
            foreach (IHTMLTableRow row in TableElement.rows)
            {
                if (!isRowSelection)
                {
                    cellRange.moveToElementText(row.GetElement());
                    // When the table isn't wholly selected, each row is tested. A fully covered
                    // row marks all its cells selected without a per-cell test.
                    isTableIn = isCellSelection = _selectionTxtRange.inRange(cellRange);
                }
                foreach (IHTMLTableCell cell in row.cells)
                {
                    if (!isCellSelection)
                    {
                        cellRange.moveToElementText(cell.GetElement());
                        // Only when neither the table nor the row is covered is each cell tested
                        // on its own.
                        isTableIn = _selectionTxtRange.inRange(cellRange);
                    }

                    // Left is computed from the cells already added, so the order of appending to
                    // _cells matters for every later position.
                    var newCell = new Cell(TableElement, row, cell, row.rowIndex, CalcLeft(row.rowIndex), isTableIn);

                    if (isTableIn)
                    {
                        if (_firstSelectionCell == null)
                        {
                            _firstSelectionCell = newCell;
                            //计算是否有IMG等MSHTML标签，导致选中判定有误
                            if (_cells.Count > 0)
                            {
                                // The first covered cell may follow a cell whose last character is
                                // also selected, for example an image-only cell that fails the
                                // whole-cell test. The previous cell's final character is checked,
                                // and if it is selected, that cell becomes the anchor.
                                var lastCell = _cells.Last();
                                cellRange.moveToElementText(lastCell.CellElement.GetElement());
                                // Collapsing to the end and stretching the start back one
                                // character leaves a range holding just the cell's last character.
                                cellRange.collapse(false);
                                cellRange.moveStart("character", -1);
                                lastCell.IsSelection = _selectionTxtRange.inRange(cellRange);
                                //修正
                                if (lastCell.IsSelection)
                                {
                                    _firstSelectionCell = lastCell;
                                }
                            }

                        }
                    }
                    else if (_firstSelectionCell != null)
                    {
                        // Once a selection has started, an uncovered cell still counts as selected
                        // when its first character is inside the selection. That handles a
                        // selection that ends partway into a cell.
                        cellRange.collapse(true);
                        cellRange.moveEnd("character", 1);
                        newCell.IsSelection = _selectionTxtRange.inRange(cellRange);
                    }

                    _cells.Add(newCell);
                }
            }
            /*
            // 某些情况下，某些元素会使当前列 选择到格子之外的对象，Table对象和IMG等对象无法正确判定
            // 当_firstSelectionCell == null时有此issues，尤其表格元素和单行是IMG等对象的元素													
            */
            if (_firstSelectionCell == null)
            {
                // When no cell was detected as covered, the anchor falls back to the TD enclosing
                // the selection's parent element. This relies on that TD being one of the modelled
                // cells, since the result is used without a null check.
                var parentCellElement = HtmlExpand.FindParentElement(_selectionTxtRange.parentElement(), "TD") as IHTMLTableCell;
                _firstSelectionCell = _cells.Find(cell => cell.CellElement == parentCellElement);
                _firstSelectionCell.IsSelection = true;
            }
        }
        /// <summary>
        /// 计算当前择选范围，向 Rows 方向(垂直)相对于外框 Top 已合并跨列的起始位置Left
        /// </summary>
        /// <param name="top"></param>
        /// <returns></returns>
        private int CalcLeft(int top)
        {
            if (_cells.Count == 0) return 0;
            // Cells already added that cover row top are sorted by Left and walked from column 0.
            // The first gap found is this cell's Left.
            var rowCells = _cells.Where(cell => cell.Top <= top && cell.Bottom > top).OrderBy(cell => cell.Left);
            var result = 0;
            foreach (Cell item in rowCells)
            {
                // An example: row 0 holds A (colSpan 2, rowSpan 2) and B. In row 1, only A covers
                // the row, so the walk reaches 2, and row 1's first cell gets Left 2.
                if (item.Left == result)
                {
                    //计算下一个单元格
                    result = item.Right;
                }
                else
                {
                    //当该单元格的Left属性局域了之前计算的位置，则表示已发生合并跨列
                    return result;
                }
            }
            // Without a gap, the new cell starts right after the last occupied column. For the
            // first cell of the table, _cells is empty and the result is 0.
            return result;
        }
    }
}
