/*
 * Describes one parcel in a handover list as a binary-serializable, bindable object. It carries
 * order and package numbers, warehouse ids, weight, owning shop, tracking number, and small- and
 * big-pack states. Every setter stores its value only when it differs and raises PropertyChanged
 * with its name; IsSubmitted is a plain auto-property with no notification. CurrentShop is left
 * out of JSON, and its setter copies the shop's ShopId into CurrentShopId, so the id is what a
 * JSON round trip keeps. AliReceiptRecord sums Weight into EstimateWeight and reads CurrentShop to
 * decide TopUserKey.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 交接单信息 子订单交接信息
    /// </summary>
    [Serializable]
    public class PackageRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Because the class is Serializable, the NonSerialized mark keeps subscribed handlers, and
        /// the objects they reference, out of binary serialization. After deserializing, the field
        /// is null until handlers subscribe again.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 揽收单Id  自增Id
        /// </summary>
        private int _packageRecordId;
        /// <summary>
        /// 揽收单Id  自增Id
        /// </summary>
        public int PackageRecordId
        {
            get { return _packageRecordId; }
            set
            {
                // Same guard as every setter here: no assignment and no event when the value is
                // unchanged.
                if (_packageRecordId != value)
                {
                    _packageRecordId = value;
                    OnPropertyChanged("PackageRecordId");
                }
            }
        }

        /// <summary>
        /// 序号
        /// </summary>
        private int _myVar;
        /// <summary>
        /// 序号
        /// </summary>
        public int Number
        {
            get { return _myVar; }
            set
            {
                if (_myVar != value)
                {
                    _myVar = value;
                    OnPropertyChanged("Number");
                }
            }
        }
        /// <summary>
        /// 揽收类型
        /// </summary>
        private CaiNiaoHandoverType _lanShouWarehouse;
        /// <summary>
        /// 揽收类型
        /// </summary>
        public CaiNiaoHandoverType LanShouWarehouse
        {
            get { return _lanShouWarehouse; }
            set
            {
                // Enum values compare by their underlying value, so assigning the current
                // CaiNiaoHandoverType raises nothing.
                if (_lanShouWarehouse != value)
                {
                    _lanShouWarehouse = value;
                    OnPropertyChanged("LanShouWarehouse");
                }
            }
        }

        /// <summary>
        /// 揽收仓库Id
        /// </summary>
        private string _transferOfWarehouse;
        /// <summary>
        /// 揽收仓库
        /// </summary>
        public string TransferOfWarehouse
        {
            get { return _transferOfWarehouse; }
            set
            {
                // String != compares content, so assigning equal text raises nothing.
                if (_transferOfWarehouse != value)
                {
                    _transferOfWarehouse = value;
                    OnPropertyChanged("TransferOfWarehouse");
                }
            }
        }

        /// <summary>
        /// 出库仓库Id
        /// </summary>
        private string _transferOfWarehouseID;
        /// <summary>
        /// 出库仓库Id
        /// </summary>
        public string TransferOfWarehouseID
        {
            get { return _transferOfWarehouseID; }
            set
            {
                if (_transferOfWarehouseID != value)
                {
                    _transferOfWarehouseID = value;
                    OnPropertyChanged("TransferOfWarehouseID");
                }
            }
        }
        /// <summary>
        /// 订单编号
        /// </summary>
        private string _orderNumber;
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNumber
        {
            get { return _orderNumber; }
            set
            {
                if (_orderNumber != value)
                {
                    _orderNumber = value;
                    OnPropertyChanged("OrderNumber");
                }
            }
        }
        /// <summary>
        /// 包裹编号
        /// </summary>
        private string _packagerID;
        /// <summary>
        /// 包裹编号
        /// </summary>
        public string PackagerID
        {
            get { return _packagerID; }
            set
            {
                if (_packagerID != value)
                {
                    _packagerID = value;
                    OnPropertyChanged("PackagerID");
                }
            }
        }
        /// <summary>
        /// 子Id
        /// </summary>
        private long _orderID;
        /// <summary>
        /// A numeric id kept separately from the string OrderNumber; nothing here keeps the two in
        /// step.
        /// </summary>
        public long OrderID
        {
            get { return _orderID; }
            set
            {
                if (_orderID != value)
                {
                    _orderID = value;
                    OnPropertyChanged("OrderID");
                }
            }
        }
        /// <summary>
        /// 包裹重量
        /// </summary>
        private double _weight;
        /// <summary>
        /// 包裹重量
        /// </summary>
        public double Weight
        {
            get { return _weight; }
            set
            {
                // Exact double comparison. AliReceiptRecord sums this value into EstimateWeight
                // only when its PackageRecords is reassigned, so changing Weight later does not
                // change that total.
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        /// <summary>
        /// 当前包裹所属店铺
        /// </summary>
        private JSON.GTA.Entity.OnlineShop _currentShop;
        /// <summary>
        /// 当前包裹所属店铺
        /// </summary>
        [JsonIgnore]
        public JSON.GTA.Entity.OnlineShop CurrentShop
        {
            get { return _currentShop; }
            set
            {
                if (_currentShop != value)
                {
                    _currentShop = value;
                    OnPropertyChanged("CurrentShop");
                    // Copies the new shop's ShopId after the CurrentShop event has been raised.
                    // That assignment raises CurrentShopId only if the id differs; for example,
                    // switching between two shop objects that both have ShopId 7 raises
                    // CurrentShop alone.
                    CurrentShopId = CurrentShop.ShopId;
                }
            }
        }

        private int _currentShopId;
        /// <summary>
        /// 店铺Id
        /// </summary>
        public int CurrentShopId
        {
            get { return _currentShopId; }
            set
            {
                // Setting CurrentShopId directly leaves CurrentShop as it is, so after JSON
                // deserialization only the id is restored and CurrentShop stays null.
                if (_currentShopId != value)
                {
                    _currentShopId = value;
                    OnPropertyChanged("CurrentShopId");
                }
            }
        }

        /// <summary>
        /// 物流单号
        /// </summary>
        private string _LPLNumber;
        /// <summary>
        /// 物流单号
        /// </summary>
        public string LPLNumber
        {
            get { return _LPLNumber; }
            set
            {
                if (_LPLNumber != value)
                {
                    _LPLNumber = value;
                    OnPropertyChanged("LPLNumber");
                }
            }
        }
        /// <summary>
        /// 异常编码
        /// </summary>
        private Exceptioncodes _exceptionCode;
        /// <summary>
        /// 异常编码
        /// </summary>
        public Exceptioncodes ExceptionCode
        {
            get { return _exceptionCode; }
            set
            {
                if (_exceptionCode != value)
                {
                    _exceptionCode = value;
                    OnPropertyChanged("ExceptionCode");
                }

            }
        }

        /// <summary>
        /// Big-pack state kept next to MinState, the small-pack state; the two are independent and
        /// neither setter changes the other.
        /// </summary>
        private CaiNiaoHandoverBigPackState _MaxState;
        /// <summary>
        /// 异常时，用于大包交接的状态
        /// </summary>
        public CaiNiaoHandoverBigPackState MaxState
        {
            get { return _MaxState; }
            set
            {
                if (_MaxState != value)
                {
                    _MaxState = value;
                    OnPropertyChanged("MaxState");
                }
            }
        }

        private CaiNiaoHandoverSmallPackState _MinState;
        /// <summary>
        /// 状态
        /// </summary>
        public CaiNiaoHandoverSmallPackState MinState
        {
            get { return _MinState; }
            set
            {
                if (_MinState != value)
                {
                    _MinState = value;
                    OnPropertyChanged("MinState");
                }
            }
        }


        private string _reason;
        public string Reason
        {
            get
            {
                return _reason;
            }
            set
            {
                if (_reason != value)
                {
                    _reason = value;
                    OnPropertyChanged("Reason");
                }
            }
        }

        /// <summary>
        /// Auto-property with no change notification, so bound views are not told when it changes.
        /// </summary>
        public bool IsSubmitted
        {
            get;
            set;
        }

        /// <summary>
        /// Explicit accessors store subscribers in _propertyChanged; removing the last handler
        /// leaves the field null, which OnPropertyChanged checks for.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
            }

        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy means the field cannot become null between the check and the call
            // when another thread unsubscribes.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
