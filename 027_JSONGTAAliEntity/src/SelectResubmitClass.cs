/*
 * Groups a number and a shop with the list of submission records found for them, raising
 * PropertyChanged when that list is replaced so a bound view can refresh. AliSubmitRecord holds
 * one submission: order id, package id, tracking number, the returned data keyed by
 * SubmitRecordDataEnum, the creation time and a warehouse order id.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 选择过往提交单据类
    /// </summary>
    public class SelectResubmitClass : System.ComponentModel.INotifyPropertyChanged
    {
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Number and CurrentShop are stored as given; AliSubmitRecords stays null until assigned.
        /// </summary>
        public SelectResubmitClass(string number, OnlineShop currentShop)
        {
            this.Number = number;
            this.CurrentShop = currentShop;
        }

        public string Number { get; set; }

        public OnlineShop CurrentShop { get; set; }

        private List<AliSubmitRecord> _aliSubmitRecords;
        public List<AliSubmitRecord> AliSubmitRecords
        {
            get { return _aliSubmitRecords; }
            set
            {
                // List<T> compares by reference here, so assigning a new list raises
                // AliSubmitRecords, while adding to or clearing the current list raises nothing.
                if (_aliSubmitRecords != value)
                {
                    _aliSubmitRecords = value;
                    OnPropertyChanged("AliSubmitRecords");
                }
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 属性变更通知
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
    }

    /// <summary>
    /// 速卖通订单提交记录结果
    /// </summary>
    public class AliSubmitRecord
    {
        /// <summary>
        /// warehouseOrderId defaults to 0 when omitted and is stored in WarehouseOrderId; data is
        /// kept as the same Dictionary reference, so later changes made by the caller show through
        /// Data.
        /// </summary>
        public AliSubmitRecord(Int64 orderID, string packageID, string trackingNumber, Dictionary<SubmitRecordDataEnum, string> data, DateTime createDatetime, Int64 warehouseOrderId = 0)
        {
            OrderID = orderID;
            PackageID = packageID;
            TrackingNumber = trackingNumber;
            Data = data;
            CreateDatetime = createDatetime;
            WarehouseOrderId = warehouseOrderId;
        }
        /// <summary>
        /// 仓库订单的ID
        /// </summary>
        public Int64 warehouseOrderId { get; set; }
        /// <summary>
        /// 速卖通订单的ID
        /// </summary>
        public Int64 OrderID { get; set; }
        /// <summary>
        /// 仓库订单的ID
        /// </summary>
        public Int64 WarehouseOrderId { get; set; }
        /// <summary>
        /// 运单跟踪码
        /// </summary>
        public string TrackingNumber { get; set; }
        /// <summary>
        /// 包裹的Guid
        /// </summary>
        public string PackageID { get; set; }
        /// <summary>
        /// 速卖通接口返回的结果
        /// </summary>
        public Dictionary<SubmitRecordDataEnum, string> Data { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDatetime { get; set; }
    }
}
