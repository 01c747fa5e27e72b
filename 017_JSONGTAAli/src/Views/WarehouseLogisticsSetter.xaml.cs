/*
 * Lets the user map warehouse orders to online logistics channels, either row by row (Manual) or
 * from a chosen channel list (Auto). The view model is built from the orders and the service ids
 * stored in a text file. It is the DataContext, and every handler reads and writes through it.
 * Long-running work goes through ThreadProxy, whose callbacks clear the wait state and close the
 * dialog on success. Settings are kept in three places: that id file, an InitializeMapping flag
 * file, and SettingBLL keys for the mapping mode and CloseOrder.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.Warehouse;
using JSON.Libraries.ExcelTemplate;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using System.Text;
using System.IO;
using System.CodeDom.Compiler;
using JSON.GTA.Controls;
using JSON.GTA.API.Contract;
using OnlineLogisticsService = JSON.GTA.Entity.Warehouse.OnlineLogisticsService;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// WarehouseLogisticsSetter.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseLogisticsSetter : BaseWindow
    {
        private WarehouseLogisticsSetterViewModelWarehouseOrder _viewModel;
        /// <summary>
        /// 数据文件
        /// </summary>
        private string _fileName = Path.Combine(Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "Setting", "OnlineLogisticsService.txt"));
        public WarehouseLogisticsSetter(JSON.GTA.Entity.Warehouse.WarehouseOrder[] datas)
        {
            this.InitializeComponent();
            // The stored service ids are handed to the view model once here. Hyperlink_Click
            // re-reads the file so its dialog reflects the latest saved ids.
            this.DataContext = _viewModel = new WarehouseLogisticsSetterViewModelWarehouseOrder(datas, AppUtility.ReadFileForTxt(_fileName));
            // Lists every MappingType value. Changing the selection runs cmbType_SelectionChanged,
            // which switches the panels and persists the mode.
            cmbType.ItemsSource = Enum.GetValues(typeof(MappingType));
        }
        //刷新
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the row's ShopAddress, so only that one address is
            // reloaded.
            var item = (e.Source as RefreshButton).Tag as ShopAddress;
            _viewModel.LoadShopAddress(new ShopAddress[] { item });
        }
        //刷新物流商
        private void LoadLogistics_Click(object sender, RoutedEventArgs e)
        {
            // The services are reloaded off the UI thread, and LoadDatasCallback receives the
            // result.
            ThreadProxy.Execute(_viewModel.RefreshLogisticsServices, _viewModel.LoadDatasCallback, null);
        }
        //保存
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Auto mode needs at least one channel. This is checked on the UI thread, so the
            // message appears without starting background work.
            if (_viewModel.SelectMappingType == MappingType.Auto)
            {
                if (_viewModel.Channels == null || !_viewModel.Channels.Any())
                {
                    MessageBoxHelper.ShowMessage("请选择要分配的渠道！");
                    return;
                }
            }
            // The wait state is set before the background save and cleared in defaultCallBack,
            // whatever the outcome.
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在保存数据...";
            ThreadProxy.Execute(save, defaultCallBack);
        }
        /// <summary>
        /// Runs on the ThreadProxy worker. Anything it throws comes back as result.Error in
        /// defaultCallBack, so the window stays open.
        /// </summary>
        private void save()
        {
            if (_viewModel.SelectMappingType == MappingType.Manual)
            {
                // Any map row with a non-blank Error blocks the save. For example, two bad rows
                // give one exception with two lines, and none of the three saves below run.
                var list = _viewModel.Maps.Where(m => !string.IsNullOrWhiteSpace(m.Error));
                if (list != null && list.Count() > 0)
                {
                    throw new Exception(string.Join(Environment.NewLine, list.Select(e => e.Error)));
                }
                _viewModel.Save();
                _viewModel.SaveMaps();
                _viewModel.SaveSetter();
            }
            else
            {
                // In Auto mode the mapping is produced by AutoMapping rather than by the Save,
                // SaveMaps and SaveSetter sequence.
                _viewModel.AutoMapping();
            }
        }

        private void defaultCallBack(ThreadProxyCallbackResult result)
        {
            // The wait state is cleared before the error check, so a failed save does not leave
            // the window blocked.
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // Setting DialogResult closes the modal window and reports success to the caller.
            this.DialogResult = true;
        }
        //取消
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        //设置线上物流仓库显示/隐藏
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var list = _viewModel.LogisiticsServices;
            if (list != null)
            {
                var hideDatas = AppUtility.ReadFileForTxt(_fileName);
                // When the file lists ids, only services with those ids are preselected; when it
                // is missing or empty, every service is. For example, ids A and B against services
                // A, B and C preselect A and B.
                var hideServices = hideDatas != null && hideDatas.Length > 0 ? list.Where(m => hideDatas.Contains(m.LogisticsServiceId)).ToList()
                        : list.ToList();

                var newservices = ShowHideConfig.ShowDialog<OnlineLogisticsService>("显示或隐藏线上物流仓库",
                    list, new ObservableCollection<OnlineLogisticsService>(hideServices), Window.GetWindow(this), true);
                // Nothing changes when the dialog returns null.
                if (newservices != null)
                {
                    // The chosen ids overwrite the file. Each map row then gets its own new
                    // collection of the chosen services, ordered by Warehouse.
                    AppUtility.SaveFileForTxt(_fileName, newservices.Select(m => m.LogisticsServiceId).ToArray());

                    foreach (var item in _viewModel.Maps)
                    {
                        item.OnlineLogistics = new ObservableCollection<OnlineLogisticsService>(
                            newservices.OrderBy(o => o.Warehouse));
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有数据!");
            }
        }

        #region 初始化配置

        /// <summary>
        /// 获取配置
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="format">扩展名</param>
        /// <returns>文件所在具体路径</returns>
        private string GetDatasFile(string fileName, string format)
        {
            // Creates the settings folder if needed, then builds the file path. For example,
            // ("InitializeMapping", "txt") gives SettingsPath\InitializeMapping.txt.
            var path = AppUtility.SettingsPath;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, fileName + "." + format);
        }
        /// <summary>
        /// 获取是否显示指定物流信息弹框
        /// </summary>
        /// <returns></returns>
        public bool GetConfigDatas()
        {
            var isDefaultShow = false;
            // A missing file means show by default (true). An existing file whose text does not
            // parse as a bool leaves the result false.
            if (File.Exists(GetDatasFile("InitializeMapping", "txt")))
            {
                bool.TryParse(File.ReadAllText(GetDatasFile("InitializeMapping", "txt"), Encoding.UTF8), out isDefaultShow);
            }
            else
            {
                isDefaultShow = true;
            }
            return isDefaultShow;
        }

        /// <summary>
        /// 设置记录
        /// </summary>
        /// <param name="isShow"></param>
        public void SaveInitializeMapping(bool isShow)
        {
            try
            {
                // Overwrites the file (append is false) with the bool's text. Any exception is
                // swallowed, so a failed write keeps the previous value.
                using (StreamWriter stream = new StreamWriter(GetDatasFile("InitializeMapping", "txt"), false, Encoding.UTF8))
                {
                    stream.WriteLine(isShow);
                    stream.Close();
                }
            }
            catch { }
        }

        #endregion

        private void CheckBox_DefaultShow(object sender, RoutedEventArgs e)
        {
            // Checking the box records that the prompt should show.
            SaveInitializeMapping(true);
        }

        private void CheckBox_DefaultHide(object sender, RoutedEventArgs e)
        {
            // Unchecking records that it should stay hidden.
            SaveInitializeMapping(false);
        }

        private void cmbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cb = (System.Windows.Controls.ComboBox)sender;
            // The cast relies on the ComboBox holding only MappingType values, as set in the
            // constructor.
            MappingType type = (MappingType)cb.SelectedItem;

            // Manual shows the mapping grid and hides every Auto-only control, including the
            // no-channel panel.
            if (type == MappingType.Manual)
            {
                txtMapping.Text = "渠道对应：";
                manualMapping.Visibility = Visibility.Visible;
                autoMapping.Visibility = Visibility.Collapsed;
                txtAdd.Visibility = Visibility.Collapsed;
                txtHint.Visibility = Visibility.Collapsed;
                spNotChannel.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtMapping.Text = "可选渠道：";
                // In Auto mode the no-channel panel is only ever made visible here;
                // setSpNotChannelVisibility hides it again once channels exist.
                if (_viewModel.Channels == null || !_viewModel.Channels.Any())
                {
                    spNotChannel.Visibility = Visibility.Visible;
                }
                manualMapping.Visibility = Visibility.Collapsed;
                autoMapping.Visibility = Visibility.Visible;
                txtAdd.Visibility = Visibility.Visible;
                txtHint.Visibility = Visibility.Visible;
            }

            // The chosen mode is saved under ChannelMappingM on a background thread, with no
            // callback.
            ThreadProxy.Execute(() =>
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.ChannelMappingM, type.ToString());
            }, null);

        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The current channels are passed in so they can be preselected; null is passed when
            // there are none.
            var r = new WarehouseOrderFilterDialog(BasicDataBLL.OnlineLogistics, false, false, _viewModel.Channels == null ? null : _viewModel.Channels.ToList());
            if (r.ShowDialog() == true)
            {
                var r_list = r.SelectedItems.ToList();
                // An empty selection leaves the channels untouched. Otherwise the list is replaced
                // entirely by the selected ids, saved, and the panel refreshed.
                if (r_list.Count() > 0)
                {
                    _viewModel.Channels = new ObservableCollection<string>(r_list.Select(t => t.LogisticsServiceId));
                    //保存
                    _viewModel.SaveChannel();
                    setSpNotChannelVisibility();
                }
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var obj = (System.Windows.Documents.Hyperlink)sender;

            // The hyperlink's Tag holds the channel id string to remove. The shortened list is
            // then saved and the panel updated.
            _viewModel.Channels.RemoveForThread(obj.Tag.ToString());
            //保存
            _viewModel.SaveChannel();
            setSpNotChannelVisibility();
        }

        private void setSpNotChannelVisibility()
        {
            // The panel is visible exactly when the channel list is null or empty.
            if (_viewModel.Channels != null && _viewModel.Channels.Any())
            {
                spNotChannel.Visibility = Visibility.Collapsed;
            }
            else
            {
                spNotChannel.Visibility = Visibility.Visible;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The stored CloseOrder value is the opposite of the box: checked saves "false",
            // unchecked saves "true".
            if ((sender as CheckBox).IsChecked == true)
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.CloseOrder, "false");
            }
            else
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.CloseOrder, "true");
            }
        }

    }
}
