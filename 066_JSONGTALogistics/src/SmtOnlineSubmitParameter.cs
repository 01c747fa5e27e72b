/*
 * Models SMT online-delivery submission data: the domestic carrier chosen from a list fixed at
 * construction, its tracking number, and whether the parcel is picked up. Turning IsPickup on
 * forces the carrier to the entry named 其他 and the tracking number to "None", then fires
 * NotifyIsPickupChanged, so other code reacts only after both are updated. CnExpress entries
 * compare by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics
{
    public class SmtOnlineDeliverySubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// The list must not be null. When it has items the first one is preselected; otherwise
        /// CnExpress stays null.
        /// </summary>
        public SmtOnlineDeliverySubmitParameter(List<CnExpress> cnExpresses)
        {
            this.CnExpresses = cnExpresses;
            if (this.CnExpresses.Count > 0)
            {
                this.CnExpress = cnExpresses.First();
            }
        }

        bool _isPickup;
        [DataMember]
        public bool IsPickup
        {
            get { return this._isPickup; }
            set
            {
                // The order matters: listeners on IsPickup see the new flag first, then the
                // carrier and tracking number are reset, and only then does NotifyIsPickupChanged
                // report the final state.
                if (this._isPickup != value)
                {
                    this._isPickup = value;
                    this.OnPropertyChanged("IsPickup");
                    RefreshDomesticInfo();
                    if (NotifyIsPickupChanged != null)
                    {
                        NotifyIsPickupChanged(this._isPickup);
                    }
                }
            }
        }

        void RefreshDomesticInfo()
        {
            // Only the switch to pickup changes anything; switching back leaves the carrier and
            // tracking number as they were set here.
            if (IsPickup)
            {
                if (this.CnExpresses != null && this.CnExpresses.Count > 0)
                {
                    // FirstOrDefault returns null when no entry is named 其他, which clears the
                    // selection.
                    this.CnExpress = this.CnExpresses.FirstOrDefault(t => t.Name == "其他");
                    // Raises CnExpress again, even though the setter has already done so if the
                    // value changed, so listeners may see it twice.
                    this.OnPropertyChanged("CnExpress");
                    this.CnTrackingNo = "None";
                }
            }
        }

        CnExpress _cnExpress;
        [DataMember]
        public CnExpress CnExpress
        {
            get
            {
                return this._cnExpress;
            }
            set
            {
                // Compares by reference, not by the Id-based Equals, so assigning another instance
                // with the same Id still notifies.
                if (!object.ReferenceEquals(this._cnExpress, value))
                {
                    this._cnExpress = value;
                    this.OnPropertyChanged("CnExpress");
                }
            }
        }
        string _cnTrackingNo;
        [DataMember]
        public string CnTrackingNo
        {
            get
            {
                return _cnTrackingNo;
            }
            set
            {
                if (_cnTrackingNo != value)
                {
                    _cnTrackingNo = value;
                    this.OnPropertyChanged("CnTrackingNo");
                }
            }
        }
        [DataMember]
        public List<CnExpress> CnExpresses
        {
            get;
            // Set only by the constructor.
            private set;
        }

        public event Action<bool> NotifyIsPickupChanged;
    }

    [DataContract]
    public class CnExpress
    {
        public CnExpress(long id,string name,string code)
        {
            this.Id = id;
            this.Name = name;
            this.Code = code;
        }
        [DataMember]
        public long Id { get; private set; }
        [DataMember]
        public string Code { get; private set; }
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Equality and the hash code use Id alone, so two entries with the same Id but different
        /// names or codes count as equal in collections and lookups.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is CnExpress && ((CnExpress)obj).Id == this.Id;
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
