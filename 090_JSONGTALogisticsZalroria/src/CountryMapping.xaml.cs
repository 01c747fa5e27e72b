/*
 * Shows the mapping rows for editing, with one row kept per Source, against a country list loaded
 * on first use. OK closes the dialog only when no row reports an Error.
 */
using System.Collections.Generic;
using JSON.GTA.ControlLibrary;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Zalroria
{
	public partial class CountryMapping : BaseWindow
	{
		public readonly List<ZalroriaCountryMapping> _list;
		private List<Country> _countrys;
		public List<Country> Countrys
		{
			get 
			{
				// The list is fetched once, using the customer id and token, and then cached.
				if (_countrys == null)
				{
					string[] result = Helper.CusIdAndToken();
					Country config = new Country();
					_countrys = config.GetCountrysByJson(result);
				}
				return _countrys;
			}
		}

		public CountryMapping(ref List<ZalroriaCountryMapping> list)
		{
			InitializeComponent();
			DataContext = Countrys;
			// Distinct keeps the first row for each Source. The caller's list variable is left
			// unassigned.
			itemControls.ItemsSource = _list = list.Distinct(new RecommendationCompare<ZalroriaCountryMapping>(new EqualsComparer<ZalroriaCountryMapping>((x, y) =>
			{
				return x.Source == y.Source;
			}))).ToList();
		}
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void OK_Click(object sender, RoutedEventArgs e)
		{
			// The first non-blank Error is shown and the dialog stays open.
			foreach (var code in _list)
			{
				string result = code.Error;
				if (!string.IsNullOrWhiteSpace(result))
				{
					MessageBoxHelper.ShowMessage(result);
					return;
				}
			}
			DialogResult = true;
		}
	}
}
