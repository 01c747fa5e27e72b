/*
 * Holds the client id and key for the logistics service and validates them for data binding: the
 * id must be a positive number and the key must not be blank. Setters raise a change event only
 * when the value differs. Error gathers the indexer's messages into newline-separated text, which
 * is empty when both fields are valid.
 */
using System;
using System.Linq;

namespace JSON.GTA.Logistics.Cnexps
{
    [Serializable]
    public class ClientAccount : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// The class is serializable, so the field target keeps the event's subscriber list out of
        /// serialized data.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if(this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        long? _accountId;
        public long? AccountId
        {
            get { return _accountId; }
            set
            {
                if (_accountId != value)
                {
                    _accountId = value;
                    OnPropertyChanged("AccountId");
                }
            }
        }

        string _accountKey;
        public string AccountKey
        {
            get { return _accountKey; }
            set
            {
                if (_accountKey != value)
                {
                    _accountKey = value;
                    OnPropertyChanged("AccountKey");
                }
            }
        }

        public string Error
        {
            get
            {
                // Each entry is a message or an empty string, and blank ones are dropped, so id 0
                // with key "abc" yields only the id message.
                string[] messages = { this["AccountId"], this["AccountKey"] };
                return string.Join(Environment.NewLine, messages.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "AccountId":
                        // A missing id and a zero or negative id get the same message; for example
                        // "-5" parses but still fails here.
                        if (AccountId == null || AccountId <= 0)
                            return Properties.Resources.ClientIdInvalid;
                        break;
                    case "AccountKey":
                        if (string.IsNullOrWhiteSpace(AccountKey))
                            return Properties.Resources.ClientKeyNotNull;
                        break;
                }
                return string.Empty;
            }
        }

        public ClientAccount(string[] datas)
        {
            // An array that is null or not exactly two items long leaves both fields unset, so the
            // account starts invalid.
            if (datas != null && datas.Length == 2)
            {
                long temp;
                // A non-numeric first item leaves AccountId null, which the indexer reports, but
                // the key is still taken from the second item.
                if (long.TryParse(datas[0], out temp))
                    this.AccountId = temp;
                this.AccountKey = datas[1];
            }
        }

        public ClientAccount()
        {

        }

        internal void Clone(ClientAccount source)
        {
            this.AccountId = source.AccountId;
            this.AccountKey = source.AccountKey;
        }
    }
}
