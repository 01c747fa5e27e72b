/*
 * Provides a dialog for renaming an online shop's display nickname and for opening the shop's data
 * folder. The nested ViewModel wraps the shop and exposes DisplayShopName with change notification
 * and IDataErrorInfo validation. That validation requires a non-blank name of at most 50
 * characters that AccountBLL does not report as already used. Clicking Save runs ViewModel.Save on
 * a BackgroundWorker, and any exception thrown there comes back to the completion handler. That
 * handler closes the dialog with a true result on success, or shows the error message and keeps
 * the window open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Entity;

namespace JSON.GTA.DHGate.Views
{
    public partial class ShopOption : BaseWindow
    {
        /// <summary>
        /// Assigned only in the public constructor, after the chained private constructor has
        /// loaded the XAML.
        /// </summary>
        private readonly ViewModel _viewModel;


        #region ViewModel

        private class ViewModel : IDataErrorInfo, INotifyPropertyChanged
        {
            /// <summary>
            /// The shop being edited; its Nickname is the baseline that decides whether Save has
            /// anything to write.
            /// </summary>
            private OnlineShop _currentShop;
            private string _displayShopName;

            public ViewModel(OnlineShop shop)
            {
                if (shop == null) throw new ArgumentNullException("shop");
                _currentShop = shop;

                // Goes through the property setter; no handler is attached yet, so the
                // notification raised here reaches nobody.
                DisplayShopName = _currentShop.Nickname;
            }

            public string DisplayShopName
            {
                get { return _displayShopName; }
                set
                {
                    // Skipping equal values stops a binding that writes the same text back from
                    // raising a needless PropertyChanged.
                    if (_displayShopName != value)
                    {
                        _displayShopName = value;
                        OnPropertyChanged("DisplayShopName");
                    }
                }
            }

            private void SaveShopInfo()
            {
                // An unchanged name skips validation and the update, so saving straight away still
                // counts as success and closes the dialog.
                if (DisplayShopName!=_currentShop.Nickname)
                {
                    // Validation is run again because bound error messages do not stop the Save
                    // click; a thrown message travels to RunWorkerCompleted as e.Error.
                    var error = this["DisplayShopName"];
                    if (string.IsNullOrEmpty(error))
                    {
                        var bll = new AccountBLL();
                        var isSuccessfull = bll.UpdateShopForNickname(_currentShop, DisplayShopName);
                        // A false result is turned into an exception so it reaches the same error
                        // display as validation failures.
                        if (!isSuccessfull) throw new Exception("更新网店别名失败！");
                    }
                    else
                    {
                        throw new Exception(error);
                    }
                }
            }

            internal void OpenShopDataPath()
            {
                ProcessHelper.OpenDirectory(_currentShop.GetShopDBPath(true));
            }

            internal void Save()
            {
                SaveShopInfo();
            }

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// The object-level error is the DisplayShopName error, because that is the only
            /// validated property.
            /// </summary>
            public string Error
            {
                get { return this["DisplayShopName"]; }
            }

            public string this[string columnName]
            {
                get
                {
                    // Checks run in order and the first failure wins: blank, then longer than 50
                    // (51 characters fails), then the duplicate lookup, which calls AccountBLL on
                    // every evaluation.
                    if (columnName == "DisplayShopName")
                    {
                        if (string.IsNullOrWhiteSpace(DisplayShopName)) return Lang.DispalyShopNameEmptyMessage;
                        if (DisplayShopName.Length > 50) return Lang.InvalidLengthDispalyShopNameMessage;
                        if ((new AccountBLL()).ExistForShopNickname(_currentShop, DisplayShopName)) return Lang.RepeatShopNickName;
                    }
                    // Any other property name, and a valid name, report no error.
                    return string.Empty;
                }
            }
        }
        #endregion
        /// <summary>
        /// The public constructor chains here so the controls exist before DataContext is set.
        /// </summary>
        private ShopOption() { InitializeComponent(); }
        public ShopOption(OnlineShop shop)
            : this()
        {
            _viewModel = new ViewModel(shop);

            // The title shows the nickname as it was when the dialog opened and does not follow
            // later edits.
            this.Title = string.Format(Lang.ShopOptionTitleFormat, shop.Nickname);
            this.DataContext = _viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // A new worker is created per click; its handlers are removed and it is disposed in
            // the completion handler.
            var worker = new BackgroundWorker();
            worker.DoWork += backgroundWorker_DoWork;
            worker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _viewModel.Save();
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var bgWorker = (BackgroundWorker)sender;
            bgWorker.DoWork -= backgroundWorker_DoWork;
            bgWorker.RunWorkerCompleted -= backgroundWorker_RunWorkerCompleted;
            bgWorker.Dispose();

            if (e.Error == null)
            {
                // DialogResult is only set while the window is still shown, because WPF rejects
                // setting it on a closed dialog.
                if (base.IsVisible) base.DialogResult = true;
                return;
            }
            else MessageBoxHelper.ShowMessage(e.Error.Message);
        }

        private void OpenShopDataPath_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenShopDataPath();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
