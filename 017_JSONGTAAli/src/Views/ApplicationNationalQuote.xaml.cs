/*
 * Shows a dialog that lists every option except the current value, so the user can tick which
 * other options a setting should also apply to; the caller reads Datas once the dialog closes with
 * a true result. Each constructor builds a fresh SeleItems list before InitializeComponent and
 * binds it to _values afterwards, because _values exists only once the XAML is loaded.
 */
using JSON.GTA.Ali.Controls;
using JSON.GTA.ControlLibrary;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ApplicationNationalQuote.xaml 的交互逻辑
    /// </summary>
    public partial class ApplicationNationalQuote : BaseWindow
    {
        public string Name;

        public ApplicationNationalQuote(List<SeleItems> seleItems, string value)
        {
            List<SeleItems> seleItemsTemp = new List<SeleItems>();
            foreach (SeleItems item in seleItems)
            {
                // Name is overwritten on every pass, so it ends as the Name of the last item; with
                // an empty list it stays null and the title has nothing after its prefix.
                Name = item.Name;
                if (value != item.Value)
                {
                    seleItemsTemp.Add(new SeleItems(item.Value, item.Name));
                }
            }
            InitializeComponent();
            _values.ItemsSource = seleItemsTemp;
            Title = string.Format("应用到其他{0}", Name);
        }

        public ApplicationNationalQuote(string[] seleItems, string value)
        {
            Name = "国家";
            List<SeleItems> seleItemsTemp = new List<SeleItems>();
            foreach (string item in seleItems)
            {
                if (value != item)
                {
                    // Each string is passed as the first constructor argument, as item.Value is
                    // above, with the fixed Name as the second.
                    seleItemsTemp.Add(new SeleItems(item, this.Name));
                }
            }
            InitializeComponent();
            _values.ItemsSource = seleItemsTemp;
            Title = string.Format("应用到其他国家");
        }

        /// <summary>
        /// Recomputed from the bound items on every read, keeping only those whose IsSelected is
        /// set.
        /// </summary>
        public List<SeleItems> Datas => _values.ItemsSource.OfType<SeleItems>().Where(o => o.IsSelected).ToList();

        private void Determine_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // Setting DialogResult to true closes the dialog; otherwise it stays open with a
            // prompt that names Name.
            if (Datas.IsEmptyAndGreaterThanZero())
                DialogResult = true;
            else
            {
                MessageBoxHelper.ShowMessage("请选择需要应用的" + Name);
            }


        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;

        }
    }
}
