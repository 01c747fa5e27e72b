/*
 * Abstract base for a per-shop data holder. The constructor checks the shop, calls OnInit and then
 * Load. Load or Refresh hands OnLoad or OnRefresh to ThreadProxy.Execute, with Callback as the
 * completion handler. IsRunning acts as a guard: while a call is pending, further Load or Refresh
 * calls are ignored. Callback clears the guard, then sends an error to ExceptionHelper or passes
 * the result to OnCallback.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.BLL
{
    public abstract class Base<T> : INotifyPropertyChanged
    {
        private bool _isRunning;
        private string _runMessage;

        protected abstract void OnInit();
        protected abstract void OnCallback(T value);
        protected abstract T OnLoad();
        protected abstract T OnRefresh();

        public Base(JSON.GTA.Entity.OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            CurrentShop = currentShop;

            // OnInit runs before Load so a subclass can create what OnLoad needs; both run from
            // the base constructor, before any subclass constructor body.
            this.OnInit();
            this.Load();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public JSON.GTA.Entity.OnlineShop CurrentShop { get; private set; }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                    // Every change of IsRunning, at start or finish, resets RunMessage to empty.
                    RunMessage = string.Empty;
                    
                    OnPropertyChanged("IsRunning");
                }
            }
        }
        public string RunMessage
        {
            get { return _runMessage; }
            set
            {
                if (_runMessage != value)
                {
                    _runMessage = value;
                    OnPropertyChanged("RunMessage");
                }
            }
        }

        public void Refresh()
        {
            // A call made while another is pending does nothing and is not queued.
            if (!IsRunning)
            {
                this.IsRunning = true;
                Utilities.ThreadProxy.Execute<T>(this.OnRefresh, Callback, null);
            }
        }
        public void Load()
        {
            if (!IsRunning)
            {
                this.IsRunning = true;
                Utilities.ThreadProxy.Execute<T>(this.OnLoad, Callback, null);
            }
        }

        private void Callback(ThreadProxyCallbackResult result)
        {
            // The guard is cleared before error handling, so a failed run still lets the next Load
            // or Refresh start.
            this.IsRunning = false;
          
            if (result.HasError)
            {
                ExceptionHelper.OnProcess(this, result.Error);
                return;
            }

            // Result is cast to T, so the work passed to Execute must return a T or null.
            this.OnCallback((T)result.Result);
        }
    }
}
