/*
 * A view model for a batch declaration window. It holds the SKU list chosen for declaration and
 * offers load, Excel import, export and save operations, each passed to a BatchOrderDeclareBLL
 * created for the app's current shop. Every operation first sets IsWaiting and WaitMessage, then
 * hands its work and CallBack to ThreadProxy.Execute. CallBack clears both and shows any error
 * message, so the waiting state stays on until CallBack runs. The property setters raise
 * PropertyChanged only when the stored value changes.
 */
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Collections.ObjectModel;

namespace JSON.GTA.Wish.ViewModels
{
    public class BatchOrderDeclareViewModel:INotifyPropertyChanged
    {
        /// <summary>
        /// Business-layer instance created from the shop captured at construction; all load,
        /// import, export and save work goes through it.
        /// </summary>
        public BatchOrderDeclareBLL orderDeclareBLL
        {
            get; private set;
        }
        
        /// <summary>
        /// Shop read once from AppContext in the constructor; a later change to the current shop
        /// reaches neither this view model nor its BLL.
        /// </summary>
        private OnlineShop _currentShop;

        private bool  _isWaiting;
        /// <summary>
        ///是否正在加载..
        /// </summary>
        public bool IsWaiting
        {
            get{return _isWaiting;}
            set
               {
                        // Comparing before assigning avoids a second notification for a repeated
                        // write, such as CallBack setting false when it is already false.
                        if (this._isWaiting != value)
                        {
                            this._isWaiting = value;
                            OnPropertyChanged("IsWaiting");
                        }
                }
        }

        private string _waitMessage;
         /// <summary>
         ///正在加载的消息 
         /// </summary>
        public string WaitMessage
        {
            get{return _waitMessage;}
            set
               {
                        if (this._waitMessage != value)
                        {
                            this._waitMessage = value;
                            OnPropertyChanged("WaitMessage");
                        }
               }
        }
       
        #region  关联属性
        /// <summary>
        /// 申报窗口--mvvm 辅助
        /// </summary>
        /// <param name="listSku"></param>
        public BatchOrderDeclareViewModel(List<string>listSku)
        {
            _currentShop = AppContext.CurrentShop;
            // The shop must be read first because CreateInstances takes it as its argument.
            orderDeclareBLL= BatchOrderDeclareBLL.CreateInstances(_currentShop);
          
            SelectWishOrderListSku = listSku;
            // An empty SKU list starts no load, so IsWaiting stays false and CallBack is not
            // reached from here.
            if (listSku.Count > 0)
            {
               
                IsWaiting = true;
                WaitMessage = "加载...";
                ThreadProxy.Execute(
                    LoadCustomInfo,
                    CallBack, null);
            }
        }

        private List<string> _selectWishOrderListSku;
       /// <summary>
       /// 选择SKU列表
       /// </summary>
        public List<string> SelectWishOrderListSku
        {
            get { return _selectWishOrderListSku; }
            set
            {
                 // This is a reference comparison, so assigning a different list holding the same
                 // SKUs still raises a notification.
                 if (this._selectWishOrderListSku != value)
                   {
                       this._selectWishOrderListSku = value;
                       OnPropertyChanged("SelectWishOrderListSku");
                   }
            }
        }

       

        private ObservableCollection<ProductDeclare> _selectCustomList;
        /// <summary>
        /// 申报归类列表
        /// </summary>
        public ObservableCollection<ProductDeclare> SelectCustomList
        {
            get { return _selectCustomList; }
            set
            {
                if (this._selectCustomList != value)
                {
                    this._selectCustomList = value;
                    OnPropertyChanged("SelectCustomList");
                }
            }
        }
        #endregion 关联属性

        #region 一些帮助类方法
        /// <summary>
        ///得到申报列表
        /// </summary>
       public void LoadCustomInfo()
       {
           // Uses the SKU list that the constructor stored in SelectWishOrderListSku.
           orderDeclareBLL.GetDeclareInfoByWishProductListNotRepeat(SelectWishOrderListSku);
       }
       /// <summary>
       /// excel文件导入数据
       /// </summary>
       public void ImportData()
       {
           var openFileForm = new OpenFileDialog();
           openFileForm.Title = "打开文件";
           openFileForm.Filter = "文件（.xls）|*.xls|所有文件|*.*";

           // ShowDialog returns a nullable bool, so a cancelled or closed dialog gives false or
           // null and no import starts.
           if (openFileForm.ShowDialog() == true)
           {
               IsWaiting = true;
               WaitMessage = "正在导入....";
               // The chosen file path is passed as the only argument to the BLL import method.
               ThreadProxy.Execute<string>(
                   orderDeclareBLL.ImportCustomInfoExcel, 
                   openFileForm.FileName, 
                   CallBack,null);
           }
       }
       /// <summary>
       /// 导出数据
       /// </summary>
       public void ExportData(ProductDeclare []datas)
       {
           var saveFileForm = new SaveFileDialog();
           saveFileForm.Title = "保存文件";
           saveFileForm.Filter = "文件（.xls）|*.xls|所有文件|*.*";
           if (saveFileForm.ShowDialog() == true)
           {
               IsWaiting = true;
               WaitMessage = "正在导出....";
               // Both the chosen path and the caller's rows are passed on to the BLL export
               // method.
               ThreadProxy.Execute<string, ProductDeclare[]>(
                   orderDeclareBLL.ExportData,
                   saveFileForm.FileName,datas,
                   CallBack, null);
           }
       }

       /// <summary>
       /// No dialog is shown here; the waiting state is set at once and cleared only by CallBack.
       /// </summary>
       public void SaveData()
       {
           IsWaiting = true;
           WaitMessage = "保存....";
           ThreadProxy.Execute(
               orderDeclareBLL.SaveData,
                CallBack, null);
       }

       

       /// <summary>
       /// Shared completion handler for all four operations. It resets the waiting state before
       /// reporting an error, and it treats a null result as success.
       /// </summary>
       public void CallBack(ThreadProxyCallbackResult result)
       {
          //标记 等待返回..
          IsWaiting = false;
          WaitMessage = string.Empty;
          if (result != null && result.HasError)
          {
              MessageBoxHelper.ShowMessage(result.Error.Message);
          }
       }


       #endregion 一些帮助类方法

       #region INotifyPropertyChanged 成员

       protected virtual void OnPropertyChanged(string propertyName)
        {
            // Checks for subscribers, because raising the event with none attached would
            // dereference null.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion   
    }
}
