/*
 * Settings window for Shopee options that binds to a ShopeeSettingShowViewModel. It lets the user
 * toggle the title and detail edit modes and build the commodity code rule through GenerateSku. On
 * Create it serializes the view model's Data to JSON and saves it under
 * SettingKeys.ShopeeSettings. Numeric text boxes accept only digits on input and are clamped after
 * each change.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.CaptureData.Shopee
{
    /// <summary>
    /// ShopeeSettingShow.xaml 的交互逻辑
    /// </summary>
    public partial class ShopeeSettingShow : BaseWindow
    {
        ShopeeSettingShowViewModel viewModel;
        public ShopeeSettingShow()
        {
            InitializeComponent();
            this.DataContext = viewModel = new ShopeeSettingShowViewModel();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //检测翻译
                if (viewModel.Data.LiteralTranslation)
                {
                    // A null TranslationScope makes this comparison null == false, which is false,
                    // so the save is not blocked in that case.
                    if (viewModel.Data.TranslationScope?.OfType<TranslatePropertyType>().IsEmptyAndGreaterThanZero() == false)
                    {
                        MessageBoxHelper.ShowMessage("翻译项不能为空");
                        return;
                    }
                }

                // The dialog closes with true only when SaveSetting returns true; a false return
                // leaves the window open with no message, and any exception is shown and also
                // keeps it open.
                if (SettingBLL.CreateInstance().SaveSetting(SettingKeys.ShopeeSettings, JsonConvert.SerializeObject(viewModel.Data)))
                {
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Data.IsTitleEditManner = !viewModel.Data.IsTitleEditManner;
        }

        private void Hyperlink1_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Data.IsDetailEditManner = !viewModel.Data.IsDetailEditManner;
        }

        private void Generate_Click(object sender, RoutedEventArgs e)
        {
            // The current rule is passed in as the starting text and is copied back only when the
            // user confirms with OK.
            GenerateSku sku = new GenerateSku(viewModel.Data.CommodityCodeGenerateRules);
            if (sku.ShowDialog() == true)
            {
                viewModel.Data.CommodityCodeGenerateRules = sku.BuildFormat;
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (sender as TextBox);

            // Clamps the value: below 3 becomes 3, exactly 4 becomes 5, and above 10 becomes 10,
            // while 3 and 5 to 10 are kept. Setting Text raises TextChanged again, but the new
            // value is already in range, so it stops there; for example "12" becomes "10" and then
            // stays.
            int num = 0;
            if (!string.IsNullOrWhiteSpace(txt.Text))
            {
                if (int.TryParse(txt.Text, out num))
                {
                    if (num < 3)
                    {
                        txt.Text = "3";
                    }
                    else
                    {
                        if (num == 4)
                        {
                            txt.Text = "5";
                        }
                        else
                        {
                            if (num > 10)
                            {
                                txt.Text = "10";
                            }
                        }
                    }
                }
            }


        }

        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a character outside 0-9, so typing keeps the
            // box digits-only.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
