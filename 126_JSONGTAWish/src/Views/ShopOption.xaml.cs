/*
 * Edits one shop's nickname and its Wish ShopSetting through a private view model that serves as
 * the window's DataContext. The constructor copies the current nickname and setting into the view
 * model. Save_Click runs ViewModel.Save on a BackgroundWorker, and the window closes with a true
 * result only when the save raised no error and the window is still visible. The nickname is
 * checked through IDataErrorInfo for the bound fields, and Save checks the same rule again before
 * writing, so an invalid nickname stops the save before any setting is stored.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 网店设置：别名，以及 Wish 的网店设置（ShopSetting：订单默认载入范围、默认报关信息、可合并订单标记）
    /// </summary>
    public partial class ShopOption : BaseWindow
    {
        private readonly ViewModel _viewModel;

        private class ViewModel : IDataErrorInfo, INotifyPropertyChanged
        {
            private readonly OnlineShop _currentShop;

            public ViewModel(OnlineShop shop)
            {
                if (shop == null) throw new ArgumentNullException("shop");
                _currentShop = shop;
                DisplayShopName = shop.Nickname;
                // A shop whose Setting is null or not a Wish ShopSetting falls back to a new
                // ShopSetting, so that type's defaults fill the fields.
                ShopSetting setting = shop.Setting as ShopSetting ?? new ShopSetting();
                // Takes the load item whose value and unit both match the stored setting. If none
                // matches, the first item is used, so LoadItem is null only when
                // DateTimeSpan.OrderItems is empty.
                LoadItem = LoadItems.FirstOrDefault(i => i.Value == setting.OrderDefaultLoadValue && i.Unit == setting.OrderDefaultLoadUnit) ?? LoadItems.FirstOrDefault();
                IsLocalDeclare = setting.DeclareSetting == DefaultDeclare.Local;
                IsMergeableMark = setting.IsMergeableMark;
            }

            public string DisplayShopName { get; set; }

            public ObservableCollection<DateTimeSpan> LoadItems
            {
                get { return DateTimeSpan.OrderItems; }
            }

            public DateTimeSpan LoadItem { get; set; }

            public bool IsLocalDeclare { get; set; }

            /// <summary>
            /// Mirrors IsLocalDeclare so that two exclusive options can bind to one stored flag,
            /// and setting either one flips the other.
            /// </summary>
            public bool IsDeliveryDeclare
            {
                get { return !IsLocalDeclare; }
                set { IsLocalDeclare = !value; }
            }

            public bool IsMergeableMark { get; set; }

            internal void OpenShopDataPath()
            {
                ProcessHelper.OpenDirectory(_currentShop.GetShopDBPath(true));
            }

            /// <summary>
            /// 在后台线程执行：失败时抛出，由界面提示
            /// </summary>
            internal void Save()
            {
                var bll = new AccountBLL();
                // The nickname is validated and written only when it differs from the shop's
                // current one, so an unchanged name skips the duplicate lookup and the update.
                if (DisplayShopName != _currentShop.Nickname)
                {
                    string error = this["DisplayShopName"];
                    if (!string.IsNullOrEmpty(error)) throw new Exception(error);
                    if (!bll.UpdateShopForNickname(_currentShop, DisplayShopName)) throw new Exception("更新网店别名失败！");
                }
                // Built fresh from the view model rather than edited in place. With no load item
                // it falls back to a value of 1 and a unit of Month.
                ShopSetting setting = new ShopSetting
                {
                    DeclareSetting = IsLocalDeclare ? DefaultDeclare.Local : DefaultDeclare.Delivery,
                    IsMergeableMark = IsMergeableMark,
                    OrderDefaultLoadValue = LoadItem != null ? LoadItem.Value : 1,
                    OrderDefaultLoadUnit = LoadItem != null ? LoadItem.Unit : DateTimeUnit.Month
                };
                if (!bll.UpdateShopForSetting(_currentShop, setting)) throw new Exception("保存网店设置失败！");
                // The shop's in-memory Setting is replaced only after the store call succeeded, so
                // a failed save leaves the old setting in place.
                _currentShop.Setting = setting;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string Error
            {
                // Reports only the nickname rule, because it is the only validated field.
                get { return this["DisplayShopName"]; }
            }

            public string this[string columnName]
            {
                get
                {
                    if (columnName == "DisplayShopName")
                    {
                        if (string.IsNullOrWhiteSpace(DisplayShopName)) return "网店别名不能为空";
                        if (DisplayShopName.Length > 50) return "网店别名不能超过50个字符";
                        // The duplicate lookup runs only for a changed name, so keeping the shop's
                        // own nickname never counts as taken.
                        if (DisplayShopName != _currentShop.Nickname && new AccountBLL().ExistForShopNickname(_currentShop, DisplayShopName)) return "网店别名已存在";
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Only the public constructor calls this one, to run InitializeComponent before the view
        /// model is set.
        /// </summary>
        private ShopOption() { InitializeComponent(); }

        public ShopOption(OnlineShop shop)
            : this()
        {
            _viewModel = new ViewModel(shop);
            this.Title = string.Format("网店设置 - {0}", shop.Nickname);
            this.DataContext = _viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var worker = new BackgroundWorker();
            // Save signals failure by throwing. BackgroundWorker catches the exception and passes
            // it to RunWorkerCompleted as a.Error.
            worker.DoWork += (s, a) => _viewModel.Save();
            worker.RunWorkerCompleted += (s, a) =>
            {
                worker.Dispose();
                // On failure the message is shown and the window stays open. The IsVisible check
                // keeps DialogResult from being set on a window that was closed while the save
                // ran.
                if (a.Error != null)
                    MessageBoxHelper.ShowMessage(a.Error.Message);
                else if (IsVisible)
                    DialogResult = true;
            };
            worker.RunWorkerAsync();
        }

        private void OpenShopDataPath_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenShopDataPath();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
