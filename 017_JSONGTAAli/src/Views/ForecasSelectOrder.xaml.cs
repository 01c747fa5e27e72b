/*
 * Shows Ali order packets that can be forecast, lets the user pick a target logistics company and
 * an authorized account, and submits forecast records one at a time. The window builds a
 * ForecasViewModel from the orders, and its constructor runs Init through ThreadProxy. Init turns
 * packets that have a tracking number and a channel into AliForecasRecord items in Datas. Picking
 * a company reloads Accounts, and the indexer reports a missing company or account. CheckIsError
 * blocks submission while Error is non-blank, and both submit buttons pass a record list to Submit
 * through ThreadProxy, with IsWaiting and WaitMessage driving the busy display until the callback
 * clears them.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.API.Contract.Entity;
using Willv.Logistics.Sdk.Enums;
using LogisticsBLL = JSON.GTA.LogisticsNew.BLL.LogisticsBLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ForecasSelectOrder.xaml 的交互逻辑
    /// </summary>
    public partial class ForecasSelectOrder : BaseWindow
    {
        private ForecasViewModel viewModel;
        public ForecasSelectOrder(AliOrder[] orders)
        {
            InitializeComponent();
            DataContext = viewModel = new ForecasViewModel(orders);
        }

        void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The same handler selects or clears every row; IsChecked is nullable, so only true
            // selects, while false or null unselects all.
            bool? IsSelect = (sender as System.Windows.Controls.CheckBox).IsChecked;
            if (IsSelect == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// Returns true when at least one row is selected; otherwise it shows a prompt and returns
        /// false so the caller stops.
        /// </summary>
        public bool CheckIsSelect()
        {
            if (listView.SelectedItems.Count > 0)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage("请选择要操作的数据！");
            return false;
        }

        public List<AliForecasRecord> ForecasRecords
        {
            get
            {
                // Builds a new list from the current selection on each read, casting each selected
                // row to AliForecasRecord; the cast throws InvalidCastException if a row is of
                // another type.
                return (from AliForecasRecord r in listView.SelectedItems
                        select r).ToList();
            }
        }

        /// <summary>
        /// Returns true, meaning no error, when the view model's Error text is empty or whitespace;
        /// otherwise it shows that text and returns false.
        /// </summary>
        public bool CheckIsError()
        {
            if (string.IsNullOrWhiteSpace(viewModel.Error))
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(viewModel.Error);
            return false;
        }

        private void ForecasSelect_Click(object sender, RoutedEventArgs e)
        {
            // Selection is checked first, and because && short-circuits, the error check and its
            // message run only when rows are selected.
            if (CheckIsSelect() && CheckIsError())
            {
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在提交预报，请稍后...";
                // Submit runs with the selected records as its argument; the callback resets the
                // busy state before reporting any error, so the window leaves the waiting state
                // even when submission fails.
                ThreadProxy.Execute<List<AliForecasRecord>>(viewModel.Submit, ForecasRecords, (result) =>
                {
                    viewModel.IsWaiting = false;
                    viewModel.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
            }
        }

        void ForecasAll_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsError())
            {
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在提交预报，请稍后...";
                // Unlike the selected-rows button, this submits every record in Datas and needs no
                // selection, only a valid company and account.
                ThreadProxy.Execute<List<AliForecasRecord>>(viewModel.Submit, viewModel.Datas, (result) =>
                {
                    viewModel.IsWaiting = false;
                    viewModel.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
            }
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }

    public class ForecasViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region PropertyChanged
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        private List<AliForecasRecord> _datas = null;
        public List<AliForecasRecord> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }

        /// <summary>
        /// Read from a new LogisticsBLL.CreateInstance() call on each access; Submit uses it to map
        /// SelectCompany to a company name.
        /// </summary>
        public Dictionary<LogisticsCompanyEnum, string> ForecastCompanys
        {
            get
            {
                return JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().ForecastCompanys;
            }
        }

        private LogisticsCompanyEnum _selectCompany;
        public LogisticsCompanyEnum SelectCompany
        {
            get { return _selectCompany; }
            set
            {
                if (_selectCompany != value)
                {
                    _selectCompany = value;
                    OnPropertyChanged("SelectCompany");
                    // Changing the company reloads the account list for it, while Unknown clears
                    // Accounts, so the account choices follow the current company.
                    if (value != LogisticsCompanyEnum.Unknown)
                    {
                        GetAccounts();
                    }
                    else
                    {
                        Accounts = null;
                    }
                }
            }
        }

        private ReadOnlyCollection<LogisticsCompanyAccount> _accounts;

        public ReadOnlyCollection<LogisticsCompanyAccount> Accounts
        {
            get { return _accounts; }
            set
            {
                if (_accounts != value)
                {
                    _accounts = value;
                    OnPropertyChanged("Accounts");
                }
            }
        }

        private LogisticsCompanyAccount _selectAccount;

        public LogisticsCompanyAccount SelectAccount
        {
            get { return _selectAccount; }
            set
            {
                if (_selectAccount != value)
                {
                    _selectAccount = value;
                    OnPropertyChanged("SelectAccount");
                }
            }
        }

        /// <summary>
        /// Starts in the waiting state and loads records through ThreadProxy; Datas is assigned
        /// only at the end of Init, so it stays null until loading ends.
        /// </summary>
        public ForecasViewModel(AliOrder[] orders)
        {
            IsWaiting = true;
            WaitMessage = "正在加载数据，请稍后...";
            ThreadProxy.Execute(() => { this.Init(orders); }, (result) =>
            {
                IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            });
        }

        /// <summary>
        /// Counts every packet of every order. A packet becomes a NotForecas record only when it
        /// has a non-blank tracking number and channel and its tracking number does not contain
        /// "获取". OrderId joins the packet's ContainOrders keys with commas, and the packet itself
        /// is kept so Submit can pass it on.
        /// </summary>
        private void Init(AliOrder[] orders)
        {
            List<AliForecasRecord> aliFs = new List<AliForecasRecord>();
            int totalCount = 0;
            int hasTrackCount = 0;
            int noTrackCount = 0;
            string msg;
            foreach (var item in orders)
            {
                foreach (var packet in item.OrderPacketInfoList)
                {
                    totalCount++;
                    if (string.IsNullOrWhiteSpace(packet.TrackingNumber) || string.IsNullOrWhiteSpace(packet.SmtOnlineDeliverChannel) || packet.TrackingNumber.Contains("获取"))
                    {
                        noTrackCount++;
                    }
                    else
                    {
                        hasTrackCount++;
                        aliFs.Add(new AliForecasRecord()
                        {
                            ForecasStatus = ForecasStatusEnum.NotForecas,
                            OrderId = string.Join(",", packet.ContainOrders.Keys),
                            PacketId = packet.PackageCode,
                            ShopId = item.CurrentShop.ShopId,
                            SourceLogisticsServiceName = packet.SmtOnlineDeliverChannel,
                            TargeCountry = item.CountryCode,
                            Tracking = packet.TrackingNumber,
                            OrderPacket = packet,
                        });
                    }
                }
            }
            // Example: 5 packets with 2 lacking tracking gives 共5个包裹，有3个包裹可提交预报，2个包裹不可提交 followed
            // by the hint text; when no packet is skipped, no dialog appears.
            if (noTrackCount > 0)
            {
                msg = ",请检查包裹是否是使用优选提交和正确填写追踪号";
                MessageBoxHelper.Confirm(string.Format("共{0}个包裹，有{1}个包裹可提交预报，{2}个包裹不可提交{3}", totalCount, hasTrackCount, noTrackCount, msg));
            }
            Datas = aliFs;
        }

        private void GetAccounts()
        {
            // Matches accounts whose LogisticsCompanyId equals the enum's integer value; when none
            // match, Accounts becomes null rather than an empty collection.
            var accounts = LogisticsBLL.CreateInstance().Accounts.Where(s => s.LogisticsCompanyId == (int)SelectCompany);
            if (accounts != null && accounts.Any())
            {
                Accounts = new ReadOnlyCollection<LogisticsCompanyAccount>(accounts.ToArray());
            }
            else
            {
                Accounts = null;
            }
        }

        /// <summary>
        /// Submits records one at a time with SubmitOne, stamping each with the chosen company
        /// name, the company code (the enum name) and the account SeqId. Indexing ForecastCompanys
        /// throws KeyNotFoundException if SelectCompany is not a key, and SelectAccount must be
        /// non-null, which the buttons check through Error before calling this.
        /// </summary>
        public void Submit(List<AliForecasRecord> aliForecas)
        {
            var ofBLL = JSON.GTA.Ali.BLL.OrderForecasBLL.CreateInstance();
            int count = aliForecas.Count;
            int i = 0;
            foreach (var item in aliForecas)
            {
                // The counter is read before it is incremented, so with 3 records the message
                // shows 0/3, 1/3, then 2/3.
                WaitMessage = string.Format("正在提交预报，请稍后...{0}/{1}", i++, count);
                item.TargeLogisticsComplany = ForecastCompanys[SelectCompany];
                item.TargeLogisticsComplanyCode = SelectCompany.ToString();
                item.LogisticsAccountId = SelectAccount.SeqId;
                ofBLL.SubmitOne(item, item.OrderPacket);
            }
        }
        /// <summary>
        /// Combined validation text taken through IDataErrorInfo; CheckIsError treats blank as
        /// valid.
        /// </summary>
        public string Error
        {
            get
            {
                return (this as IDataErrorInfo).GetError();
            }
        }
        /// <summary>
        /// Per-property validation for WPF binding: returns a message for a missing account or an
        /// Unknown company, and an empty string for any other property or when the value is set.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectAccount":
                        if (SelectAccount == null)
                        {
                            return "请选择一个物流授权账号提交";
                        }
                        break;
                    case "SelectCompany":
                        if (this.SelectCompany == LogisticsCompanyEnum.Unknown)
                        {
                            return "请选择一个要预报的物流公司！";
                        }
                        break;
                }
                return string.Empty;
            }
        }
    }
}
