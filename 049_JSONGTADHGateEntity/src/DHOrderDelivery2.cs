/*
 * Describes one delivery entry as nine nullable values: one timestamp and eight strings, where
 * each base value (Remark, Shippingtype, Trackno) has a separately stored New counterpart. Setters
 * store a value and raise PropertyChanged only when it differs from the current one, using the
 * same event pattern as the other entities. No setter reads or changes any other field, so the
 * base and New values are never reconciled here.
 */
using System;
using System.ComponentModel;


namespace JSON.GTA.DHGate.Entity
{
    public class DHOrderDelivery2 : INotifyPropertyChanged
    {
		/// <summary>
		/// Excluding the handler from serialization means a deserialized instance starts with no
		/// listeners.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;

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

		/// <summary>
		/// The property name passed in must match the property exactly, or bound listeners will not
		/// refresh.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        #region Private Fields

        /// <summary>
        /// All fields default to null; nothing converts null to an empty string, so readers must
        /// handle both.
        /// </summary>
        private String _complaintStatus;
        private DateTime? _enterdate;
        private String _newRemark;
        private String _newShippingtype;
        private String _newTrackno;
        private String _processingResults;
        private String _remark;
        private String _shippingtype;
        private String _trackno;

        #endregion Private Fields

        #region Public Properties

        public string ComplaintStatus
        {
            get
            {
                return _complaintStatus;
            }
            set
            {
                // A value differing only in case, such as "open" after "Open", counts as a change
                // and raises the event.
                if (_complaintStatus != value)
                {
                    _complaintStatus = value;
                    OnPropertyChanged("ComplaintStatus");
                }
            }
        }

        public System.DateTime? Enterdate
        {
            get
            {
                return _enterdate;
            }
            set
            {
                // DateTime equality compares ticks and ignores Kind, so assigning the same instant
                // marked Utc over a Local value raises nothing and the stored Kind stays Local.
                if (_enterdate != value)
                {
                    _enterdate = value;
                    OnPropertyChanged("Enterdate");
                }
            }
        }

        public string NewRemark
        {
            get
            {
                return _newRemark;
            }
            set
            {
                if (_newRemark != value)
                {
                    _newRemark = value;
                    OnPropertyChanged("NewRemark");
                }
            }
        }

        public string NewShippingtype
        {
            get
            {
                return _newShippingtype;
            }
            set
            {
                // Setting NewShippingtype leaves Shippingtype untouched; callers must update each
                // member of a pair themselves.
                if (_newShippingtype != value)
                {
                    _newShippingtype = value;
                    OnPropertyChanged("NewShippingtype");
                }
            }
        }

        public string NewTrackno
        {
            get
            {
                return _newTrackno;
            }
            set
            {
                if (_newTrackno != value)
                {
                    _newTrackno = value;
                    OnPropertyChanged("NewTrackno");
                }
            }
        }

        public string ProcessingResults
        {
            get
            {
                return _processingResults;
            }
            set
            {
                if (_processingResults != value)
                {
                    _processingResults = value;
                    OnPropertyChanged("ProcessingResults");
                }
            }
        }

        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }

        public string Shippingtype
        {
            get
            {
                return _shippingtype;
            }
            set
            {
                if (_shippingtype != value)
                {
                    _shippingtype = value;
                    OnPropertyChanged("Shippingtype");
                }
            }
        }

        public string Trackno
        {
            get
            {
                return _trackno;
            }
            set
            {
                if (_trackno != value)
                {
                    // The field is stored before the notification, so a handler that throws cannot
                    // undo the assignment.
                    _trackno = value;
                    OnPropertyChanged("Trackno");
                }
            }
        }

        #endregion Public Properties
    }
}
