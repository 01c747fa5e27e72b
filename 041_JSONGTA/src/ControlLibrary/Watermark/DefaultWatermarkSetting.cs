/*
 * Window for managing each shop's default watermark template and the image kinds it applies to.
 * The list holds DefaultWatermarkSettingData rows, one per shop, and can be filtered by nickname.
 * Menu buttons built from the loaded template list assign a template to the selected shops. A
 * clear action resets their default, and batch buttons switch on main, SKU or detail watermarking.
 * Every write goes through the shop's WatermarkTemplateDefaultBLL.DefaultWatermarkSetting, run via
 * ThreadProxy.Execute. The completion callbacks clear the view model's busy flag, report any error
 * and, for assign and clear, update the rows so the list shows the new state.
 */
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.WatermarkTemplate;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.Watermark
{
    /// <summary>
    /// DefaultWatermarkSetting.xaml 的交互逻辑
    /// </summary>
    public partial class DefaultWatermarkSetting : BaseWindow
    {
        private DefaultWatermarkSettingViewModel viewModel = null;

        /// <summary>
        /// Passing false hides the marketing watermark section. The template buttons are built once
        /// here and again after each successful add.
        /// </summary>
        public DefaultWatermarkSetting(OnlineShop _shop, bool isMarketingWatermark = true)
        {
            InitializeComponent();
            this.DataContext = viewModel = new DefaultWatermarkSettingViewModel(_shop);
            if (!isMarketingWatermark)
            {
                _marketingWatermark.Visibility = Visibility.Collapsed;
            }
            LoadToolButton();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so comparing it with true treats the indeterminate state like
            // unchecked.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();

            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            AddWatermark addwater = new AddWatermark(viewModel.Shop, null);

            // Buttons are rebuilt only when the add dialog returns true, so a cancelled add leaves
            // the menu unchanged.
            if (addwater.ShowDialog() == true)
            {
                LoadToolButton();
            }

        }
        public void LoadToolButton()
        {
            // Clearing first keeps repeated calls from adding duplicate buttons.
            _defaultConfiguration.Items.Clear();
            if (WatermarkTemplateDatasBLL.EnsureInstance().Datas.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in WatermarkTemplateDatasBLL.EnsureInstance().Datas)
                {
                    // Each template becomes one menu button; defaultConfiguration_Click reads the
                    // template back from its Tag.
                    _defaultConfiguration.Items.Add(CreateLogisticsToolButton(item));
                }
            }
        }
        /// <summary>
        /// Tag carries the whole WatermarkSetting and Header its TemplateName.
        /// </summary>
        private ToolButton CreateLogisticsToolButton(Utilities.WatermarkSetting item)
        {
            ToolButton button = new ToolButton();
            button.Tag = item;
            button.Header = item.TemplateName;
            return button;
        }



        private void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                // Rows without a DefaultSetting are dropped, so clearing touches only shops that
                // have a default. Selected shops that have none are silently skipped.
                var defaultWatermarkSettingData = this.listView.SelectedItems.OfType<DefaultWatermarkSettingData>().Where(o => o.DefaultSetting != null).ToArray();
                if (defaultWatermarkSettingData.IsEmptyAndGreaterThanZero())
                {
                    viewModel.WaitMessage = "正在清除默认水印模版";
                    viewModel.IsWaiting = true;
                    // Passing template id 0 and WatermarkType.Default makes RemoveDefaultSetting
                    // save those values for every listed shop. On success the callback blanks each
                    // row's DefaultSetting and DefaultTemplateName so the list shows them as
                    // unset.
                    ThreadProxy.Execute<DefaultWatermarkSettingData[], int, WatermarkTemplate.WatermarkType>(RemoveDefaultSetting, defaultWatermarkSettingData, 0, WatermarkTemplate.WatermarkType.Default, (obj) =>
                    {
                        viewModel.WaitMessage = "";
                        viewModel.IsWaiting = false;
                        if (obj.HasError)
                        {
                            MessageBoxHelper.ShowMessage(obj.Error.Message);
                        }
                        else
                        {
                            foreach (var item in defaultWatermarkSettingData)
                            {
                                item.DefaultSetting = null;
                                item.DefaultTemplateName = null;
                            }
                            MessageBoxHelper.ShowMessage("清除成功");
                        }
                    }, null);
                }

                else
                {
                    MessageBoxHelper.ShowMessage("请选择有默认水印的店铺");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需清除的店铺");
            }
        }

        /// <summary>
        /// Runs on the worker thread and saves one WatermarkSettingDefault per row with the given
        /// template id and type. Both clearing and assigning call it. The three image flags are
        /// carried over from the shop's current SettingDefault, each falling back to false when the
        /// shop has none, so changing the template does not change which image kinds are marked.
        /// Example: a shop with only SKUWatermark true keeps SKUWatermark true and the other two
        /// false.
        /// </summary>
        public void RemoveDefaultSetting(DefaultWatermarkSettingData[] defaultWatermarkSettingData, int WatermarkTemplateId, WatermarkTemplate.WatermarkType WatermarkType)
        {
            foreach (var item in defaultWatermarkSettingData)
            {
                var WatermarkTemplateBLL = WatermarkTemplateDefaultBLL.EnsureInstance(item.Shop);
                WatermarkTemplateDefaultBLL.EnsureInstance(item.Shop).DefaultWatermarkSetting(new WatermarkSettingDefault
                {
                    WatermarkTemplateId = WatermarkTemplateId,
                    UpdateTime = DateTime.Now,
                    ShopId = item.Shop.ShopId,
                    MainFigureWatermark = WatermarkTemplateBLL.SettingDefault?.MainFigureWatermark ?? false,
                    DescribeWatermark = WatermarkTemplateBLL.SettingDefault?.DescribeWatermark ?? false,
                    SKUWatermark = WatermarkTemplateBLL.SettingDefault?.SKUWatermark ?? false,
                    WatermarkType = WatermarkType,
                });
            }
        }

        private void defaultConfiguration_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                // OriginalSource is the clicked ToolButton inside the menu, and its Tag is the
                // template that CreateLogisticsToolButton stored.
                ToolButton item = e.OriginalSource as ToolButton;
                var Setting = item.Tag as Utilities.WatermarkSetting;
                if (Setting != null)
                {
                    // Unlike clearing, this includes every selected shop, whether or not it
                    // already has a default.
                    var defaultWatermarkSettingData = this.listView.SelectedItems.OfType<DefaultWatermarkSettingData>().ToArray();
                    // The confirmation names the template and each selected shop's nickname in
                    // quotes, joined by spaces. Declining does nothing further.
                    if (MessageBoxHelper.Confirm($@"水印模板 ""{Setting.TemplateName}"" 设置为店铺 {(String.Join(" ", defaultWatermarkSettingData.Select(o => $@"""{o.Shop.Nickname}""")))} 默认模板"))
                    {
                        viewModel.WaitMessage = "正在设置默认模版";
                        viewModel.IsWaiting = true;
                        // Assignment reuses RemoveDefaultSetting with the template's Id and
                        // WatermarkType.CaiNiao, so each shop's image flags are preserved.
                        ThreadProxy.Execute<DefaultWatermarkSettingData[], int, WatermarkTemplate.WatermarkType>(RemoveDefaultSetting, defaultWatermarkSettingData, Setting.Id, WatermarkTemplate.WatermarkType.CaiNiao, (obj) =>
                        {
                            viewModel.WaitMessage = "";
                            viewModel.IsWaiting = false;
                            if (obj.HasError)
                            {
                                MessageBoxHelper.ShowMessage(obj.Error.Message);
                            }
                            else
                            {
                                foreach (var data in defaultWatermarkSettingData)
                                {
                                    data.DefaultTemplateName = Setting.TemplateName;
                                    // DefaultSetting is taken from the shop's BLL instance as it
                                    // stands after the save, not built locally.
                                    data.DefaultSetting = WatermarkTemplateDefaultBLL.EnsureInstance(data.Shop).SettingDefault;
                                }
                                MessageBoxHelper.ShowMessage("设置默认成功");
                            }
                        }, null);
                    }
                    // Returns whether or not the user confirmed, so neither of the selection
                    // messages below appears after a declined confirmation.
                    return;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择设置的水印模板");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需设置默认的店铺");
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Blank or whitespace text shows every row. Otherwise only rows whose nickname
            // contains the text are kept, using the case-sensitive ordinal string.Contains; typing
            // "ab" keeps "Fab shop" but not "AB shop".
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                viewModel.DisplayDatas = viewModel.Datas;
            }
            else
            {
                viewModel.DisplayDatas = viewModel.Datas.Where(o => o.Shop.Nickname.Contains(textBox.Text)).ToList();
            }
        }

        /// <summary>
        /// Resaves the row's current DefaultSetting with a fresh UpdateTime, copying its template
        /// id and all three image flags, so the row must have a DefaultSetting. Runs on the worker
        /// thread through ThreadProxy.
        /// </summary>
        private void CheckBoxChecked(DefaultWatermarkSettingData item)
        {
            WatermarkSettingDefault watermarkSetting = item.DefaultSetting;
            var WatermarkTemplateBLL = WatermarkTemplateDefaultBLL.EnsureInstance(item.Shop);
            WatermarkTemplateBLL.DefaultWatermarkSetting(new WatermarkSettingDefault
            {
                WatermarkTemplateId = watermarkSetting.WatermarkTemplateId,
                UpdateTime = DateTime.Now,
                ShopId = item.Shop.ShopId,
                MainFigureWatermark = watermarkSetting.MainFigureWatermark,
                DescribeWatermark = watermarkSetting.DescribeWatermark,
                SKUWatermark = watermarkSetting.SKUWatermark
            });
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The row comes from the check box Tag. A save happens only when the row shows a
            // default template name; otherwise the user is told the shop has no default.
            var CheckBoxItem = (sender as CheckBox).Tag as DefaultWatermarkSettingData;
            if (!string.IsNullOrWhiteSpace(CheckBoxItem.DefaultTemplateName))
            {
                ThreadProxy.Execute<DefaultWatermarkSettingData>(CheckBoxChecked, CheckBoxItem, (obj) =>
                {
                    viewModel.WaitMessage = "";
                    viewModel.IsWaiting = false;
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                    }
                }, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前店铺未设置默认模板");
            }
        }

        private void Batch_Click(object sender, RoutedEventArgs e)
        {
            ToolButton item = e.OriginalSource as ToolButton;
            if (this.listView.SelectedItems.Count > 0)
            {
                // Only shops that already have a default take part, because BatchClick writes into
                // each row's DefaultSetting.
                var defaultWatermarkSettingData = this.listView.SelectedItems.OfType<DefaultWatermarkSettingData>().Where(o => o.DefaultSetting != null).ToArray();
                if (defaultWatermarkSettingData.IsEmptyAndGreaterThanZero())
                {
                    viewModel.WaitMessage = "正在批量设置";
                    viewModel.IsWaiting = true;
                    // The clicked button's Header text is passed as the key that picks which flag
                    // BatchClick turns on. Rows are not refreshed in the callback, because
                    // BatchClick has already changed them.
                    ThreadProxy.Execute<string, DefaultWatermarkSettingData[]>(BatchClick, item.Header.ToString(), defaultWatermarkSettingData, (obj) =>
                    {
                        viewModel.WaitMessage = "";
                        viewModel.IsWaiting = false;
                        if (obj.HasError)
                        {
                            MessageBoxHelper.ShowMessage(obj.Error.Message);
                        }
                    }, null);
                }

                else
                {
                    MessageBoxHelper.ShowMessage("请选择有设置默认模版的店铺");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需设置的店铺");
            }
        }

        /// <summary>
        /// For each shop, sets one flag on the row's DefaultSetting and saves a new record. That
        /// record keeps the template id and the other two flags from the BLL's SettingDefault,
        /// falling back to 0 or false when there is none. Only the three exact header texts match,
        /// and any other header leaves every shop unchanged. Example: with header SKU and a saved
        /// default of template 7 with main images on, the saved record is template 7 with main and
        /// SKU on and detail off.
        /// </summary>
        private void BatchClick(string header, DefaultWatermarkSettingData[] defaultWatermarkSettingData)
        {
            foreach (var item in defaultWatermarkSettingData)
            {
                var WatermarkTemplateBLL = WatermarkTemplateDefaultBLL.EnsureInstance(item.Shop);
                switch (header)
                {
                    case "主图加水印":
                        item.DefaultSetting.MainFigureWatermark = true;
                        WatermarkTemplateDefaultBLL.EnsureInstance(item.Shop).DefaultWatermarkSetting(new WatermarkSettingDefault
                        {
                            WatermarkTemplateId = WatermarkTemplateBLL.SettingDefault?.WatermarkTemplateId ?? 0,
                            UpdateTime = DateTime.Now,
                            ShopId = item.Shop.ShopId,
                            MainFigureWatermark = true,
                            DescribeWatermark = WatermarkTemplateBLL.SettingDefault?.DescribeWatermark ?? false,
                            SKUWatermark = WatermarkTemplateBLL.SettingDefault?.SKUWatermark ?? false
                        });
                        break;

                    // The SKU and detail cases follow the same pattern as the main-image case,
                    // forcing SKUWatermark or DescribeWatermark to true instead.
                    case "SKU图加水印":
                        item.DefaultSetting.SKUWatermark = true;
                        WatermarkTemplateDefaultBLL.EnsureInstance(item.Shop).DefaultWatermarkSetting(new WatermarkSettingDefault
                        {
                            WatermarkTemplateId = WatermarkTemplateBLL.SettingDefault?.WatermarkTemplateId ?? 0,
                            UpdateTime = DateTime.Now,
                            ShopId = item.Shop.ShopId,
                            MainFigureWatermark = WatermarkTemplateBLL.SettingDefault?.MainFigureWatermark ?? false,
                            DescribeWatermark = WatermarkTemplateBLL.SettingDefault?.DescribeWatermark ?? false,
                            SKUWatermark = true
                        });
                        break;
                    case "详情图加水印":
                        item.DefaultSetting.DescribeWatermark = true;
                        WatermarkTemplateDefaultBLL.EnsureInstance(item.Shop).DefaultWatermarkSetting(new WatermarkSettingDefault
                        {
                            WatermarkTemplateId = WatermarkTemplateBLL.SettingDefault?.WatermarkTemplateId ?? 0,
                            UpdateTime = DateTime.Now,
                            ShopId = item.Shop.ShopId,
                            MainFigureWatermark = WatermarkTemplateBLL.SettingDefault?.MainFigureWatermark ?? false,
                            DescribeWatermark = true,
                            SKUWatermark = WatermarkTemplateBLL.SettingDefault?.SKUWatermark ?? false
                        });
                        break;
                }
            }
        }

        private void Add1_Click(object sender, RoutedEventArgs e)
        {
            // Opens the marketing watermark editor modally with a null argument; its dialog result
            // is not read and the template buttons are not rebuilt.
            AddMarketingWatermark water = new AddMarketingWatermark(null);
            water.ShowDialog();
        }
    }
}
