/*
 * A dialog that maps two columns of a sheet, the item-code column and the stock-quantity column,
 * using a dictionary from column name to column number. It also offers a choice between
 * overwriting and adding stock. The nested view model lists the names, holds the two chosen names
 * and validates both through IDataErrorInfo. Ok_Click closes with DialogResult true only when
 * Error is empty and the user accepts the confirmation. After that, SelectItemSkuColumnNum,
 * SelectItemStockColumnNum and selectExcute hold the choices.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.BasicLibrary;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class SelectColumnBatchSkuStock : BaseWindow, IComponentConnector
    {

        public class SelectColumnBatchSkuStockViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            #region Private Properties

            /// <summary>
            /// Maps each column name to its column number; it feeds Items and both ColumnNum
            /// lookups.
            /// </summary>
            private Dictionary<string, int> ColumnsName;

            private System.Collections.ObjectModel.ObservableCollection<string> _items;

            private string _selectItemSku;

            private string _selectItemStock;
            #endregion

            #region INotifyPropertyChanged
            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="columnsName">列名与列号</param>
            public SelectColumnBatchSkuStockViewModel(Dictionary<string, int> columnsName)
            {
                this.ColumnsName = columnsName;
                // Items is built from the dictionary keys once, in the dictionary's enumeration
                // order, so later changes to the dictionary do not reach the list; a null
                // dictionary throws here.
                Items = new System.Collections.ObjectModel.ObservableCollection<string>(ColumnsName.Keys.ToList());
            }

            #region Properties

            public System.Collections.ObjectModel.ObservableCollection<string> Items
            {
                get { return _items; }
                set
                {
                    // Notification is raised only when a different collection reference is
                    // assigned.
                    if (_items != value)
                    {
                        _items = value;
                        OnPropertyChanged("Items");
                    }
                }
            }

            public string SelectItemSku
            {
                get { return _selectItemSku; }
                set
                {
                    if (_selectItemSku != value)
                    {
                        _selectItemSku = value;
                        OnPropertyChanged("SelectItemSku");
                    }
                }
            }
            /// <summary>
            /// While nothing is selected the key is null and Dictionary throws
            /// ArgumentNullException, and an unknown name throws KeyNotFoundException, so read this
            /// only once Error is empty.
            /// </summary>
            public int SelectItemSkuColumnNum => ColumnsName[SelectItemSku];

            public string SelectItemStock
            {
                get { return _selectItemStock; }
                set
                {
                    if (_selectItemStock != value)
                    {
                        _selectItemStock = value;
                        OnPropertyChanged("SelectItemStock");
                    }
                }
            }

            /// <summary>
            /// Same lookup rule as SelectItemSkuColumnNum: valid only after a stock column name has
            /// been chosen.
            /// </summary>
            public int SelectItemStockColumnNum => ColumnsName[SelectItemStock];
            #endregion

            #region IDataErrorInfo
            /// <summary>
            /// Gathers the message for each of the two properties, drops the empty ones and joins
            /// the rest with newlines. For example, if only the stock column is chosen, Error is
            /// just the item-code message, and an empty string means both columns are set.
            /// </summary>
            public string Error
            {
                get
                {
                    var list = new List<string>();
                    list.Add(this["SelectItemSku"]);
                    list.Add(this["SelectItemStock"]);

                    return string.Join(Environment.NewLine, list.Where(p => !string.IsNullOrEmpty(p)));
                }
            }

            public string this[string columnName]
            {
                get
                {

                    // Only the two selection properties are checked: each is invalid while null or
                    // empty, and any other property name always counts as valid.
                    switch (columnName)
                    {
                        case "SelectItemSku":
                            {
                                if (string.IsNullOrEmpty(SelectItemSku))
                                {
                                    return "未选择商品编码对应列";
                                }
                            }
                            break;
                        case "SelectItemStock":
                            {
                                if (string.IsNullOrEmpty(SelectItemStock))
                                {
                                    return "未选择库存数量对应列";
                                }
                            }
                            break;
                    }
                    return string.Empty;
                }
            }
            #endregion

        }

        /// <summary>
        /// The same instance is the window's DataContext, so bindings and Ok_Click read one state.
        /// </summary>
        public SelectColumnBatchSkuStockViewModel _viewModel;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelectColumnBatchSkuStock(Dictionary<string, int> columnsName)
        {
            InitializeComponent();
            DataContext = _viewModel = new SelectColumnBatchSkuStockViewModel(columnsName);
            // Index 0 overwrites stock and index 1 adds to it; selectExcute later stores this
            // index.
            excuteList = new List<string>() { "覆盖库存", "添加库存" };
            CBExcute.ItemsSource = excuteList;
            // Overwrite is preselected so the combo box never starts empty.
            CBExcute.SelectedIndex = 0;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Because of the short circuit, the confirmation (same merchant code takes the last
            // stock value in the sheet) is shown only when validation passes. Declining it leaves
            // the dialog open with no further message.
            if (string.IsNullOrEmpty(_viewModel.Error) && MessageBoxHelper.Confirm("相同商家编码,自动取表格中最后一个库存值"))
            {
                // The index is saved before DialogResult is set, because setting DialogResult
                // closes the window.
                selectExcute = CBExcute.SelectedIndex;
                this.DialogResult = true;
                return;
            }

            // This is reached on a validation failure or after a declined confirmation; the
            // message appears only in the first case.
            if (!string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        public List<string> excuteList { get; set; }
        /// <summary>
        /// Holds CBExcute.SelectedIndex as it was when OK was accepted; it is 0 until then.
        /// </summary>
        public int selectExcute { get; set; }
    }
}
