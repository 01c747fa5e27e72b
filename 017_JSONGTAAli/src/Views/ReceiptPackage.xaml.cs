/*
 * Shows a dialog where the user moves package records out of a list, then reports which ones were
 * removed. The window builds a nested view model that holds two observable collections: Packages,
 * which the list shows, and RemovePackages, which collects what was taken out. Per-row links, the
 * select-all and remove-selected buttons and the search box all change those collections or
 * SearchText. Each SearchText change makes the owner refresh the list view, whose filter reads
 * SearchText. After OK sets DialogResult to true, the caller reads the result through
 * GetRemovePackages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{

    public partial class ReceiptPackage : JSON.GTA.ControlLibrary.BaseWindow
    {
        private readonly ViewModel _viewModel;
        private JSON.GTA.Ali.Entity.PackageRecord[] packageRecords;
        private ReceiptCreate.SubmitStatus status;

        public ReceiptPackage(JSON.GTA.Ali.Entity.PackageRecord[] packages, ReceiptCreate.SubmitStatus submitStatus)
        {
            if (packages == null || packages.Length == 0)
                throw new ArgumentNullException("packages");

            InitializeComponent();
            
            // The view model is both the DataContext and the field used by the handlers below, so
            // bindings and code work on the same collections.
            this.DataContext = _viewModel = new ViewModel(this, packages, submitStatus);
            // For Submitted or Printed status the operation column is taken off the grid, so rows
            // show no remove link.
            if (submitStatus == ReceiptCreate.SubmitStatus.Submitted || submitStatus == ReceiptCreate.SubmitStatus.Printed)
                _gridView.Columns.Remove(OpertionColumn);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Descending on IsSubmitted puts records whose IsSubmitted is true above the rest.
            listView.Items.SortDescriptions.Add(new SortDescription("IsSubmitted", ListSortDirection.Descending));
        }

        /// <summary>
        /// Called by ViewModel.SearchText after each change, so the rows shown can follow the new
        /// text read by listView_Filter.
        /// </summary>
        protected void OnRefresh()
        {
            listView.Refresh();
        }

        public JSON.GTA.Ali.Entity.PackageRecord[] GetRemovePackages()
        {
            // ToArray hands the caller a separate array, so later changes to RemovePackages do not
            // alter what was returned.
            return _viewModel.RemovePackages.ToArray();
        }

        private void Remove_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The clicked row's record comes from the hyperlink's CommandParameter. If the sender
            // is not a Hyperlink, the result is null, and RemovePackage then finds nothing to
            // remove.
            var package = ((sender as System.Windows.Documents.Hyperlink)?.CommandParameter as JSON.GTA.Ali.Entity.PackageRecord);
            _viewModel.RemovePackage(package);
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // With nothing removed, the dialog closes at once without asking. Otherwise the
            // confirmation shows the removal count, plus an extra warning when Packages is empty
            // because every package was removed. If the user declines, the window stays open.
            if (_viewModel.RemovePackages.Count == 0
            || JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(string.Format("确定移除 {0} 个包裹{1}？",
                    _viewModel.RemovePackages.Count,
                    _viewModel.Packages.Count == 0 ? "，<b>移除全部包裹相当于移除当前发货单</b>" : "")))
            {
                this.DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #region ViewModel

        class ViewModel : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private ReceiptCreate.SubmitStatus _submitStatus;
            private string _searchText;

            public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            public ReceiptCreate.SubmitStatus SubmitStatus
            {
                get { return _submitStatus; }
                set
                {
                    if (_submitStatus != value)
                    {
                        _submitStatus = value;
                        OnPropertyChanged("SubmitStatus");
                    }
                }
            }

            public ViewModel(ReceiptPackage owner, JSON.GTA.Ali.Entity.PackageRecord[] records, ReceiptCreate.SubmitStatus submitStatus)
            {
                // SubmitStatus is set before the event can have any listeners, so this raises no
                // bound update.
                this.SubmitStatus = submitStatus;
                this.Packages = new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Ali.Entity.PackageRecord>(records);
                this.RemovePackages = new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Ali.Entity.PackageRecord>();
                this.Owner = owner;
            }

            public System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Ali.Entity.PackageRecord> Packages { get; }

            public System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Ali.Entity.PackageRecord> RemovePackages { get; }

            internal void RemovePackage(JSON.GTA.Ali.Entity.PackageRecord package)
            {
                // A record moves only when Remove finds it in Packages. A record that is already
                // removed, or not in the list, is never added to RemovePackages a second time.
                if (this.Packages.Remove(package))
                {
                    this.RemovePackages.Add(package);
                }
            }

            public ReceiptPackage Owner { get; }

            public string SearchText
            {
                get { return _searchText; }
                set
                {
                    // Setting the same text again skips both the notification and the list
                    // refresh.
                    if (_searchText != value)
                    {
                        _searchText = value;
                        OnPropertyChanged("SearchText");
                        Owner.OnRefresh();
                    }
                }
            }
        }

        #endregion

        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            // An empty or whitespace-only search accepts every item.
            if (string.IsNullOrWhiteSpace(_viewModel.SearchText))
            {
                e.Accepted = true;
                return;
            }
            var package = e.Item as JSON.GTA.Ali.Entity.PackageRecord;
            // A match on either PackagerID or LPLNumber is enough, ignoring case under the current
            // culture. A null PackagerID counts as -1, so only LPLNumber is checked. For example,
            // the search "ab" accepts a record whose LPLNumber is "XAB1".
            e.Accepted = package != null
                    && ((package.PackagerID?.IndexOf(_viewModel.SearchText, StringComparison.CurrentCultureIgnoreCase) ?? -1) >= 0
                    || package.LPLNumber.IndexOf(_viewModel.SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0); 
        }

        private void SelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            listView.SelectAll();
        }

        private void RemoveSelect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Nothing happens unless CheckIsSelected reports a selection. The confirmation then
            // shows how many rows are selected.
            if (listView.CheckIsSelected())
            {
                var packages = listView.GetSelectedItems<JSON.GTA.Ali.Entity.PackageRecord>();
                if (JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm($"确定移除选中 {packages.Count()} 笔包裹？"))
                {
                    foreach (var package in packages)
                    {
                        // Each selected record goes through the same RemovePackage path as a
                        // single-row link.
                        this._viewModel.RemovePackage(package);
                    }
                }
            }
        }
    }
}
