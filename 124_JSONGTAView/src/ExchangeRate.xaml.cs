/*
 * Shows a list of exchange rates in a window that binds to its own properties. The constructor
 * sets up the bindings and an empty collection, raises IsWaiting, and then passes load and
 * DefaultCallback to ThreadProxy. load copies each rate from ExchangeRateHelper into Datas, and
 * DefaultCallback clears IsWaiting and shows any error message. Every setter raises
 * PropertyChanged only when the value actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.View
{
    public partial class ExchangeRate : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscribed handlers out of any serialization of the window.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private ObservableCollection<API.Contract.ExchangeRate> _datas;

        public ExchangeRate()
        {
            InitializeComponent();
            // Pointing DataContext at the window itself lets the XAML bind directly to Datas and
            // IsWaiting.
            DataContext = this;
            // Datas must exist before ThreadProxy starts load, because load adds into it.
            Datas = new ObservableCollection<API.Contract.ExchangeRate>();
            IsWaiting = true;
            ThreadProxy.Execute(load, DefaultCallback, null);
        }

        private void load()
        {
            foreach (API.Contract.ExchangeRate exchangeRate in ExchangeRateHelper.ExchangeRate)
                Datas.AddForThread(exchangeRate);
        }

        private void DefaultCallback(ThreadProxyCallbackResult e)
        {
            // IsWaiting is cleared whether or not the load failed.
            IsWaiting = false;
            if (e.HasError)
                ControlLibrary.MessageBoxHelper.ShowMessage(e.Error.Message);
        }

        public ObservableCollection<API.Contract.ExchangeRate> Datas
        {
            get { return _datas; }
            set
            {
                // This is a reference comparison, so assigning the same collection raises no
                // notification.
                if (_datas == value) return;
                _datas = value;
                OnPropertyChanged("Datas");
            }
        }

        private bool _isWaiting;

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting == value)
                    return;
                _isWaiting = value;
                OnPropertyChanged("IsWaiting");
            }
        }

        private string _waiMessage;

        public string WaiMessage
        {
            get { return _waiMessage; }
            set
            {
                if (_waiMessage == value)
                    return;
                _waiMessage = value;
                OnPropertyChanged("WaiMessage");
            }
        }
    }
}
