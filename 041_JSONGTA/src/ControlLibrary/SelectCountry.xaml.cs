/*
 * Multi-select country picker. CountryViewModels loads every known country code and maps the
 * caller's preselected countries onto those same objects. Window_Load ticks them in the list box,
 * and OK copies the ticked items into CountryList. The list is shown through the CountryCollection
 * view source, whose Filter handler decides what is visible. Each search, each clearing of the
 * search box after a search and each toggle of the show-selected check box refreshes that view,
 * which runs the filter again. The search text can hold several keys separated by commas, and the
 * scanner-input dialog builds these from line breaks, tabs and spaces.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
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
            this.DataContext = _viewModel = new CountryViewModels(country);
        }

        /// <summary>
        /// Stays null unless OK is clicked. Cancel closes without setting it or DialogResult.
        /// </summary>
        public CountryCode[] CountryList { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.CountryList = this.listBox.SelectedItems.Cast<CountryCode>().ToArray();
            this.DialogResult = true;
        }

        public void RefreshCountryCollection()
        {
            var viewSource = (CollectionViewSource)this.FindResource("CountryCollection");
            if (viewSource != null)
            {
                viewSource.View.Refresh();
            }
        }

        private void Window_Load(object sender, RoutedEventArgs e)
        {
            // Nothing is preselected when the caller passed no countries, because selectCountry is
            // then null.
            if (this._viewModel.selectCountry != null && this._viewModel.selectCountry.Count > 0)
            {
                this.listBox.SelectedItems.Clear();
                foreach (var item in _viewModel.selectCountry)
                {
                    this.listBox.SelectedItems.Add(item);
                }
                this.listBox.IsEnabled = true;
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Set by every search, so that emptying the box afterwards triggers one more refresh and
        /// the full list comes back.
        /// </summary>
        private bool IsSearch;
        private void Search()
        {
            IsSearch = true;
            this.txtSearch.Text.ToLower();
            RefreshCountryCollection();
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search();
            }
        }

        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            this.listBox.SelectAll();
        }

        private void InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.listBox.Items)
            {
                if (listBox.SelectedItems.Contains(item))
                {
                    listBox.SelectedItems.Remove(item);
                }
                else
                {
                    listBox.SelectedItems.Add(item);
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = (TextBox)sender;
            // Runs only when a search has been done and the box is now empty. The flag is cleared
            // afterwards, so further edits on an empty box do nothing.
            if (IsSearch && string.IsNullOrEmpty(txtBox.Text))
            {
                Search();
                IsSearch = false;
            }
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var country = e.Item as CountryCode;
            // While the show-selected box is ticked, the search text is ignored and only ticked
            // countries pass.
            if (isCheackBox)
            {
                e.Accepted = this.listBox.SelectedItems.Contains(country);
            }
            else
            {
                var search = this.txtSearch.Text.ToLower().Trim();
                if (string.IsNullOrEmpty(search))
                {
                    e.Accepted = true;
                }
                else
                {
                    if (country != null)
                    {
                        e.Accepted = filter(country, search);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any non-blank key is a substring of the lowercased CnName,
        /// EnName or Code, or when the country is already ticked, so ticked entries never disappear
        /// during a search. Example: "cn,us" gives the keys "cn" and "us", and a country with code
        /// "US" matches on the second key.
        /// </summary>
        private bool filter(CountryCode country, string search)
        {
            // Splits on both the ASCII comma and the full-width comma.
            var keys = search.Split(new char[] { ',', '，' });
            foreach (var item in keys)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    if (country.CnName.ToLower().Contains(item) || country.EnName.ToLower().Contains(item) || country.Code.ToLower().Contains(item)
                     || listBox.SelectedItems.Contains(country)
                        )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True while the show-selected check box is ticked.
        /// </summary>
        private bool isCheackBox { get; set; }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            isCheackBox = true;
            RefreshCountryCollection();
        }

        private void ScanningGunInput_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.国家选择扫描枪输入);
            string keys = string.Empty;
            if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref keys))
            {
                // "\r\n" is replaced before a lone '\r' or '\n', so each Windows line break
                // becomes a single comma. Empty keys left by runs of separators are skipped by
                // filter. Setting the text does not filter by itself: the user still has to run
                // Search.
                this.txtSearch.Text = keys.Replace("\r\n", ",").Replace('\r', ',').Replace('\n', ',').Replace('\t', ',').Replace(' ', ',');
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            isCheackBox = false;
            RefreshCountryCollection();
        }

    }

    class CountryViewModels : INotifyPropertyChanged
    {
        private ObservableCollection<CountryCode> _countrys;
        public CountryViewModels(IList<CountryCode> countryList)
        {
            // Countrys is a new collection over the shared code list. Preselections are looked up
            // in it by Code, ignoring case, so selectCountry holds objects from Countrys rather
            // than the caller's instances. A code with no match adds a null entry.
            this.Countrys = new ObservableCollection<CountryCode>(CountryCodeBll.EnsureInstance().CountryCodes);
            if (countryList != null && countryList.Count > 0)
            {
                selectCountry = new List<CountryCode>();
                foreach (var item in countryList)
                {
                    selectCountry.Add(this.Countrys.FirstOrDefault(c => String.Compare(c.Code, item.Code, true) == 0));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ObservableCollection<CountryCode> Countrys
        {
            get { return _countrys; }
            set
            {
                if (this._countrys != value)
                {
                    _countrys = value;
                    OnPropertyChanged("Countrys");
                }
            }
        }

        /// <summary>
        /// Null when the constructor received a null or empty list.
        /// </summary>
        public List<CountryCode> selectCountry { get; private set; }

    }

}
