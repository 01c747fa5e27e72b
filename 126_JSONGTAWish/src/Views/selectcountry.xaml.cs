/*
 * Runs a dialog where the user picks several countries from a list built from WishCountryInfo
 * data, with the countries passed in already selected. The chosen ones come back through
 * CountryList after OK. The view model copies each country record into a new CountryCode. It then
 * maps each incoming country to the matching copy by case-insensitive Code, so the list box can
 * select the same instances it displays. Window_Load applies that preselection, and search,
 * select-all and invert only change the list box selection or the IsSelect flags until OK copies
 * the selection out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// SelectCountry.xaml 的交互逻辑
    /// </summary>
    public partial class SelectCountry : BaseWindow
    {
        private CountryViewModels _viewModel;
        public SelectCountry(IList<CountryCode> country)
        {
            InitializeComponent();
            // The view model is kept in a field as well as in DataContext because Window_Load and
            // Search read its collections directly.
            DataContext = _viewModel = new CountryViewModels(country);
        }

        public CountryCode[] CountryList { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The result follows the order of the list box's SelectedItems, and CountryList stays
            // null if the window is closed through Cancel.
            CountryList = listBox.SelectedItems.Cast<CountryCode>().ToArray();
            DialogResult = true;
        }

        private void Window_Load(object sender, RoutedEventArgs e)
        {
            // selectCountry is null when no countries were passed in, so in that case the list box
            // keeps whatever selection it already has.
            if (_viewModel.selectCountry != null && _viewModel.selectCountry.Count > 0)
            {
                listBox.SelectedItems.Clear();
                foreach (CountryCode item in _viewModel.selectCountry)
                {
                    listBox.SelectedItems.Add(item);
                }
                listBox.IsEnabled = true;
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void Search()
        {
            string country = txtSearch.Text.ToString();
            CountryCode foundCountry = null;
            int index = -1;

            // Clearing every IsSelect flag first means at most one country is marked after each
            // search.
            foreach (var con in _viewModel.Countrys)
            {
                con.IsSelect = false;
            }

            // Code is tried before English name, both ignoring case. For example, typing "us"
            // matches a Code of "US" before any English name is checked.
            if (_viewModel.Countrys.Contains(c => string.Compare(c.Code, country, true) == 0))
            {
                index = _viewModel.Countrys.IndexOf(c => string.Compare(c.Code, country, true) == 0);
                if (_viewModel.Countrys.FirstOrDefault(c => string.Compare(c.Code, country, true) == 0) != null)
                {
                    foundCountry = _viewModel.Countrys.FirstOrDefault(c => string.Compare(c.Code, country, true) == 0);
                }
            }
            else if (_viewModel.Countrys.Contains(c => string.Compare(c.EnName, country, true) == 0))
            {
                index = _viewModel.Countrys.IndexOf(c => string.Compare(c.EnName, country, true) == 0);
                if (_viewModel.Countrys.FirstOrDefault(c => string.Compare(c.EnName, country, true) == 0) != null)
                {
                    foundCountry = _viewModel.Countrys.FirstOrDefault(c => string.Compare(c.EnName, country, true) == 0);
                }
            }
            else
            {
                // When neither field matches, foundCountry stays null and index stays -1, so only
                // this message results.
                MessageBoxHelper.ShowMessage("没有找到搜索项！");
            }
            if (foundCountry != null)
            {
                foundCountry.IsSelect = true;
                // ScrollIntoView followed by UpdateLayout gets the row's container generated.
                // ContainerFromIndex can still return null, hence the check before Focus.
                listBox.ScrollIntoView(foundCountry);
                listBox.UpdateLayout();
                var container = listBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
                if (container != null)
                {
                    container.Focus();
                }
            }
        }

        private void Search_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Search();
            }
        }

        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            this.listBox.SelectAll();
        }

        /// <summary>
        /// Flips every item's membership in SelectedItems. For example, with A and C selected out
        /// of A, B and C, only B ends up selected.
        /// </summary>
        private void InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in listBox.Items)
            {
                if (this.listBox.SelectedItems.Contains(item))
                {
                    this.listBox.SelectedItems.Remove(item);
                }
                else
                {
                    this.listBox.SelectedItems.Add(item);
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    internal class CountryViewModels : System.ComponentModel.INotifyPropertyChanged
    {
        public CountryViewModels(IList<CountryCode> countryList)
        {
            // Each country from WishCountryInfo becomes a fresh CountryCode with an empty string
            // and two zeros for the remaining arguments. An empty source gives an empty
            // collection.
            var country = WishCountryInfo.EnsureInstance().Datas;
            List<CountryCode> countrys = new List<CountryCode>();
            if (country.Count != 0)
            {
                foreach (var con in country)
                {
                    CountryCode countryCode = new CountryCode(con.CountryCode, con.CountryEnName, con.CountryCnName, string.Empty, 0, 0);
                    countrys.Add(countryCode);
                }
            }
            Countrys = new System.Collections.ObjectModel.ObservableCollection<CountryCode>(countrys);
            if (countryList != null && countryList.Count > 0)
            {
                selectCountry = new List<CountryCode>();
                foreach (var item in countryList)
                {
                    // The lookup uses case-insensitive Code. An incoming country with no match
                    // adds a null entry to selectCountry.
                    this.selectCountry.Add(this.Countrys.FirstOrDefault(c => string.Compare(c.Code, item.Code, true) == 0));
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private System.Collections.ObjectModel.ObservableCollection<CountryCode> _countrys;
        public System.Collections.ObjectModel.ObservableCollection<CountryCode> Countrys
        {
            get
            {
                return _countrys;
            }
            set
            {
                if (this._countrys != value)
                {
                    _countrys = value;
                    this.OnPropertyChanged("Countrys");
                }
            }
        }
        /// <summary>
        /// Created only when the constructor receives a non-empty list, otherwise null.
        /// </summary>
        public List<CountryCode> selectCountry { get; private set; }
    }
}
