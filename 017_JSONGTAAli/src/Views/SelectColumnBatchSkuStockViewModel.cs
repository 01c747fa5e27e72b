/*
 * Backs the column-picking dialog. It turns a map of column headers to column numbers into a list
 * of choices, holds the two chosen headers, and looks each one up to get its number. Validation
 * goes through IDataErrorInfo: the indexer checks one property at a time, and Error combines both
 * checks so the window can refuse Ok until both columns are picked. Setters raise PropertyChanged
 * only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.Views
{
    public class SelectColumnBatchSkuStockViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Map from the caller. Items lists its keys and both ColumnNum properties look up in it,
        /// so the selections are expected to be keys of it.
        /// </summary>
        Dictionary<string, int> ColumnsName;

        public SelectColumnBatchSkuStockViewModel(Dictionary<string, int> columnsName)
        {
            this.ColumnsName = columnsName;
            // The keys are copied into a new list, so later changes to the dictionary do not show
            // up in Items.
            this.Items = new ObservableCollection<string>(ColumnsName.Keys.ToList());
        }

        private ObservableCollection<string> _items;
        public ObservableCollection<string> Items
        {
            get { return this._items; }
            set
            {
                if (this._items != value)
                {
                    this._items = value;
                    this.OnPropertyChanged("Items");
                }
            }
        }

        private string _selectItemSku;
        public string SelectItemSku
        {
            get { return _selectItemSku; }
            set
            {
                if (_selectItemSku != value)
                {
                    _selectItemSku = value;
                    this.OnPropertyChanged("SelectItemSku");
                }
            }
        }

        /// <summary>
        /// Plain dictionary lookup: a selection that is not a key throws KeyNotFoundException, and
        /// a null selection throws ArgumentNullException, so read this only once Error is empty.
        /// Example: with the map {"SKU": 2} and "SKU" selected, it returns 2.
        /// </summary>
        public int SelectItemSkuColumnNum
        {
            get
            {
                return ColumnsName[this.SelectItemSku];
            }
        }

        private string _selectItemStock;
        public string SelectItemStock
        {
            get { return _selectItemStock; }
            set
            {
                if (_selectItemStock != value)
                {
                    _selectItemStock = value;
                    this.OnPropertyChanged("SelectItemStock");
                }
            }
        }

        /// <summary>
        /// Same lookup for the stock column, with the same precondition as SelectItemSkuColumnNum.
        /// </summary>
        public int SelectItemStockColumnNum
        {
            get
            {
                return ColumnsName[this.SelectItemStock];
            }
        }
        #region IDataErrorInfo

        /// <summary>
        /// Runs both indexer checks, drops the empty results and joins the rest with newlines. It
        /// returns an empty string only when both columns are selected, and two lines of messages
        /// when neither is.
        /// </summary>
        public string Error
        {
            get
            {

                List<string> errors = new List<string>();
                errors.Add(this["SelectItemSku"]);
                errors.Add(this["SelectItemStock"]);
                return string.Join(Environment.NewLine, errors.Where(p => !string.IsNullOrEmpty(p)));
            }
        }

        /// <summary>
        /// Returns a message only for the two known property names, and only when that selection is
        /// null or empty. Any other name, or a filled selection, yields an empty string, which
        /// counts as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectItemSku":
                        if (string.IsNullOrEmpty(this.SelectItemSku))
                        {
                            return "未选择商品编码对应列";
                        }
                        break;
                    case "SelectItemStock":
                        if (string.IsNullOrEmpty(this.SelectItemStock))
                        {
                            return "未选择库存数量对应列";
                        }
                        break;
                }
                return string.Empty;
            }
        }
        #endregion
        #region INotifyPropertyChanged 成员
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

}
