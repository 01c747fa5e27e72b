/*
 * Dialog that shows records which failed to update and lets the user pick a matching country for
 * each one. On OK it returns only the records that received a SelectCountry, and CountryInfoList
 * sends those through its update again. The view model wraps the given array in an observable
 * collection of the same record objects, so selections land on the records the caller gets back.
 */
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// CountryMatching.xaml 的交互逻辑
    /// </summary>
    public partial class CountryMatching : BaseWindow
    {
        public CountryMatching(CountryCode[] countryList)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new CountryMatchingViewModels(countryList);
        }

        /// <summary>
        /// Null until OK is clicked; the caller only reads it after ShowDialog returns true.
        /// </summary>
        public List<CountryCode> CountryList { set; get; }
        CountryMatchingViewModels _viewModels;

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilt on each OK click; records left without a selection are dropped.
            CountryList = new List<CountryCode>();
            foreach (var d in _viewModels.Countrys)
            {
                if (null != d.SelectCountry)
                    CountryList.Add(d);
            }
            // Setting DialogResult closes the window and makes ShowDialog return this value.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
    class CountryMatchingViewModels : System.ComponentModel.INotifyPropertyChanged
    {
        public CountryMatchingViewModels(CountryCode[] countryList)
        {
            this.Countrys = new System.Collections.ObjectModel.ObservableCollection<CountryCode>(countryList);
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        System.Collections.ObjectModel.ObservableCollection<CountryCode> _countrys;

        public System.Collections.ObjectModel.ObservableCollection<CountryCode> Countrys
        {
            get { return _countrys; }
            set
            {
                if (this._countrys != value)
                {
                    this._countrys = value;
                    this.OnPropertyChanged("Countrys");
                }
            }
        }
    }

}
