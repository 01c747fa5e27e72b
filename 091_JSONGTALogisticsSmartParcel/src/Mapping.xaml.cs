/*
 * Lets the user pick one service for each destination country. ViewModel loads earlier picks from
 * a per-shop tab-separated file. Each country defaults to its saved service, or else to the first
 * one offered. OK writes all picks back once every country has one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// Mapping.xaml 的交互逻辑：为订单的每个目的国选择UBI的服务类型；选择按平台保存，下次作为默认值
    /// </summary>
    public partial class Mapping : BaseWindow
    {
        internal readonly ViewModel _viewModels;

        public Mapping(Dictionary<Country2, List<ServerType>> countries, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModels = new ViewModel(countries, type);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.Maps.Any(m => m.Shipping == null))
            {
                MessageBoxHelper.ShowMessage("请为每个国家选择服务类型");
                return;
            }
            _viewModels.Save();
            DialogResult = true;
        }

        /// <summary>
        /// 一个国家可选的服务与选中的服务
        /// </summary>
        public class ShipMaps
        {
            public Country2 Country { get; set; }
            public List<ServerType> ShippingAll { get; set; }
            public ServerType Shipping { get; set; }
        }

        internal class ViewModel
        {
            private readonly string _file;

            public ViewModel(Dictionary<Country2, List<ServerType>> countries, ShopType type)
            {
                // The file name is the shop type's name followed by ToSmartParcel.txt, so each
                // platform keeps its own picks in the config folder.
                _file = Path.Combine(LogisticsClientHelper.GetConfigPath(), type + "ToSmartParcel.txt");
                // Each line is a country code, a tab, then a service name. Lines that do not split
                // into exactly two parts are ignored, and a missing file means no saved picks.
                var saved = File.Exists(_file) ? File.ReadAllLines(_file).Select(l => l.Split('\t')).Where(l => l.Length == 2).ToDictionary(l => l[0], l => l[1]) : new Dictionary<string, string>();
                Maps = countries.Select(c =>
                {
                    string name;
                    saved.TryGetValue(c.Key.Code, out name);
                    // A saved name that is no longer offered falls back to the first service. An
                    // empty service list leaves Shipping null, which OK_Click rejects.
                    return new ShipMaps { Country = c.Key, ShippingAll = c.Value, Shipping = c.Value.FirstOrDefault(s => s.Name == name) ?? c.Value.FirstOrDefault() };
                }).ToList();
            }

            public List<ShipMaps> Maps { get; private set; }

            public void Save()
            {
                // Overwrites the whole file with one line per country shown, so saved codes for
                // countries not in this window are dropped.
                File.WriteAllLines(_file, Maps.Select(m => m.Country.Code + "\t" + m.Shipping.Name));
            }
        }
    }
}
