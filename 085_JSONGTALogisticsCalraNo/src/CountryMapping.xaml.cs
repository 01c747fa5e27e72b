/*
 * Lets the user map country entries in a dialog, with a country list loaded once for binding. The
 * constructor binds the countries to DataContext and a Source-deduplicated copy of the entries to
 * itemControls. OK closes with DialogResult true only if no entry reports an error; Cancel closes
 * with false.
 */
using JSON.GTA.ControlLibrary;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// CountryMapping.xaml 的交互逻辑
    /// </summary>
    public partial class CountryMapping : BaseWindow
    {
        private readonly List<CalraNoCountryMapping> _list;
        private List<Country> _countrys;

        public List<Country> Countrys
        {
            get
            {
                // After a failed load _countrys stays null, so this getter returns null and the
                // next read tries again.
                if (_countrys == null)
                {
                    var tokens = GetCusIdAndToken();
                    try
                    {
                        _countrys = Country.GetCountrysByJson(tokens).ToList();
                    }
                    catch (System.Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }
                return _countrys;
            }
        }

        private string[] GetCusIdAndToken()
        {
            CusIdAndToken cusIdAndToken = new CusIdAndToken();
            return cusIdAndToken.CusIdToken;
        }

        public CountryMapping(ref List<CalraNoCountryMapping> list)
        {
            InitializeComponent();
            this.DataContext = Countrys;
            // Distinct hashes items by ToString and then matches Source; _list is a new list, and
            // the caller's list is not reassigned.
            itemControls.ItemsSource = _list = list.Distinct(new RecommendationCompare<CalraNoCountryMapping>(new EqualsComparer<CalraNoCountryMapping>((x, y) => x.Source == y.Source))).ToList();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The first entry with a non-blank Error is shown and the dialog stays open.
            foreach (var m in _list)
            {
                var error = m.Error;
                if (!string.IsNullOrWhiteSpace(error))
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(error);
                    return;
                }
            }
            DialogResult = true;
        }
    }
}
