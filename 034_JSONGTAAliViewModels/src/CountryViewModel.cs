/*
 * Holds one shared list of countries for the shop that is current when the list is first
 * requested. The constructor asks the country service for its list, which comes back at once along
 * with an optional background task. If that task finishes without being cancelled, its result
 * replaces the list; if it failed, an error message is shown instead. Every assignment to Items
 * raises PropertyChanged so that bound views refresh.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Security;
using JSON.GTA.BLL;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.ViewModels
{
   public class CountryViewModel : INotifyPropertyChanged
    {
        private static CountryViewModel _instance;

        private IList<AliCountry> _items;

        private CountryViewModel()
        {
            // With no current shop nothing is loaded and Items stays null, and because the
            // instance is cached the constructor never runs again to retry.
            if (AppContext.CurrentShop != null)
            {
                // Any exception from the load is swallowed here, so a failed load leaves Items as
                // it was.
                try
                {
                    GTATask task;
                    // Get returns the list it can supply immediately; the out task is null when no
                    // later update will follow.
                    this.Items = new Country(AppContext.CurrentShop).Get(out task);
                    if (task != null)
                    {
                        task.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
                    }
                }
                catch { }
            }
        }

        private void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                if (e.Error != null)
                {
                    MessageBoxHelper.ShowMessage(
                        string.Format(lang.LaodCountryErrorFormat, e.Error.Message));
                    return;
                }
                // The as-cast yields null for a result of any other type, which clears the list.
                this.Items = e.Result as IList<AliCountry>;
            }
        }

        public IList<AliCountry> Items
        {
            get { return _items; }
            private set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The first call builds and loads the instance, and later calls return that same object
        /// whatever shop is current by then.
        /// </summary>
        public static CountryViewModel CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new CountryViewModel();
            }
            return _instance;
        }
    }
}
