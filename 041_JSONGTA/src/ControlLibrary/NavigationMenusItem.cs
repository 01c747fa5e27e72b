/*
 * Wraps one NavigationMenus value as a checkable list entry. IsSelected notifies bindings only
 * when it really changes, and Title gives the display name, adding a distinguishing suffix for the
 * two AliMonitor values.
 */
using JSON.GTA.API.Contract;
using System;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    public class NavigationMenusItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public NavigationMenus NavigationMenus { get; private set; }
        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Skipping equal values avoids an extra PropertyChanged event when a binding
                // writes back the same state.
                if (_isSelected != value)
                {
                    _isSelected = value;

                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public string Title
        {
            get {
                // AliMonitor and AliMonitor2 each get their own suffix after the display name.
                // Every other value shows the display name alone.
                if (NavigationMenus == NavigationMenus.AliMonitor)
                {
                    return NavigationMenus.GetDisplayName() + "(非速卖通)";
                }
                else if (NavigationMenus == NavigationMenus.AliMonitor2)
                {
                    return NavigationMenus.GetDisplayName() +  "(速卖通)";
                }
                 else           
                return NavigationMenus.GetDisplayName(); }
        }

        public NavigationMenusItem(NavigationMenus navigationMenus)
        {
            NavigationMenus = navigationMenus;
        }
    }
}
