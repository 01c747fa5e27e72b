/*
 * A settings dialog that loads stored values into its controls when it is built and writes them
 * back when the user confirms. SettingBLL stores every value as a string under a SettingKeys key:
 * enum names for the combo boxes, a JSON object for the package size, and boolean text for the
 * brand option. The platform type decides whether the AliExpress controls or the Amazon controls
 * are shown. Save_Click stores the package size, price, ships-from and marketing module, while
 * Determine_Click stores only the brand flag.
 */
using GTA.Collect.Model;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Interaction logic for Setting.xaml
    /// </summary>
    public partial class Setting:BaseWindow
    {
        private readonly PlatFormType PlatFormType;
        public Setting(PlatFormType platFormType)
        {
            InitializeComponent();
            PlatFormType = platFormType;
            cmbSelectPrice.ItemsSource = Enum.GetValues(typeof(SmtPriceSetEnum));
            cmbShipsFrom.ItemsSource = Enum.GetValues(typeof(ShipsFromEnum));
            // The marketing module combo box is filled from ShipsFromEnum, the same enum as
            // ships-from, so its stored value is parsed with that enum further down.
            cmbMarketingModule.ItemsSource = Enum.GetValues(typeof(ShipsFromEnum));
            //初始化选择价格
            var price = SettingBLL.CreateInstance().GetSetting(SettingKeys.SelectPriceSet);
            if (!string.IsNullOrEmpty(price))
            {
                // Enum.Parse expects an exact member name, as written by Save_Click through
                // ToString.
                cmbSelectPrice.SelectedItem = (SmtPriceSetEnum)Enum.Parse(typeof(SmtPriceSetEnum), price);
            }
            //初始化来货地
            var shipsFrom = SettingBLL.CreateInstance().GetSetting(SettingKeys.ShipsFrom);
            if (!string.IsNullOrEmpty(shipsFrom))
            {
                cmbShipsFrom.SelectedItem = (ShipsFromEnum)Enum.Parse(typeof(ShipsFromEnum), shipsFrom);
            }
            else
            {
                // When nothing is stored, ships-from defaults to China, while the price combo box
                // stays unselected; Save_Click rejects that empty price.
                cmbShipsFrom.SelectedItem = ShipsFromEnum.China;
            }
            //初始化包装箱尺寸
            var box = SettingBLL.CreateInstance().GetSetting(SettingKeys.PackageDimensions);

            if (!string.IsNullOrWhiteSpace(box))
            {
                // The JSON has the shape Save_Click writes. For example,
                // {"PackageWeight":1.234,"PackageWidth":10,...} fills the width box with "10" and
                // the weight box with "1.23", because "0.##" keeps at most two decimals.
                JObject boxJObject = JObject.Parse(box);
                txtheight.Text = boxJObject.Value<int>("PackageHeight").ToString();
                txtWidth.Text = boxJObject.Value<int>("PackageWidth").ToString();
                txtlength.Text = boxJObject.Value<int>("PackageLength").ToString();
                txtWeight.Text = boxJObject.Value<double>("PackageWeight").ToString("0.##");

            }

            //选择营销模块
            var testmodule = SettingBLL.CreateInstance().GetSetting(SettingKeys.ChooseMarketingModule);
            if (!string.IsNullOrWhiteSpace(testmodule))
            {
                cmbMarketingModule.SelectedItem = (ShipsFromEnum)Enum.Parse(typeof(ShipsFromEnum), testmodule);
            }
            else
            {
                cmbMarketingModule.SelectedItem = ShipsFromEnum.China;
            }
            //是否排除品牌侵权关键词
            var setBrand = SettingBLL.CreateInstance().GetSetting(SettingKeys.ExcludeBrand);
            if (!string.IsNullOrWhiteSpace(setBrand))
            {
                // Only a stored true ticks the box; any other stored value leaves the box in its
                // XAML state.
                if (setBrand.ToBoolean() == true)
                {
                    _brand.IsChecked = true;
                }
            }
            // For any platform other than these two, both sets of panels keep the visibility
            // declared in XAML.
            if (platFormType == PlatFormType.AliExpress)
            {
                _aliGrid.Visibility = Visibility.Visible;
                _aliStackPanel.Visibility= Visibility.Visible;

            }
            else if (platFormType == PlatFormType.Amazon)
            {
                _amazonGrid.Visibility = Visibility.Visible;
                _amazonStackPanel.Visibility= Visibility.Visible;

            }


        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            int height, width, length;
            double weight;
            // All four fields must parse. If any one is empty or not a number (a length of "12.5"
            // fails Int32.TryParse, for example), the stored size is overwritten with an empty
            // string, which the constructor treats as having no saved size.
            if (Int32.TryParse(txtlength.Text, out length) && Int32.TryParse(txtWidth.Text, out width) && Int32.TryParse(txtheight.Text, out height) && Double.TryParse(txtWeight.Text, out weight))
            {
                var fs = new { PackageWeight = weight, PackageWidth = width, PackageHeight = height, PackageLength = length };
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.PackageDimensions, JsonConvert.SerializeObject(fs));
            }
            else
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.PackageDimensions, "");
            }



            // The package size is saved before this check, so it persists even when a missing
            // price stops the rest of the save.
            if (cmbSelectPrice.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage("请选择需要导入的售价！");
                return;
            }
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.SelectPriceSet, cmbSelectPrice.SelectedItem.ToString());
            // Both of these combo boxes are given a selection in the constructor, and ToString
            // stores the enum name that the constructor parses back.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.ShipsFrom, cmbShipsFrom.SelectedItem.ToString());
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.ChooseMarketingModule, cmbMarketingModule.SelectedItem.ToString());
            DialogResult = true;
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so the stored text is "True", "False", or empty for an
            // indeterminate box.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.ExcludeBrand, _brand.IsChecked.ToString());
            DialogResult = true;

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
