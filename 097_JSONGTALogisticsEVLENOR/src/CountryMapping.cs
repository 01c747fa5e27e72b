/*
 * Lets the user review country mappings, offering the destination platform's place list as
 * choices. The place list is fetched once per window with the stored credential pair and then
 * cached. Confirming is refused while any mapping reports an error, and the caller reads the
 * outcome from the dialog result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.EVLENOR.Service;

namespace JSON.GTA.Logistics.EVLENOR
{
    public partial class CountryMapping : BaseWindow
    {
        /// <summary>
        /// Deduplicated copy of the caller's mappings; Distinct yields the caller's own entry
        /// objects, so edits made here show through in them.
        /// </summary>
        public readonly List<EVLENORCountryMapping> _list;
        private List<Country> countrys;

        public List<Country> Countrys
        {
            get
            {
                // Filled on first access only; later reads return the cached list without another
                // service call.
                if (countrys == null)
                {
                    //获取国家列表
                    var list = new List<Country>();
                    Country country = null;

                    var values = Helper.CusIdAndToken();
                    var service = Helper.Create();
                    EyBase_Place[] places = service.GetPlaceList(values[0], values[1]);
                    foreach (EyBase_Place obj in places)
                    {
                        country = new Country();
                        country.CnName = obj.CnName;
                        country.EnName = obj.EnName;
                        // The place's ShortName serves as the country code.
                        country.Code = obj.ShortName;
                        list.Add(country);
                    }
                    countrys = list;
                }
                return countrys;
            }
        }

        /// <summary>
        /// The ref parameter is never reassigned; mappings sharing a Source value collapse to the
        /// first one, and that copy feeds the item list.
        /// </summary>
        public CountryMapping(ref List<EVLENORCountryMapping> list)
        {
            InitializeComponent();
            DataContext = Countrys;
            //获取唯一映射集
            itemControls.ItemsSource = _list = list.Distinct(new RecommendationCompare<EVLENORCountryMapping>((x, y) => { return x.Source == y.Source; })).ToList();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// Shows the first non-blank Error and keeps the dialog open; only when every mapping is
        /// clean does it close with true.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            foreach (EVLENORCountryMapping item in _list)
            {
                var count = item.Error;
                if (!string.IsNullOrWhiteSpace(count))
                {
                    MessageBoxHelper.ShowMessage(count);
                    return;
                }
            }
            this.DialogResult = true;
        }
    }
}
