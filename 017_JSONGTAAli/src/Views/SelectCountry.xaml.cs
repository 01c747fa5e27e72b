/*
 * Lets the user pick countries from a list box of all known countries held by CountryViewModels.
 * The constructor builds the view model from the countries passed in, and Window_Load preselects
 * them. The search box flags and focuses one match, and the select-all and invert buttons change
 * the list box selection directly. OK copies the selected items into CountryList and sets
 * DialogResult, while Cancel closes without setting either.
 */
namespace JSON.GTA.Ali.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using System.Windows.Input;
    using System.ComponentModel;

    /// <summary>
    /// SelectCountry.xaml 的交互逻辑
    /// </summary>
    public partial class SelectCountry : BaseWindow
    {
        /// <summary>
        /// Holds the full country collection and the optional preselection; it is the DataContext
        /// and the source Window_Load reads.
        /// </summary>
        CountryViewModels _viewModel;
        ///<summary>构造</summary>
        public SelectCountry(IList<CountryCode> country)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new CountryViewModels(country);
        }

        ///<summary>用户选择的国家</summary>
        public CountryCode[] CountryList { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // CountryList is written only here, so it stays null if the dialog is cancelled.
            // Setting DialogResult also closes a window opened with ShowDialog.
            this.CountryList = this.listBox.SelectedItems.Cast<CountryCode>().ToArray();
            this.DialogResult = true;
        }

        private void Window_Load(object sender, RoutedEventArgs e)
        {
            // selectCountry is null when the caller passed a null or empty list, so nothing is
            // preselected then.
            if (_viewModel.selectCountry != null && _viewModel.selectCountry.Count > 0)
            {
                // The items added are the same instances held in Countrys, because the view model
                // looked them up there by code.
                this.listBox.SelectedItems.Clear();
                foreach (var item in _viewModel.selectCountry)
                {
                    this.listBox.SelectedItems.Add(item);
                }
                listBox.IsEnabled = true;
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// 快速搜索
        /// </summary>
        private void Search()
        {
            // Matching tries the English name first, then Code, both ignoring case, then the
            // Chinese name exactly; the first rule with any hit wins. For example, text "abc" with
            // no English name equal to it but a Code of "ABC" selects that country.
            string country = txtSearch.Text.ToString();
            CountryCode selectitem = null;
            int selectindex = -1;
            // Clearing every IsSelect flag first leaves at most one country flagged after the
            // search, and none when nothing matches.
            foreach (var item in _viewModel.Countrys)
            {
                item.IsSelect = false;
            }
            if (_viewModel.Countrys.Contains(c => string.Compare(c.EnName, country, true) == 0))
            {
                selectindex = _viewModel.Countrys.IndexOf(c => string.Compare(c.EnName, country, true) == 0);
                if (_viewModel.Countrys.FirstOrDefault(c => string.Compare(c.EnName, country, true) == 0) != null)
                {
                    selectitem = _viewModel.Countrys.FirstOrDefault(c => string.Compare(c.EnName, country, true) == 0);
                }
            }
            else if (_viewModel.Countrys.Contains(c => string.Compare(c.Code, country, true) == 0))
            {
                selectindex = _viewModel.Countrys.IndexOf(c => string.Compare(c.Code, country, true) == 0);
                if (_viewModel.Countrys.FirstOrDefault(c => string.Compare(c.Code, country, true) == 0) != null)
                {
                    selectitem = _viewModel.Countrys.FirstOrDefault(c => string.Compare(c.Code, country, true) == 0);
                }
            }
            else if (_viewModel.Countrys.Contains(c => c.CnName == country))
            {
                selectindex = _viewModel.Countrys.IndexOf(c => c.CnName == country);
                if (_viewModel.Countrys.FirstOrDefault(c => c.CnName == country) != null)
                {
                    selectitem = _viewModel.Countrys.FirstOrDefault(c => c.CnName == country);
                }
            }
            else
            {
                // On no match selectitem stays null, so nothing is flagged or focused.
                MessageBoxHelper.ShowMessage("没有找到搜索项！");
            }
            if (selectitem != null)
            {
                selectitem.IsSelect = true;
                // ContainerFromIndex returns null when no container has been generated for that
                // index, such as a row scrolled out of a virtualized list, hence the check before
                // focusing.
                var item = this.listBox.ItemContainerGenerator.ContainerFromIndex(selectindex) as ListBoxItem;
                if (item != null)
                {
                    item.Focus();
                }
            }
        }

        /// <summary>
        /// 回车搜索
        /// </summary>
        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search();
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            this.listBox.SelectAll();
        }

        /// <summary>
        /// 反选
        /// </summary>
        private void InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            // This loop enumerates Items, not SelectedItems, so the collection being changed is
            // not the one being enumerated; each item's selected state flips.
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
            // Closing without setting DialogResult makes ShowDialog return false and leaves
            // CountryList unset.
            this.Close();
        }
    }

    /// <summary>
    /// Supplies the full country collection and, optionally, the entries to preselect, matched from
    /// that collection by code.
    /// </summary>
    class CountryViewModels : INotifyPropertyChanged
    {
        public CountryViewModels(IList<CountryCode> countryList)
        {
            // The ObservableCollection holds its own copy of the item references from
            // CountryCodes, so adding to or removing from it does not change that list, though the
            // items are shared.
            this.Countrys = new System.Collections.ObjectModel.ObservableCollection<CountryCode>(CountryCodeBll.EnsureInstance().CountryCodes);

            if (countryList != null && countryList.Count > 0)
            {
                this.selectCountry = new List<CountryCode>();
                foreach (var item in countryList)
                {
                    // Each passed country maps to the entry in Countrys with the same Code,
                    // ignoring case; a code with no match adds null to the list.
                    this.selectCountry.Add(this.Countrys.FirstOrDefault(c => string.Compare(c.Code, item.Code, true) == 0));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        System.Collections.ObjectModel.ObservableCollection<CountryCode> _countrys;
        /// <summary>
        /// 国家的集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CountryCode> Countrys
        {
            get { return _countrys; }
            set
            {
                // PropertyChanged is raised only when a different collection instance is assigned.
                if (_countrys != value)
                {
                    _countrys = value;
                    this.OnPropertyChanged("Countrys");
                }
            }
        }

        public List<CountryCode> selectCountry { get; private set; }

    }

}
