/*
 * A modal window for enabling, disabling, editing and deleting template entries, opened through
 * the static ShowDialog<T>. ShowDialog moves onto the UI thread if needed and wraps each data item
 * in a SelectDatas<T>, enabled when the item is in the selected list. It returns that wrapped
 * collection on confirm and null otherwise. The handlers set flags on the list rows (IsEnabled,
 * IsDelete, IsUpdate, Update) rather than removing them. They then refresh listView, whose filter
 * hides deleted rows, matches the search text and can limit the list to enabled rows.
 */
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace JSON.GTA.ControlLibrary
{
    public partial class TemplateManage : BaseWindow, IComponentConnector
    {
        private TemplateManage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The callback passed to ShowDialog; edit_Click hands it a row's Tag, and a non-null
        /// result is stored on that row as its update.
        /// </summary>
        private Func<object, object> Update;

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool: only true selects every row, while false or null
            // clears the selection.
            if ((((CheckBox)sender).IsChecked == true))
            {
                this.listView.SelectAll();
                return;
            }
            this.listView.UnselectAll();
        }

        private void startUsing_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelectedItems())
            {
                // ToList snapshots the selection before the flags change, and OfType skips any row
                // that is not a SelectEnabled.
                foreach (SelectEnabled select in (from selest in this.listView.SelectedItems.OfType<SelectEnabled>() select selest).ToList<SelectEnabled>())
                {
                    select.IsEnabled = true;
                }
                // The list is refreshed after the flags change because listView_Filter reads
                // IsEnabled, so with the enabled-only box checked the rows shown can change.
                listView.Refresh();
            }
        }

        public bool IsSelectedItems()
        {
            // Returns false and asks the user to select data first when the selection is null or
            // empty.
            if ((this.listView.SelectedItems != null) && (this.listView.SelectedItems.Count > 0))
            {
                return true;
            }
            MessageBoxHelper.ShowMessage("请选择需要操作的数据", null);
            return false;
        }

        private void disable_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelectedItems())
            {
                foreach (SelectEnabled select in (from selest in this.listView.SelectedItems.OfType<SelectEnabled>() select selest).ToList<SelectEnabled>())
                {
                    select.IsEnabled = false;
                }
                listView.Refresh();
            }
        }

        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes the window and makes ShowDialog<T> return the
            // data. cancel_Click only closes, so ShowDialog returns false and the caller gets
            // null.
            base.DialogResult = true;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            listView.Refresh();
        }

        private void edit_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is what the callback receives, and the hyperlink's DataContext is the row
            // that is marked updated and given the result.
            Hyperlink hyperlink = sender as Hyperlink;
            object update = Update(hyperlink.Tag);
            if (update != null)
            {
                (hyperlink.DataContext as SelectEnabled).IsUpdate = true;
                (hyperlink.DataContext as SelectEnabled).Update = update;
                MessageBoxHelper.ShowMessage("编辑成功", null);
            }
        }

        private void delete_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            // The Tag supplies both the name in the prompt and the row to flag. The row stays in
            // the collection with IsDelete set, and the filter hides it.
            if (MessageBoxHelper.ConfirmYesNo("是否删除" + hyperlink.Tag.ToString() + "模板", null))
            {
                (hyperlink.Tag as SelectEnabled).IsDelete = true;
                listView.Refresh();
            }
        }

        public static ObservableCollection<SelectDatas<T>> ShowDialog<T>(string title, ObservableCollection<T> datas, ObservableCollection<T> selecteItems, Window window, Func<object, object> update)
        {
            // Off the UI thread, the same method is re-entered through the Dispatcher with
            // identical arguments and its result is returned.
            if (!ApplicationExt.IsUIThread(Application.Current))
            {
                return (ObservableCollection<SelectDatas<T>>)Application.Current.Dispatcher.Invoke(new Func<string, ObservableCollection<T>, ObservableCollection<T>, Window, Func<object, object>, ObservableCollection<SelectDatas<T>>>(TemplateManage.ShowDialog<T>), new object[] { title, datas, selecteItems, window, update });
            }
            TemplateManage view = new TemplateManage
            {
                Title = title,
                Owner = window?.Owner
            };
            view.Update = update;
            ViewModel<T> viewModel = new ViewModel<T>(datas, selecteItems);
            if (update != null)
            {
                // The view model's IsUpdate is true only when an update callback was supplied.
                viewModel.IsUpdate = true;
            }
            view.DataContext = viewModel;
            if (view.ShowDialog() == true)
            {
                // The wrapper collection is returned whole, including rows flagged as deleted or
                // disabled, so callers must read those flags.
                return viewModel.Datas;
            }
            return null;
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            listView.Refresh();
        }

        private void listView_Filter(object sender, FilterEventArgs e)
        {
            // The search text and item strings are both upper-cased before Contains, so matching
            // ignores case: "ab" matches an item whose text is "XABY".
            var filterText = this.txtSearch.Text.ToLower().Trim();

            // Deleted rows are hidden whatever the search text or checkbox state.
            if ((e.Item as SelectEnabled).IsDelete)
            {
                e.Accepted = false;
                return;
            }

            string itemString = e.Item.ToString();
            // With the checkbox on, only enabled rows whose text contains the search are shown; an
            // empty search matches all enabled rows, because Contains of an empty string is true.
            if (checkBox.IsChecked == true)
            {
                e.Accepted = itemString.ToUpper().Trim().Contains(filterText.ToUpper().Trim()) && (e.Item as SelectEnabled).IsEnabled;
            }
            else
            {
                if (string.IsNullOrEmpty(filterText))
                {
                    // With no search text, every row is shown except one whose text is the
                    // placeholder "please select" (请选择); a non-empty search can still match that
                    // placeholder.
                    e.Accepted = e.Item?.ToString() != "请选择";
                }
                else
                {
                    e.Accepted = itemString.ToUpper().Trim().Contains(filterText.ToUpper().Trim());
                }
            }
        }

        /// <summary>
        /// Holds the wrapped rows that the window binds to, plus the IsUpdate flag.
        /// </summary>
        private class ViewModel<T> : INotifyPropertyChanged
        {
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public ViewModel(ObservableCollection<T> datas, ObservableCollection<T> selecteItems)
            {
                ObservableCollection<SelectDatas<T>> collection = new ObservableCollection<SelectDatas<T>>();
                foreach (T local in datas)
                {
                    // Initial IsEnabled comes from Contains, which uses T's equality. For example,
                    // datas {A, B, C} with selected {B} gives only B enabled.
                    collection.Add(new SelectDatas<T> { Data = local, IsEnabled = selecteItems.Contains(local) });
                }
                Datas = collection;
            }

            /// <summary>
            /// Explicit add and remove accessors store handlers in a backing field marked
            /// NonSerialized, so the handlers are left out of serialization.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value);
                }
                remove
                {
                    _propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value);
                }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public ObservableCollection<SelectDatas<T>> Datas
            {
                get
                {
                    return _datas;
                }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }

            public bool IsUpdate
            {
                get
                {
                    return _isUpdate;
                }
                set
                {
                    if (_isUpdate != value)
                    {
                        _isUpdate = value;
                        this.OnPropertyChanged("IsUpdate");
                    }
                }
            }

            private ObservableCollection<SelectDatas<T>> _datas;

            private bool _isUpdate;
        }
    }
}
