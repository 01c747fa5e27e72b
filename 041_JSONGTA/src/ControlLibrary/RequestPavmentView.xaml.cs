/*
 * Dialog for creating or editing one payment request. The parameterless constructor binds a fresh
 * RequestPavment at once, while the SeqId constructor fetches the stored request after the window
 * loads. Saving checks the model's Error text and makes sure every selected shop has a refresh
 * token. It then inserts or updates on a worker thread and closes with a true result only on
 * success.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// RequestPavmentView.xaml 的交互逻辑
    /// </summary>
    public partial class RequestPavmentView : BaseWindow
    {

        RequestPavment _requestPavment = null;
        /// <summary>
        /// Set only by the edit constructor and read by the load handler.
        /// </summary>
        int _seqId;
        public RequestPavmentView()
        {
            InitializeComponent();
            // A new model has SeqId -1, so saving it inserts.
            _requestPavment = new RequestPavment();
            this.DataContext = _requestPavment;
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="SeqId"></param>
        public RequestPavmentView(int SeqId)
        {
            InitializeComponent();
            // DataContext stays unset until the request has been fetched.
            this.Loaded += RequestPavmentView_Loaded;
            this._seqId = SeqId;
        }


        void RequestPavmentView_Loaded(object sender, RoutedEventArgs e)
        {
            this.IsShowProgressBar = true;
            Func<RequestPavment> async = new Func<RequestPavment>(() =>
            {
                try
                {
                    var requestPavmentAPI = ApiClient.GetShopClient().QueryRequestPaymentBySeqId(this._seqId);
                    // Index 0 is used because the dialog shows a single request, not a list
                    // position.
                    return requestPavmentAPI.ToRequestPavment(0);
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString());
                }
                return null;
            });

            async.BeginInvoke(result =>
            {
                var requestPavment = async.EndInvoke(result);
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Replaces the model and rebinds the window on the UI thread once the
                        // fetch returns.
                        _requestPavment = requestPavment;
                        this.DataContext = _requestPavment;
                        this.IsShowProgressBar = false;
                    }), null);
                }

            }, null);
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Any validation message blocks saving and is shown in one dialog.
            if (_requestPavment.Error.Length > 0)
            {
                MessageBoxHelper.ShowDialogMessage(_requestPavment.Error);
                return;
            }
            #region 检验登陆状态
           
            // For each selected shop, a blank refresh token in either AppContext.AssociatedShops
            // or AppContext.ShopInfos triggers a login prompt. On success the new token is copied
            // into the ShopInfos entry. On refusal the save stops.
            foreach (var item in _requestPavment.ShopItems.Where(p=>p.IsSelected))
            {
                var openShop = AppContext.AssociatedShops.FirstOrDefault(p => p.ShopId == item.Shop.ShopId);
                var openShopData = AppContext.ShopInfos.FirstOrDefault(p => p.Id == item.Shop.ShopId);
                if (string.IsNullOrWhiteSpace(openShopData.RefreshToken) || string.IsNullOrWhiteSpace(openShop.RefreshToken))
                {
                    if (item.Shop.RaiseLoginEvent(false))
                    {
                        openShopData.RefreshToken = item.Shop.RefreshToken;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            #endregion
            this.IsShowProgressBar = true;
            Func<bool> async = new Func<bool>(() =>
             {
                 try
                 {
                     // SeqId -1 means the request has not been stored yet.
                     if (_requestPavment.SeqId == -1)
                     {
                         ApiClient.GetShopClient().InsertRequestPayment(_requestPavment.ToRequestPaymentAPI());
                     }
                     else
                     {
                         ApiClient.GetShopClient().UpdateRequestPayment(_requestPavment.ToRequestPaymentAPI());
                     }
                     return true;
                 }
                 catch (Exception ex)
                 {
                     string message = string.Empty;
                     // Uses the exception's message, and falls back to the full text only when
                     // that message is blank.
                     if (string.IsNullOrWhiteSpace(ex.Message))
                     {
                         message = ex.ToString();
                     }
                     else
                     {
                         message = ex.Message;
                     }
                     MessageBoxHelper.ShowDialogMessage(message);
                 }
                 return false;
             });

            async.BeginInvoke(result =>
             {
                 bool bSuccess= async.EndInvoke(result);
                 if (!this.Dispatcher.CheckAccess())
                 {
                     this.Dispatcher.Invoke(new Action(() =>
                     {
                         // True closes the dialog so the caller reloads. On failure only the
                         // progress bar is cleared, and the dialog stays open for another try.
                         if (bSuccess)
                         {
                        DialogResult = true;
                         }
                         else
                         {
                             this.IsShowProgressBar = false;
                         }
                     }), null);
                 }

             }, null);
        }

    }
}
