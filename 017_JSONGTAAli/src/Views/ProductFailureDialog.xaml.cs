/*
 * Shows products that failed to sync and lets the user copy their IDs or retry one or all of them.
 * The window creates its view model from the collection passed in. A retry sets the wait flags and
 * runs DownloadByProductIds through ThreadProxy.Execute. The callback only clears the wait state
 * and reports an error that escaped the worker. Entries are never removed here; each keeps its
 * latest outcome text in Error.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    ///  产品失败弹框
    /// </summary>
    public partial class ProductFailureDialog : BaseWindow
    {

        #region viewmodle
        private ProductFailureDialogViewModels viewModels { get; set; }
        #endregion
        #region Construct
        public ProductFailureDialog(object sender)
        {
            DataContext = viewModels = new ProductFailureDialogViewModels(sender);
            InitializeComponent();
        }
        #endregion

        private void CopyAllProductId_Executed(object sender, RoutedEventArgs e)
        {
            // Joins every listed product ID with commas for the clipboard.
            ClipboardUtility.SetText(string.Join(",", viewModels.Data.Select(o => o.ID)));
        }

        private void CopyProductId_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText((sender as System.Windows.Documents.Hyperlink).Tag.ToString());
        }

        private void DownloadSelectProduct_Click(object sender, RoutedEventArgs e)
        {
            var link = (sender as System.Windows.Documents.Hyperlink);
            viewModels.WaitMessage = $"正在同步产品ID{(link.Tag as FailureDetailsEntity).ID}...";
            viewModels.IsWaiting = true;
            // The clicked entry is wrapped in a one-item collection, so single and bulk retries
            // share DownloadByProductIds and the callback.
            ThreadProxy.Execute(viewModels.DownloadByProductIds, new ObservableCollection<FailureDetailsEntity>() { link.Tag as FailureDetailsEntity }, CallbackMethod);
        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModels.WaitMessage = "";
            viewModels.IsWaiting = false;
            // Only a failure that escapes DownloadByProductIds reaches this branch, because
            // per-product errors are caught and shown there. No completion message is shown on
            // success.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage("同步失败", obj.Error.Message, false);
            }
        }

        private void Close_Executed(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DownloadSelectProductAll_Executed(object sender, RoutedEventArgs e)
        {
            viewModels.WaitMessage = $"正在同步...";
            viewModels.IsWaiting = true;
            // Passes Data itself, so every listed product is retried in list order.
            ThreadProxy.Execute(viewModels.DownloadByProductIds, viewModels.Data, CallbackMethod);
        }

    }

    public class ProductFailureDialogViewModels : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region Fields
        private bool _isWaiting;
        private string _waitMessage;
        private ObservableCollection<FailureDetailsEntity> _data;
        #endregion
        #region Properties
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                // The setters raise PropertyChanged only on an actual change, so repeated
                // assignments cause no extra binding updates.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged(nameof(IsWaiting));
                }
            }
        }
        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged(nameof(WaitMessage));
                }
            }
        }
        public ObservableCollection<FailureDetailsEntity> Data
        {
            get
            {
                return _data;
            }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged(nameof(Data));
                }
            }
        }
        #endregion
        #region other properties
        public Product _productBLL { get; set; }
        #endregion
        #region construct
        public ProductFailureDialogViewModels(object sender)
        {
            Data = sender as ObservableCollection<FailureDetailsEntity>;
            // The product BLL is tied to the shop of the first entry, so every entry is retried
            // against that shop.
            _productBLL = Product.EnsureInstance(Data.FirstOrDefault().Shop, false);
        }

        #endregion
        /// <summary>
        /// Retries each product on its own. On success the success text goes into Error. On failure
        /// a message box names the product ID, the exception message is stored, and the loop moves
        /// on. Nothing is returned, so the callback cannot tell which products succeeded.
        /// </summary>
        public void DownloadByProductIds(ObservableCollection<FailureDetailsEntity> data)
        {
            foreach (var item in data)
            {
                try
                {
                    _productBLL.DownloadByProductIds(item.ID);
                    item.Error = "同步成功";
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage($"产品id:{item.ID},异常:{ex.Message}");
                    item.Error = ex.Message;
                }
            }
        }
    }
}
