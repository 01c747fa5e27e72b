/*
 * Carries one error entry (code, short and long message text, severity and classification) as a
 * change-notifying object. Its setters store a new value and raise PropertyChanged only when it
 * differs from the current one.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayErrorMessage : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Invokes the handlers with the given name only when at least one is attached; otherwise
        /// the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// ErrorCode is text compared by ordinal string equality, so "10" and "010" count as
        /// different codes and switching between them raises a change.
        /// </summary>
        private String _errorCode;

        public String ErrorCode
        {
            get
            {
                return _errorCode;
            }
            set
            {
                if (_errorCode != value)
                {
                    _errorCode = value;
                    OnPropertyChanged("ErrorCode");
                }
            }
        }

        /// <summary>
        /// LongMessage and ShortMessage are independent; setting one never fills in or notifies for
        /// the other.
        /// </summary>
        private String _longMessage;
        public String LongMessage
        {
            get
            {
                return _longMessage;
            }
            set
            {
                if (_longMessage != value)
                {
                    _longMessage = value;
                    OnPropertyChanged("LongMessage");
                }
            }
        }


        private String _shortMessage;
        public String ShortMessage
        {
            get
            {
                return _shortMessage;
            }
            set
            {
                if (_shortMessage != value)
                {
                    _shortMessage = value;
                    OnPropertyChanged("ShortMessage");
                }
            }
        }

        /// <summary>
        /// SeverityCode and ErrorClassification are enums that start at their zero value, so
        /// assigning that same value to a fresh instance raises no event.
        /// </summary>
        private SeverityCodeType _severityCode;

        public SeverityCodeType SeverityCode
        {
            get
            {
                return _severityCode;
            }
            set
            {
                if (_severityCode != value)
                {
                    _severityCode = value;
                    OnPropertyChanged("SeverityCode");
                }
            }
        }


        private ErrorClassificationCodeType _errorClassification;

        public ErrorClassificationCodeType ErrorClassification
        {
            get
            {
                return _errorClassification;
            }
            set
            {
                if (_errorClassification != value)
                {
                    _errorClassification = value;
                    OnPropertyChanged("ErrorClassification");
                }
            }
        }
    }
}
