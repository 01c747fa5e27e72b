/*
 * A dialog that counts orders for each online shop in the background, shows the counts, lets the
 * user drop shops from the list, and hands the remaining shops back to the caller. The view model
 * constructor starts GetCount through ThreadProxy with the given time and shops. GetCount adds one
 * entry to Datas per shop, made of the shop and its order count as text, and CallbackResult then
 * clears the waiting flag. Shops reads the surviving entries back out of Datas. A boolean setting
 * stored under FileName is read by GetSetting and written whenever IsShow changes.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.BLL;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Hyperlink = System.Windows.Documents.Hyperlink;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;

namespace JSON.GTA.Ali.Views
{
    using DALFactory = JSON.GTA.Ali.DAL.DALFactory;

    public partial class SeparateCount : BaseWindow
    {
        #region 构造函数

        private const string FileName = "SeparateCountSetting.txt";

        private SeparateCountViewModel _viewModel;

        public SeparateCount(DateTime? time, params OnlineShop[] shops)
        {
            this.InitializeComponent();

            this.DataContext = this._viewModel = new SeparateCountViewModel(time, shops);
        }

        #endregion

        #region 静态方法

        /// <summary>
        /// Returns true if reading or converting the stored setting throws.
        /// </summary>
        public static bool GetSetting()
        {
            try
            {
                return AppUtility.ReadForSetting(SeparateCount.FileName).ToBoolean(true);
            }
            catch
            {
                return true;
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Follows the current order of Datas. It holds only shops whose count loaded and which the
        /// user has not removed. If read before the background work ends, it holds only the shops
        /// counted so far.
        /// </summary>
        public OnlineShop[] Shops
        {
            get
            {
                return this._viewModel.Datas.Select(d => d.Key).ToArray();
            }
        }

        #endregion

        #region 事件处理
  
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// The hyperlink's Tag carries the shop, and every entry with the same ShopId is removed.
        /// Any exception, such as a sender that is not a Hyperlink, is swallowed, so the click then
        /// does nothing.
        /// </summary>
        private void CopyOrderIds_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink link = sender as Hyperlink;
                OnlineShop shop = link.Tag as OnlineShop;

                this._viewModel.Datas.RemoveAllForThread((KeyValuePair<OnlineShop, string> d) => d.Key.ShopId == shop.ShopId);              
            }
            catch
            {
            }
        }


        #endregion

        #region 类

        private class SeparateCountViewModel : INotifyPropertyChanged
        {
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Created by the field initializer before the constructor starts the background work,
            /// so GetCount always has a collection to add to.
            /// </summary>
            private ObservableCollection<KeyValuePair<OnlineShop, string>> _datas = new ObservableCollection<KeyValuePair<OnlineShop, string>>();
            public SeparateCountViewModel(DateTime? time, params OnlineShop[] shops)
            {
                // Set before the work starts. CallbackResult resets it when the work ends.
                this.IsWaiting = true;
                this.IsShow = !GetSetting();

                ThreadProxy.Execute<DateTime?, OnlineShop[]>(this.GetCount, time, shops, this.CallbackResult, null);
            }

            public DateTime? Time { get; set; }

            public ObservableCollection<KeyValuePair<OnlineShop, string>> Datas
            {
                get
                {
                    return this._datas;
                }
                set
                {
                    if (this._datas != value)
                    {
                        this._datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }

            private string _waiting = "数据加载中...";

            /// <summary>
            /// Runs off the UI thread. For each shop it queries orders with all marks, all
            /// logistics, the time and the archive flag, and stores the list's Count as text. A
            /// shop whose query throws is skipped silently, so Datas can end up with fewer entries
            /// than there are shops. The archive setting is re-read for every shop.
            /// </summary>
            private void GetCount(DateTime? time, params OnlineShop[] shops)
            {
                foreach (OnlineShop shop in shops)
                {
                    try
                    {
                        this.Datas.AddForThread(new KeyValuePair<OnlineShop, string>(shop, DALFactory.EnsureInstance.CreateMSOrderDAL().GetOrderList(shop, MarkBLL.Instance.Items.ToArray(), LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), time, this.GetIsArchiveEndOrder()).Count.ToString()));
                    }
                    catch
                    {
                    }
                }
            }

            /// <summary>
            /// The result argument is not inspected, so the flag clears the same way whatever e
            /// holds.
            /// </summary>
            private void CallbackResult(ThreadProxyCallbackResult e)
            {
                this.IsWaiting = false;
            }


            /// <summary>
            /// An unreadable setting, or one whose read throws, counts as false.
            /// </summary>
            public bool GetIsArchiveEndOrder()
            {
                try
                {
                    return AppUtility.ReadForSetting("IsArchiveEndOrder").ToBoolean(false);
                }
                catch
                {
                    return false;
                }
            }

            private bool _isWaiting = false;

            public bool IsWaiting
            {
                get
                {
                    return this._isWaiting;
                }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            public string Waiting
            {
                get
                {
                    return this._waiting;
                }
                set
                {
                    if (this._waiting != value)
                    {
                        this._waiting = value;
                        this.OnPropertyChanged("Waiting");
                    }
                }
            }

            private bool _isShow = false;
            public bool IsShow
            {
                get
                {
                    return this._isShow;
                }
                set
                {
                    if (this._isShow != value)
                    {
                        this._isShow = value;
                        this.OnPropertyChanged("IsShow");

                        // Only a real change is saved, so setting the same value writes nothing.
                        this.SaveSetting();
                    }
                }
            }

            /// <summary>
            /// Write failures are swallowed, so the stored setting may stay as it was.
            /// </summary>
            private void SaveSetting()
            {
                try
                {
                    AppUtility.SaveForSetting(SeparateCount.FileName, this.IsShow.ToString());
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
