/*
 * Drives a batch declaration screen for a list of Wish SKUs. The constructor captures the current
 * shop, builds a ProductDeclareBLL for it and, if any SKUs were given, starts loading declaration
 * info on a background thread. Import, export and save each switch on the wait indicator with a
 * message and hand the work to ThreadProxy.Execute. Every one of these operations finishes in
 * CallBack, which clears the wait state and shows any error. IsWaiting and WaitMessage are the
 * shared state that the view watches while work runs in the background.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using Microsoft.Win32;

namespace JSON.GTA.Wish.ViewModels
{
    public class BatchDeclareViewModel : INotifyPropertyChanged
    {
        public ProductDeclareBLL productDeclareBLL { get;private set; } 
        private ONLINE_SHOP _currentShop;
        private bool _isWaiting;

        private string _waitMessage;
        private List<string> _selectWishProductListSku;
        private ObservableCollection<ProductDeclare> _selectCustomList; 

        public BatchDeclareViewModel(List<string> listSku)
        {
            // The shop is read once here, so the business object stays bound to this shop even if
            // the current shop changes later.
            _currentShop = AppContext.CurrentShop;
            productDeclareBLL = ProductDeclareBLL.CreateInstances(_currentShop);
            SelectWishProductListSku = listSku;
            // With an empty SKU list nothing is loaded, and the wait indicator never turns on.
            if (listSku.Count > 0)
            {
                IsWaiting = true;
                WaitMessage = "加载...";
                ThreadProxy.Execute(LoadCustomInfo, this.CallBack);  
            }
        }

        public bool IsWaiting
        {
            get => _isWaiting;
            set
            {
                if (_isWaiting == value) return;
                _isWaiting = value;
                OnPropertyChanged("IsWaiting");
            }
        }

        public string WaitMessage
        {
            get => _waitMessage;
            set
            {
                if (_waitMessage == value) return;
                _waitMessage = value;
                OnPropertyChanged("WaitMessage");
            }
        }

        public List<string> SelectWishProductListSku { get => _selectWishProductListSku;
            set
            {
                if (_selectWishProductListSku != value)
                {
                    _selectWishProductListSku = value;
                    OnPropertyChanged("SelectWishProductListSku"); 
                }
                
            }
        }

        public ObservableCollection<ProductDeclare> SelectCustomList
        {
            get => _selectCustomList;

            set
            {
                if (_selectCustomList != value)
                {
                    _selectCustomList = value;
                    OnPropertyChanged("SelectCustomList");
                }
            }

        }
        public void LoadCustomInfo()
        {
             // Runs on the worker thread started by the constructor and passes the current SKU
             // list to the business layer.
             productDeclareBLL.GetDeclareInfoByWishProductListNotRepeat(SelectWishProductListSku);
        }

        public void ImportData()
        {

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "打开文件";
            openFileDialog.Filter = "文件（.xls）|*.xls|所有文件|*.*";
            // Cancelling the dialog returns false, so nothing is imported and the wait state is
            // left unchanged.
            if ((bool) openFileDialog.ShowDialog())
            {
                IsWaiting = true;
                WaitMessage = "正在导入....";
                // The chosen path is passed as the argument of the import method, which runs off
                // the UI thread and reports back through CallBack.
                ThreadProxy.Execute(productDeclareBLL.ImportCustomInfoExcel,openFileDialog.FileName,CallBack);
            }
        }
        public void ExportData(ProductDeclare[] datas)
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "保存文件";
            saveFileDialog.Filter = "文件（.xls）|*.xls|所有文件|*.*";
            if ((bool) saveFileDialog.ShowDialog())
            {
                IsWaiting = true;
                WaitMessage = "正在导出....";
                // Both the target path and the caller's records are handed to the worker thread,
                // so the array should not be changed until CallBack runs.
                ThreadProxy.Execute(productDeclareBLL.ExportData,saveFileDialog.FileName,datas,CallBack);
            }
        }
        public void SaveData()
        {
            IsWaiting = true;
            WaitMessage = "保存....";
            ThreadProxy.Execute(productDeclareBLL.SaveData, CallBack);
        }

        /// <summary>
        /// This is the shared completion handler for load, import, export and save. It always
        /// clears the wait state, and a null result counts as success.
        /// </summary>
        public void CallBack(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result != null && result.HasError)
                MessageBoxHelper.ShowMessage(result.Error.Message);
        }
        #region INotifyPropertyChanged成员

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
