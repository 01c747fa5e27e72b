/*
 * Holds Wish mail submit choices as bindable properties: product type, warehouse, door pickup and
 * a remark. The warehouse, pickup and remark setters skip unchanged values, while SelectType
 * always notifies. The empty constructor leaves the enums at their default values and the remark
 * null.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    public class WishMailSubmitParameter : SubmitParameterBase
    {

        public WishMailSubmitParameter()
        {
        }

        ProductType _selectType;
        [DataMember]
        public ProductType SelectType
        {
            get
            { return this._selectType; }
            // There is no equality check here, so assigning the current product type still raises
            // SelectType.
            set
            {
                this._selectType = value;
                OnPropertyChanged("SelectType");
            }
        }

        WarehousesType _selectWarehouse;
        [DataMember]
        public WarehousesType SelectWarehouse
        {
            get
            {
                return _selectWarehouse;
            }
            set
            {
                if (_selectWarehouse != value)
                {
                    _selectWarehouse = value;
                    OnPropertyChanged("SelectWarehouse");
                }
            }
        }

        PickUpType _selectDoorPickup;
        [DataMember]
        public PickUpType SelectDoorPickup
        {
            get { return this._selectDoorPickup; }
            set
            {
                if (this._selectDoorPickup != value)
                {
                    this._selectDoorPickup = value;
                    OnPropertyChanged("SelectDoorPickup");
                }
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        string _remark;
        [DataMember]
        public string Remark
        {
            get { return _remark; }
            set
            {
                // Remarks compare by content; null and an empty string count as different.
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }

    }

}
