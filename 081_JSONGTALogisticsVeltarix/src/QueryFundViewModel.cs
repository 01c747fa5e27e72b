/*
 * Bindable view model for one fund record, holding identifiers, pay status, bill data, client and
 * account details, several amounts, fund type and use, and a change rate. Every property follows
 * one pattern: a private backing field plus a setter that stores the value and raises
 * PropertyChanged with the property's name only when the new value differs. The class computes no
 * derived values and performs no validation; it only carries state for display.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Logistics.Veltarix
{
    public class QueryFundViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, used by the explicit add and remove accessors
        /// below.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// Invokes the attached handlers with this instance as sender and does nothing when none
        /// are attached. It is virtual, so a derived class can intercept every notification.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _uuid;

        public string Uuid
        {
            get
            {
                return this._uuid;
            }
            set
            {
                // The equality check suppresses redundant notifications, so assigning the current
                // value causes no view refresh.
                if (this._uuid != value)
                {
                    this._uuid = value;
                    this.OnPropertyChanged("Uuid");
                }
            }
        }

        private string _payStatus;

        public string PayStatus
        {
            get
            {
                return this._payStatus;
            }
            set
            {
                if (this._payStatus != value)
                {
                    this._payStatus = value;
                    this.OnPropertyChanged("PayStatus");
                }
            }
        }

        private string _billNo;

        public string BillNo
        {
            get
            {
                return this._billNo;
            }
            set
            {
                if (this._billNo != value)
                {
                    this._billNo = value;
                    this.OnPropertyChanged("BillNo");
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks and ignores Kind, so a change in time of day notifies,
        /// but the same ticks with a different Kind do not.
        /// </summary>
        private DateTime _tm;

        public DateTime Tm
        {
            get
            {
                return this._tm;
            }
            set
            {
                if (this._tm != value)
                {
                    this._tm = value;
                    this.OnPropertyChanged("Tm");
                }
            }
        }

        private DateTime _fundDate;

        public DateTime FundDate
        {
            get
            {
                return this._fundDate;
            }
            set
            {
                if (this._fundDate != value)
                {
                    this._fundDate = value;
                    this.OnPropertyChanged("FundDate");
                }
            }
        }

        /// <summary>
        /// BillAmount is a double while Amount, Amount1 and ChangeRate are decimal, so arithmetic
        /// that mixes them needs an explicit conversion.
        /// </summary>
        private double _billAmount;

        public double BillAmount
        {
            get
            {
                return this._billAmount;
            }
            set
            {
                // Doubles compare exactly, so even a tiny rounding difference counts as a change
                // and raises a notification.
                if (this._billAmount != value)
                {
                    this._billAmount = value;
                    this.OnPropertyChanged("BillAmount");
                }
            }
        }

        private string _clientName;

        public string ClientName
        {
            get
            {
                return this._clientName;
            }
            set
            {
                if (this._clientName != value)
                {
                    this._clientName = value;
                    this.OnPropertyChanged("ClientName");
                }
            }
        }

        private string _accountNo;

        public string AccountNo
        {
            get
            {
                return this._accountNo;
            }
            set
            {
                if (this._accountNo != value)
                {
                    this._accountNo = value;
                    this.OnPropertyChanged("AccountNo");
                }
            }
        }

        private string _accountName;

        public string AccountName
        {
            get
            {
                return this._accountName;
            }
            set
            {
                if (this._accountName != value)
                {
                    this._accountName = value;
                    this.OnPropertyChanged("AccountName");
                }
            }
        }

        private decimal _amount;

        public decimal Amount
        {
            get
            {
                return this._amount;
            }
            set
            {
                // Decimal equality ignores trailing zeros, so setting 1.0 when 1.00 is stored is
                // not a change and raises nothing.
                if (this._amount != value)
                {
                    this._amount = value;
                    this.OnPropertyChanged("Amount");
                }
            }
        }

        private string _fundType;

        public string FundType
        {
            get
            {
                return this._fundType;
            }
            set
            {
                if (this._fundType != value)
                {
                    this._fundType = value;
                    this.OnPropertyChanged("FundType");
                }
            }
        }

        private string _fundUse;

        public string FundUse
        {
            get
            {
                return this._fundUse;
            }
            set
            {
                if (this._fundUse != value)
                {
                    this._fundUse = value;
                    this.OnPropertyChanged("FundUse");
                }
            }
        }

        private decimal _amount1;

        public decimal Amount1
        {
            get
            {
                return this._amount1;
            }
            set
            {
                if (this._amount1 != value)
                {
                    this._amount1 = value;
                    this.OnPropertyChanged("Amount1");
                }
            }
        }

        /// <summary>
        /// ChangeRate is stored as given, and nothing in this class applies it to Amount or
        /// Amount1.
        /// </summary>
        private decimal _changeRate;

        public decimal ChangeRate
        {
            get
            {
                return this._changeRate;
            }
            set
            {
                if (this._changeRate != value)
                {
                    this._changeRate = value;
                    this.OnPropertyChanged("ChangeRate");
                }
            }
        }
    }
}
