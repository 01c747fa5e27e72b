/*
 * Backs the column configuration dialog by keeping the editable list of GridViewColumnConfig items
 * with Sort values numbered 1..n. It reorders them either by drag and drop or when a column's Sort
 * is edited. Editing a Sort raises that column's ActionEvent, which runs ColumnConverts through
 * ThreadProxy.Execute while a wait message shows; CallbackMethod then swaps in the reordered
 * collection. The isConvert flag is the shared guard that stops the renumbering done by Drag,
 * ReSort and ColumnConverts from starting that cycle again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    public class GridViewConfigViewModels : INotifyPropertyChanged
    {
        private ObservableCollection<GridViewColumnConfig> _items;
        private bool _isWaiting;
        private string _waitMessage;
        private string _searchText;
        /// <summary>
        /// True while the view model itself is changing Sort values. ColumnConvert ignores
        /// ActionEvent while it is set.
        /// </summary>
        private bool isConvert;

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public ObservableCollection<GridViewColumnConfig> Items
        {
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged("SearchText");
                }
            }
        }
        /// <summary>
        /// Null entries, left by GridViewColumnConfig.Create for display slots it could not fill,
        /// are dropped. Numbering happens before the ActionEvent subscriptions, so the first ReSort
        /// triggers nothing.
        /// </summary>
        public GridViewConfigViewModels(ObservableCollection<GridViewColumnConfig> items)
        {
            Items = new ObservableCollection<GridViewColumnConfig>(items.Where(o => o != null));
            ReSort(Items);
            foreach (GridViewColumnConfig col in Items)
            {
                col.ActionEvent += ColumnConvert;
            }
        }

        /// <summary>
        /// Moves dragData to the position targetData held, then renumbers. Example: with A, B, C,
        /// D, dragging D onto B takes B's index 1, removes D and inserts it there, giving A, D, B,
        /// C numbered 1..4. isConvert is set around the move so the Sort changes from ReSort do not
        /// start ColumnConvert.
        /// </summary>
        public void Drag(GridViewColumnConfig dragData, GridViewColumnConfig targetData)
        {
            if (dragData != targetData)
            {
                isConvert = true;
                var index = Items.IndexOf(targetData);
                if (index >= 0)
                {
                    if (Items.Remove(dragData))
                    {
                        Items.Insert(index, dragData);
                        ReSort(Items);
                    }
                }
                isConvert = false;
            }
        }

        /// <summary>
        /// Handler for every column's ActionEvent. Only the first change starts a reorder; later
        /// ones are ignored until CallbackMethod clears isConvert.
        /// </summary>
        public void ColumnConvert(object sender, EventArgs e)
        {
            if (!isConvert)
            {
                isConvert = true;
                this.IsWaiting = true;
                this.WaitMessage = "刷新列配置";
                ThreadProxy.Execute<ObservableCollection<GridViewColumnConfig>>(ColumnConverts, CallbackMethod);
            }
        }

        #region ThreadProxy methods

        /// <summary>
        /// Runs when the work ends. It clears the wait state and the guard, then either shows the
        /// error and keeps the current Items, or replaces Items with the reordered collection. That
        /// collection holds the same column objects, so their ActionEvent subscriptions stay in
        /// place.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            this.IsWaiting = false;
            this.WaitMessage = "";
            this.isConvert = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            else
            {
                this.Items = obj.Result as ObservableCollection<GridViewColumnConfig>;
            }
        }

        /// <summary>
        /// Settles the clash after one column's Sort was set to a number already in use. The first
        /// column in list order holding that number moves one place later, then a stable sort and
        /// renumbering follow. Example: Sorts 1..5 with the fourth column set to 2 become 1,3,3,2,5
        /// after the bump, so the edited column ends up second. If no number is shared, First
        /// throws and CallbackMethod shows the error.
        /// </summary>
        public ObservableCollection<GridViewColumnConfig> ColumnConverts()
        {
            var rsort = Items.GroupBy(x => x.Sort).Where(g => g.Count() > 1).First().Key;
            var rcol = Items.Where(o => o.Sort == rsort).FirstOrDefault();
            rcol.Sort = rcol.Sort + 1;
            var idata = new ObservableCollection<GridViewColumnConfig>(Items.OrderBy(o => o.Sort));
            ReSort(idata);
            return (idata);
        }

        #endregion
        
        /// <summary>
        /// Numbers the columns 1..n in their current collection order. Each change raises that
        /// column's ActionEvent, so callers set isConvert first or call this before subscribing.
        /// </summary>
        private void ReSort(ObservableCollection<GridViewColumnConfig> itemsdata)
        {
            var i = 1;
            foreach (var col in itemsdata)
            {
                col.Sort = i;
                i++;
            }
        }
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
