/*
 * Holds one imported order together with its validation text and the raw spreadsheet values it
 * came from: one OrderExcel, plus one ManualProduct for each sheet row merged into the order. An
 * empty Message means the order passed every check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views.ManualOrder
{
    /// <summary>
    /// 订单出错信息
    /// </summary>
    public class ImportOrderResult : INotifyPropertyChanged
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="order"></param>
        /// <param name="message"></param>
        public ImportOrderResult(AliOrder order, string message, ImportManualOrder.OrderExcel orderExcel)
        {
            this.Order = order;
            this.Message = message;
            this.OrderExcel = orderExcel;
            // Starts empty; GetImportManualOrder adds one entry for each sheet row that shares
            // this order's ID.
            this.ManualProduct = new List<ImportManualOrder.ManualProduct>();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, but only when at least one handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 订单
        /// </summary>
        public AliOrder Order { get; private set; }

        /// <summary>
        /// 出错信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// excel订单
        /// </summary>
        public ImportManualOrder.OrderExcel OrderExcel { get; set; }

        /// <summary>
        /// excel订单产品
        /// </summary>
        public List<ImportManualOrder.ManualProduct> ManualProduct { get; set; }
    }
}
