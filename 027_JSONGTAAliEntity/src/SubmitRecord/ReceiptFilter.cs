/*
 * Holds filter inputs: a warehouse transfer text, free search text, the current shop and a
 * handover warehouse choice. Each setter stores and announces a value only when it differs from
 * the current one, through a PropertyChanged event whose handlers live in a non-serialized
 * delegate field.
 */
using JSON.GTA.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity.SubmitRecord
{
    public class ReceiptFilter
    {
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

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Silent when nothing has subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _transferOfWarehouses;
        public string TransferOfWarehouse
        {
            get
            {
                return this._transferOfWarehouses;
            }
            set
            {
                if (this._transferOfWarehouses != value)
                {
                    this._transferOfWarehouses = value;
                    OnPropertyChanged("TransferOfWarehouse");
                }
            }
        }

        private string _searchValue;
        public string SearchValue
        {
            get
            {
                return this._searchValue;
            }
            set
            {
                if (this._searchValue != value)
                {
                    this._searchValue = value;
                    OnPropertyChanged("SearchValue");
                }
            }
        }

        private OnlineShop _CurrentShop;
        /// <summary>
        /// 当前店铺
        /// </summary>
        public OnlineShop CurrentShop
        {
            get { return _CurrentShop; }
            set
            {
                if (_CurrentShop != value)
                {
                    _CurrentShop = value;
                    OnPropertyChanged("CurrentShop");
                }
            }
        }

        /// <summary>
        /// Starts at PleaseChoose until another handover type is assigned.
        /// </summary>
        private CaiNiaoHandoverType _lanShouWarehouse = CaiNiaoHandoverType.PleaseChoose;
        /// <summary>
        /// 单号认领 - 揽收仓库
        /// </summary>
        public CaiNiaoHandoverType LanShouWarehouse
        {
            get
            {
                return this._lanShouWarehouse;
            }
            set
            {
                if (this._lanShouWarehouse != value)
                {
                    this._lanShouWarehouse = value;
                    OnPropertyChanged("LanShouWarehouse");
                }
            }
        }
    }
}
