/*
 * Shows orders that failed to sync and lets the user copy their IDs or retry them one at a time or
 * all together. The window builds its view model from the collection passed in. A retry sets the
 * wait flags and runs the view model's GetOrderForLocalOrOnline through ThreadProxy.Execute. The
 * shared callback clears the wait state and removes each order that synced from Data. Orders that
 * failed stay listed with their exception message in Error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using System.ComponentModel;
using JSON.GTA.Utilities;
using System.Windows.Documents;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    ///  订单失败弹框
    /// </summary>
    public partial class OrderFailureDialog : BaseWindow
    {
        #region viewmodle
        private OrderFailureDialogViewModels viewModels { get; set; }
        #endregion
        #region Construct
        public OrderFailureDialog(object sender)
        {
            DataContext = viewModels = new OrderFailureDialogViewModels(sender);
            InitializeComponent();
        }
        #endregion

        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText((sender as Hyperlink).Tag.ToString());
        }

        private void CopyAllOrderId_Executed(object sender, RoutedEventArgs e)
        {
            // Joins every listed ID with commas, e.g. IDs 1001 and 1002 give "1001,1002".
            ClipboardUtility.SetText(string.Join(",", viewModels.Data.Select(o => o.ID)));
        }

        private void DownloadSelectOrder_Click(object sender, RoutedEventArgs e)
        {
            var link = (sender as Hyperlink);
            viewModels.WaitMessage = $"正在同步产品ID{(link.Tag as FailureDetailsEntity).ID}...";
            viewModels.IsWaiting = true;
            // The clicked entry is wrapped in a one-item collection, so single and bulk retries
            // share the same worker method and callback.
            ThreadProxy.Execute(viewModels.GetOrderForLocalOrOnline, new ObservableCollection<FailureDetailsEntity>() { link.Tag as FailureDetailsEntity }, CallbackMethod);
        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModels.WaitMessage = "";
            viewModels.IsWaiting = false;
            // The wait state is already cleared on an error, so the user can retry; nothing is
            // removed from Data in that case.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage("同步失败", obj.Error.Message, false);
                return;
            }
            var data = obj.Result as List<FailureDetailsEntity>;
            // The returned list holds the entity instances that were passed in, so Remove finds
            // them in Data. The completion message appears even when some orders failed.
            if (data.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in data)
                {
                    viewModels.Data.Remove(item);
                }
            }
            MessageBoxHelper.ShowMessage("同步完成");
        }

        private void Close_Executed(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DownloadSelectOrderAll_Executed(object sender, RoutedEventArgs e)
        {
            viewModels.WaitMessage = $"正在同步...";
            viewModels.IsWaiting = true;
            // Passes Data itself, so every listed order is retried, and the callback removes the
            // successes from that same collection.
            ThreadProxy.Execute(viewModels.GetOrderForLocalOrOnline, viewModels.Data, CallbackMethod);
        }



    }

    public class OrderFailureDialogViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized targets the event's backing field, so subscribers are not serialized along
        /// with the object.
        /// </summary>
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
                // The setters raise PropertyChanged only when the value actually changes.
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
        private MSOrderBLL _msOrderBLL;
        #endregion
        #region construct
        public OrderFailureDialogViewModels(object sender)
        {
            Data = sender as ObservableCollection<FailureDetailsEntity>;
            // In Single shop mode the order BLL is bound to the first entry's shop, with null-safe
            // access when Data is null or empty; in any other mode it is created without a shop.
            if (GTASetting.Current.AliShopModelValue == AliShopModelType.Single)
            {
                _msOrderBLL = MSOrderBLL.CreateInstance(Data?.FirstOrDefault()?.Shop, null);
            }
            else
            {
                _msOrderBLL = MSOrderBLL.CreateInstance(null, null);
            }
        }

        #endregion

        /// <summary>
        /// Retries each order independently: a failure is recorded in that item's Error and the
        /// loop continues. For example, with three orders where the second throws, the first and
        /// third get the success text and are returned. The second keeps the exception message and
        /// stays listed.
        /// </summary>
        public List<FailureDetailsEntity> GetOrderForLocalOrOnline(ObservableCollection<FailureDetailsEntity> data)
        {
            var delData = new List<FailureDetailsEntity>();
            foreach (var item in data)
            {
                try
                {
                    _msOrderBLL.GetOrderForLocalOrOnline(item.ID);
                    item.Error = "同步成功";
                    delData.Add(item);
                }
                catch (Exception ex)
                {
                    item.Error = ex.Message;
                }
            }
            return delData;
        }
    }
}
