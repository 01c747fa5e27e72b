/*
 * Holds the bindable state for the manual order dialog: the order being built, the freight, the
 * wait flag and message, and the HS code suggestions. Each property setter raises PropertyChanged
 * only when the new value differs from the stored one. The code-behind edits Order directly and
 * calls existOrderByOrderID to reject an order ID that already exists for the manual shop.
 */
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Views.ManualOrder
{
    public class CreateManualOrderViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        ///true等待，false编辑
        /// </summary>       
        private bool _isWaitting;
        /// <summary>
        /// Save_Click sets this to true before the existence check and back to false in its
        /// callback.
        /// </summary>
        public bool IsWaitting
        {
            get
            {
                return _isWaitting;
            }
            set
            {
                if (_isWaitting != value)
                {
                    _isWaitting = value;
                    OnPropertyChanged("IsWaitting");
                }
            }
        }
        private string _waittingMessage;
        /// <summary>
        /// 加载提示
        /// </summary>
        public string WaittingMessage
        {
            get
            {
                return _waittingMessage;
            }
            set
            {
                if (_waittingMessage != value)
                {
                    _waittingMessage = value;
                    OnPropertyChanged("WaittingMessage");
                }
            }
        }

        /// <summary>
        /// Replaced only by assigning a different instance; editing the order's own properties does
        /// not raise Order.
        /// </summary>
        AliOrder _order;
        /// <summary>
        /// 新建的订单
        /// </summary>
        public AliOrder Order
        {
            get
            {
                return _order;
            }
            set
            {
                if (_order != value)
                {
                    _order = value;
                    OnPropertyChanged("Order");
                }
            }
        }

        /// <summary>
        /// Added once to the product total when Save_Click computes PayAmount.
        /// </summary>
        private double _freight;
        /// <summary>
        /// 运费
        /// </summary>
        public double Freight
        {
            get { return _freight; }
            set
            {
                if (_freight != value)
                {
                    _freight = value;
                    OnPropertyChanged("Freight");
                }
            }
        }

        private string _IOSSTax;
        /// <summary>
        /// 订单关税
        /// </summary>
        public string IOSSTax
        {
            get { return _IOSSTax; }
            set
            {
                if (_IOSSTax != value)
                {
                    _IOSSTax = value;
                    OnPropertyChanged("IOSSTax");
                }
            }
        }

        /// <summary>
        /// 店铺
        /// </summary>
        public OnlineShop CurrentShop = StaticConfiguration.ManualOnlineShop;

        /// <summary>
        /// Each dialog starts with a new order for the configured manual shop, in state
        /// WAIT_SELLER_SEND_GOODS with currency USD.
        /// </summary>
        public CreateManualOrderViewModel()
        {
            Order = new AliOrder(StaticConfiguration.ManualOnlineShop) { OrderState = AliOrderState.WAIT_SELLER_SEND_GOODS, CurrencyCode = "USD" };
            dAL = MSOrderDAL.Current;
        }
        IMSOrderDAL dAL;
        /// <summary>
        /// Returns normally when the ID is free for CurrentShop and throws when it already exists;
        /// that exception is how Save_Click learns of a duplicate.
        /// </summary>
        public void existOrderByOrderID(long orderID)
        {
            if (dAL.Exist(CurrentShop, orderID))
            {
                throw new Exception("订单号不允许重复！");
            }
        }

        /// <summary>
        /// Starts as the shared OnlineHsCodeBLL list itself. The setter compares references, so
        /// each newly filtered list raises HsCodeData.
        /// </summary>
        List<HsCodeCommonModel> _hsCodeData = OnlineHsCodeBLL.OnlineHsCodeData;
        public List<HsCodeCommonModel> HsCodeData
        {
            get
            {
                return _hsCodeData;
            }
            set
            {
                if (_hsCodeData != value)
                {
                    _hsCodeData = value;
                    OnPropertyChanged("HsCodeData");

                }
            }
        }
    }
}
