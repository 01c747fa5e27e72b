/*
 * Holds one shared list of units for the shop that is current on first request, loaded
 * synchronously by the constructor from the unit service. Items raises PropertyChanged whenever it
 * is assigned.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.ViewModels
{
    public class UnitViewModel
    {
        private static UnitViewModel _instance;

        private IList<AliUnit> _items;

        private UnitViewModel()
        {
            // Without a current shop Items stays null, and the cached instance never loads later.
            if (AppContext.CurrentShop != null)
            {                
                this.Items = new Unit(AppContext.CurrentShop).GetUnits();                
            }
        }

        public IList<AliUnit> Items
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
        /// Later calls return the same instance, even if the current shop has changed since.
        /// </summary>
        public static UnitViewModel CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new UnitViewModel();
            }
            return _instance;
        }
    }
}
