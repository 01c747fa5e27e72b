/*
 * A dialog that shows one package's detail rows and lets the user copy the selected rows' order
 * numbers or SKUs to the clipboard, select or unselect all rows, revoke a single row, or revoke
 * the whole package. The window binds to PackageDetailsViewModel, which starts loading the package
 * in its constructor through ThreadProxy.Execute and fills Package in its callback. Each revoke
 * action sets IsWaiting and WaitMessage before handing the work to ThreadProxy.Execute, and a
 * callback clears them afterwards. The revoke actions read Package.Id, so they need the load to
 * have finished.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// PackageDetails.xaml 的交互逻辑
    /// </summary>
    public partial class PackageDetails : BaseWindow
    {
        /// <summary>
        /// Also the DataContext, so wait-state changes made here reach the bindings.
        /// </summary>
        private PackageDetailsViewModel _viewModel;
        /// <summary>
        /// Set to true only when whole-package revocation returns true, so the caller can read it
        /// after the dialog closes.
        /// </summary>
        public bool IsDeletePackage { get; set; }
        public PackageDetails(long packageId, InventoryBLL bll)
        {
            InitializeComponent();
            // Package is null until the view model's load callback runs.
            this.DataContext = _viewModel = new PackageDetailsViewModel(packageId, bll);
        }

        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            // With no selection, the clipboard is left untouched.
            if (listView.SelectedItems.Count > 0)
            {
                List<string> vals = new List<string>();
                // The cast in foreach assumes every selected item is a PackageDetail. Values are
                // joined in selection order, so two rows "A" and "B" give "A" and "B" on separate
                // lines.
                foreach (JSON.GTA.API.Contract.PackageDetail detail in listView.SelectedItems)
                {
                    vals.Add(detail.OrderNumber);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, vals));
            }
        }

        private void CopySku_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                List<string> vals = new List<string>();

                foreach (JSON.GTA.API.Contract.PackageDetail detail in listView.SelectedItems)
                {
                    vals.Add(detail.Sku.ToString());
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, vals));
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = (CheckBox)sender;
            // A null state and an unchecked state both fall through to UnselectAll.
            if (check.IsChecked.HasValue)
            {
                if (check.IsChecked.Value)
                {
                    listView.SelectAll();
                    return;
                }
            }
            listView.UnselectAll();
        }

        private void DeletePakckage_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.ConfirmYesNo("确定撤销当前出库记录？", null))
            {
                // Cleared again in DeletePackageCallBack whether the call succeeds or fails.
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在撤销...";
                ThreadProxy.Execute<bool>(_viewModel.DeletePackage, DeletePackageCallBack);
            }
        }

        private void DeletePackageCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            // A null result only clears the wait state.
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    // A false result leaves the dialog open with no message. A true result marks
                    // the deletion, and setting DialogResult closes a window shown with
                    // ShowDialog.
                    if ((bool)result.Result)
                    {
                        IsDeletePackage = true;
                        DialogResult = true;
                    }
                }
            }
        }

        private void RevokeOutbound_Click(object sender, RoutedEventArgs e)
        {
            // The clicked hyperlink's Tag carries its row. The as-cast yields null if the Tag is
            // not a PackageDetail.
            PackageDetail detail = ((Hyperlink)sender).Tag as PackageDetail;
            if (MessageBoxHelper.ConfirmYesNo("确定撤消此产品的出库记录？", null))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在删除...";
                // DeletePackageDetail shows its own success or failure message and refreshes the
                // package. The callback only clears the wait state and reports errors.
                ThreadProxy.Execute<PackageDetail>(_viewModel.DeletePackageDetail, detail, DefaultCallBack);
            }
        }

        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result != null && result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
    }

    class PackageDetailsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps the handler field out of serialization, so subscribers are not serialized with the
        /// view model.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private InventoryBLL _bll;
        private bool _isWaiting;
        private string _waitMessage;
        private JSON.GTA.API.Contract.Package _package;

        /// <summary>
        /// Explicit accessors route subscriptions to the field that OnPropertyChanged raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public PackageDetailsViewModel(long packageId, InventoryBLL bll)
        {
            _bll = bll;
            this.GetPackageDetailsData(packageId);
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // Notification is raised only on an actual change, so setting the same value twice
                // raises nothing.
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

        public JSON.GTA.API.Contract.Package Package
        {
            get { return _package; }
            set
            {
                if (_package != value)
                {
                    _package = value;
                    OnPropertyChanged("Package");
                }
            }
        }

        /// <summary>
        /// _bll.GetPackage receives packageId, and DefaultCallBack stores the result.
        /// </summary>
        public void GetPackageDetailsData(long packageId)
        {
            this.IsWaiting = true;
            this.WaitMessage = lang.WaitingForThe;

            ThreadProxy.Execute<long, JSON.GTA.API.Contract.Package>(
                    this._bll.GetPackage,
                    packageId,
                    this.DefaultCallBack
                );
        }

        /// <summary>
        /// Calls GetPackage directly on the calling thread, reusing the current Package.Id, so it
        /// needs a loaded Package.
        /// </summary>
        public void RefreshData()
        {
            var result = _bll.GetPackage(this.Package.Id);
            this.Package = result;
        }

        /// <summary>
        /// Clears IsWaiting but leaves WaitMessage set. On error, Package keeps its previous value.
        /// A result that is not a Package becomes null through the as-cast.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            var _package = result.Result as JSON.GTA.API.Contract.Package;
            this.Package = _package;
        }

        public void DeletePackageDetail(PackageDetail details)
        {
            // On success the package is reloaded, so the shown details come from a new call to
            // GetPackage.
            if (_bll.DeletePackageDetail(this.Package.Id, details.Id))
            {
                this.RefreshData();
                MessageBoxHelper.ShowMessage("删除成功");
            }
            else
            {
                MessageBoxHelper.ShowMessage("删除失败");
            }
        }

        /// <summary>
        /// Returns the business layer's result. DeletePackageCallBack decides from it whether to
        /// close the dialog.
        /// </summary>
        public bool DeletePackage()
        {
            return this._bll.DeletePackageById(this.Package.Id);
        }
    }
}
