/*
 * Holds one dispute record as a plain data object: buyer and seller IDs, item, order line and
 * transaction IDs, creation and modification times, a set of code-type enums and an escalation
 * flag. Each property is backed by a private field and raises PropertyChanged with its own name
 * only when the assigned value differs. A bound view therefore refreshes on real changes, and
 * assigning the same value again stays silent. No code here validates or links the values, so
 * callers can fill them in any order.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayOrderDispute : INotifyPropertyChanged
    {
        #region 字段

        /// <summary>
        /// Identity strings start as null. The setters compare them with string !=, which compares
        /// values, so assigning an equal string built elsewhere raises no event.
        /// </summary>
        private string _buyerUserID;
        private DateTime _disputeCreatedTime;
        private DisputeCreditEligibilityCodeType _disputeCreditEligibility;
        private DisputeExplanationCodeType _disputeExplanation;
        private string _disputeID;
        /// <summary>
        /// Nullable, so a dispute with no modification time can hold null. DisputeCreatedTime is
        /// non-nullable and reads as DateTime.MinValue until it is assigned.
        /// </summary>
        private DateTime? _disputeModifiedTime;
        private DisputeReasonCodeType _disputeReason;
        private DisputeRecordTypeCodeType _disputeRecordType;
        private DisputeStateCodeType _disputeState;
        /// <summary>
        /// Backs DisputeStates, a DisputeStatusCodeType kept apart from _disputeState, which is a
        /// DisputeStateCodeType. Each has its own property and its own change event name.
        /// </summary>
        private DisputeStatusCodeType _disputeStates;
        private bool _escalation;
        private string _itemeID;
        private string _orderLineItemID;
        private string _otherPartyName;
        private string _sellerUserID;
        private string _transactionID;

        #endregion

        #region 属性通知

        /// <summary>
        /// Backing delegate for the event below. NonSerialized keeps subscribers out of formatters
        /// that honour the attribute, so serializing a dispute does not carry its listeners along.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性修改通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Explicit accessors give the event a real field that can carry the NonSerialized
            // attribute; they only combine and remove delegates on that field.
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 通知属性修改
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the delegate is null and nothing is raised. The name passed in
            // must match the property name exactly for bindings to pick up the change.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 属性

        public string BuyerUserID
        {
            get { return _buyerUserID; }
            set
            {
                // Every setter in this class follows this shape: compare, store, then notify, so
                // handlers already read the new value when they run.
                if (_buyerUserID != value)
                {
                    _buyerUserID = value;
                    OnPropertyChanged("BuyerUserID");
                }
            }
        }


        /// <summary>
        /// DateTime != compares ticks only, so two values with the same ticks but a different Kind
        /// count as equal and raise nothing.
        /// </summary>
        public DateTime DisputeCreatedTime
        {
            get { return _disputeCreatedTime; }
            set
            {
                if (_disputeCreatedTime != value)
                {
                    _disputeCreatedTime = value;
                    OnPropertyChanged("DisputeCreatedTime");
                }
            }
        }


        public DisputeCreditEligibilityCodeType DisputeCreditEligibility
        {
            get { return _disputeCreditEligibility; }
            set
            {
                if (_disputeCreditEligibility != value)
                {
                    _disputeCreditEligibility = value;
                    OnPropertyChanged("DisputeCreditEligibility");
                }
            }
        }


        public DisputeExplanationCodeType DisputeExplanation
        {
            get { return _disputeExplanation; }
            set
            {
                if (_disputeExplanation != value)
                {
                    _disputeExplanation = value;
                    OnPropertyChanged("DisputeExplanation");
                }
            }
        }

        public string DisputeID
        {
            get { return _disputeID; }
            set
            {
                if (_disputeID != value)
                {
                    _disputeID = value;
                    OnPropertyChanged("DisputeID");
                }
            }
        }

        public DateTime? DisputeModifiedTime
        {
            get { return _disputeModifiedTime; }
            set
            {
                // Lifted comparison on DateTime?: null to null counts as equal and raises nothing,
                // while null to a value, or a value to null, raises the event.
                if (_disputeModifiedTime != value)
                {
                    _disputeModifiedTime = value;
                    OnPropertyChanged("DisputeModifiedTime");
                }
            }
        }


        public DisputeReasonCodeType DisputeReason
        {
            get { return _disputeReason; }
            set
            {
                if (_disputeReason != value)
                {
                    _disputeReason = value;
                    OnPropertyChanged("DisputeReason");
                }
            }
        }


        public DisputeRecordTypeCodeType DisputeRecordType
        {
            get { return _disputeRecordType; }
            set
            {
                if (_disputeRecordType != value)
                {
                    _disputeRecordType = value;
                    OnPropertyChanged("DisputeRecordType");
                }
            }
        }


        public DisputeStateCodeType DisputeState
        {
            get { return _disputeState; }
            set
            {
                if (_disputeState != value)
                {
                    _disputeState = value;
                    OnPropertyChanged("DisputeState");
                }
            }
        }


        public DisputeStatusCodeType DisputeStates
        {
            get { return _disputeStates; }
            set
            {
                if (_disputeStates != value)
                {
                    _disputeStates = value;
                    OnPropertyChanged("DisputeStates");
                }
            }
        }


        public bool Escalation
        {
            get { return _escalation; }
            set
            {
                if (_escalation != value)
                {
                    _escalation = value;
                    OnPropertyChanged("Escalation");
                }
            }
        }


        /// <summary>
        /// The property and its event name both use the exact casing itemeID, so bindings must use
        /// that spelling.
        /// </summary>
        public string itemeID
        {
            get { return _itemeID; }
            set
            {
                if (_itemeID != value)
                {
                    _itemeID = value;
                    OnPropertyChanged("itemeID");
                }
            }
        }


        public string OrderLineItemID
        {
            get { return _orderLineItemID; }
            set
            {
                if (_orderLineItemID != value)
                {
                    _orderLineItemID = value;
                    OnPropertyChanged("OrderLineItemID");
                }
            }
        }

        public string OtherPartyName
        {
            get { return _otherPartyName; }
            set
            {
                if (_otherPartyName != value)
                {
                    _otherPartyName = value;
                    OnPropertyChanged("OtherPartyName");
                }
            }
        }


        public string SellerUserID
        {
            get { return _sellerUserID; }
            set
            {
                if (_sellerUserID != value)
                {
                    _sellerUserID = value;
                    OnPropertyChanged("SellerUserID");
                }
            }
        }

        public string TransactionID
        {
            get { return _transactionID; }
            set
            {
                if (_transactionID != value)
                {
                    _transactionID = value;
                    OnPropertyChanged("TransactionID");
                }
            }
        }
        #endregion

    }
}
