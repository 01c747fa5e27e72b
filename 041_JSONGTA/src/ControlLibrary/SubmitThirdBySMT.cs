/*
 * Lists logistics orders in a window and submits them to a third-party logistics company. On load,
 * it reads a channel XML file on a background thread through ThreadProxy and maps each order's SMT
 * online channel code to a ThirdChannel. Channel names that contain "/" are narrowed to one piece
 * by MappingWays, and then the orders are bound to the view model. The submit buttons run
 * ViewModel.Submits on a worker, and the shared callback offers to drop orders flagged as
 * submitted. Emptying the list sets DialogResult to true, which is the only way the static
 * ShowDialog returns true.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.Logistics;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;
    using System.Text.RegularExpressions;
    /// <summary>
    /// SubmitThirdBySmt.xaml 的交互逻辑
    /// </summary>
    public partial class SubmitThirdBySmt : BaseWindow
    {
        #region 变量区域
        /// <summary>
        /// Shared between code-behind and XAML as the DataContext; its IsWaitting and WaitMessage
        /// drive the busy indicator.
        /// </summary>
        private ViewModel _viewModel;
        private LogisticsCompany _company;
        /// <summary>
        /// Orders passed in by the caller; ThirdChannel is written onto these same objects during
        /// loading and mapping.
        /// </summary>
        private ReadOnlyCollection<LogisticsOrder2> _datas;
        #endregion
        #region 变量属性获取路径
        /// <summary>
        /// LogisticsChannel格式化字符串
        /// </summary>
        private string LogisticsChannelUrlFormat = "{0}Data/Channel/OnlineDelivery/{1}channel.xml";
        /// <summary>
        /// 物流渠道路径 Link
        /// </summary>
        private string LogisticsChannelUrl = string.Empty;
        #endregion

        public SubmitThirdBySmt(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, ILogistics4 logistics4, LogisticsCompany company)
        {
            this.InitializeComponent();
            // Must be set before Loaded fires, because GetChannelDic reads this field. For
            // example, a company whose ToString is "Abc" gives
            // "{api}Data/Channel/OnlineDelivery/abcchannel.xml".
            LogisticsChannelUrl = string.Format(LogisticsChannelUrlFormat, WebUtility.GetApiUri(), company.ToString().ToLower());
            this.Title = string.Format("线上发货订单提交到{0}", company.GetDisplayName());
            _datas = datas;
            _company = company;
            this.DataContext = _viewModel = new ViewModel(this, type, logistics4, company);
            this.Loaded += SubmitThirdBySmt_Loaded;
        }
        /// <summary>
        /// 窗口加载时、获取物流渠道信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitThirdBySmt_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaitting = true;
            _viewModel.WaitMessage = "正在获取渠道信息……";
            // GetChannelDic runs off the UI thread, and GetChannelDicCallback receives either the
            // dictionary or the error.
            ThreadProxy.Execute<LogisticsCompany, Dictionary<string, ThirdChannel>>((Func<LogisticsCompany, Dictionary<string, ThirdChannel>>)GetChannelDic, _company, GetChannelDicCallback);
        }

        /// <summary>
        /// Turns off the busy state first, so an error still leaves the window usable but with no
        /// rows bound.
        /// </summary>
        private void GetChannelDicCallback(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsWaitting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
            }
            else
            {
                var channelDic = obj.Result as Dictionary<String, ThirdChannel>;
                foreach (var item in _datas)
                {
                    // Orders whose code is absent from the file keep whatever ThirdChannel they
                    // already had.
                    if (channelDic.ContainsKey(item.SmtOnlineWay.ChannelCode))
                    {
                        item.ThirdChannel = channelDic[item.SmtOnlineWay.ChannelCode];
                    }
                }
                // Only combined channels such as "A/B" need mapping; single-name channels are used
                // as read from the file.
                var code = new ObservableCollection<LogisticsOrder2>(_datas.Where(t => t.ThirdChannel != null && t.ThirdChannel.ChannelName.Contains("/")));
                if (code != null && code.Count != 0)
                {
                    MappingWays(code);
                }
                
                // A new collection is assigned, so the Datas setter raises the change notification
                // and the list view rebinds.
                _viewModel.Datas = new ObservableCollection<LogisticsOrder2>(_datas);
            }
        }

        #region 物流渠道映射
        /// <summary>
        /// 物流渠道映射
        /// </summary>
        /// <param name="data"></param>
        public void MappingWays(ObservableCollection<LogisticsOrder2> data)
        {
            #region 原始物流渠道数据
            // Each combined name and code are split in step, pairing piece i of the name with
            // piece i of the code. For example, name "A/B" with code "a1/b1" yields (A,a1) and
            // (B,b1). Pieces from every order are appended in order, and duplicates are kept.
            List<ThirdChannel> OrcWays = new List<ThirdChannel>();
            foreach (var item in data)
            {
                // Names and codes are expected to contain the same number of "/" pieces, because
                // the loop indexes both with the name's count.
                var NewWay = item.ThirdChannel.ChannelName.Split('/');
                var NewCode = item.ThirdChannel.ChannelCode.Split('/');
                for (var i = 0; i < NewWay.Length; i++)
                {
                    OrcWays.Add(new ThirdChannel { ChannelName = NewWay[i], ChannelCode = NewCode[i] });
                }
            }
            #endregion

            #region 渠道对应信息处理
            // Distinct combined names and distinct split names are handed to
            // LogisticsHelper.Mapping with the shop type fixed to Ali. The loop below indexes the
            // returned result by combined name and compares each value to a split piece name.
            var result = new LogisticsHelper().Mapping(ShopType.Ali, _company,
                                                        data.Select(s => s.ThirdChannel.ChannelName).ToArray().Distinct().ToArray(),
                                                        OrcWays.Select(c => c.ChannelName).ToArray().Distinct().ToArray(), true);
            #endregion

            #region 订单物流渠道信息重新赋值(线上物流名称)
            // Each order gets the first split piece whose name equals its mapped name; if none
            // matches, ThirdChannel becomes null, and Submits then reports that no online
            // warehouse exists.
            if (result != null)
            {
                foreach (var item in data)
                {
                    //item.ThirdChannel 为订单物流渠道信息
                    //OrcWays 为现有物流渠道信息
                    item.ThirdChannel = OrcWays.FirstOrDefault(p => p.ChannelName == result[item.ThirdChannel.ChannelName]);
                }
            }
            else
            {
                foreach (var item in data)
                {
                    // Picks the first piece, in OrcWays order, whose name occurs inside the
                    // order's combined name. For "A/B" this is "A" unless an earlier order
                    // contributed a piece that is also contained in "A/B".
                    item.ThirdChannel = OrcWays.FirstOrDefault(p => item.ThirdChannel.ChannelName.Contains(p.ChannelName));//整理物流渠道数据，过滤出真正线上应使用的物流渠道
                }
            }
            #endregion
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 获取smt渠道与第三方物流渠道对应关系
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, ThirdChannel> GetChannelDic(LogisticsCompany company)
        {
            // Keys are SMT channel codes read from Channels/Channel nodes; when a code repeats in
            // the file, the first node wins and later ones are skipped.
            Dictionary<string, ThirdChannel> dic = new Dictionary<string, ThirdChannel>();
            try
            {
                var doc = WebUtility.LoadXml(LogisticsChannelUrl);
                foreach (XmlNode node in doc.SelectNodes("Channels/Channel"))
                {
                    var smtChannelCode = node.GetAttributeValue("SmtChannelCode");
                    var channelCode = node.GetAttributeValue("ThirdChannelCode");
                    var channelName = node.GetAttributeValue("ThirdChannelName");
                    if (!dic.ContainsKey(smtChannelCode))
                    {
                        dic.Add(smtChannelCode,
                            new ThirdChannel()
                            {
                                ChannelCode = channelCode,
                                ChannelName = channelName
                            });
                    }
                }
                return dic;
            }
            catch (Exception e)
            {
                // The error is rethrown with only its message, and GetChannelDicCallback shows
                // that message.
                throw new Exception(e.Message);
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 提交订单方法
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="type"></param>
        /// <param name="logistics4"></param>
        /// <param name="company"></param>
        /// <returns></returns>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, ILogistics4 logistics4, LogisticsCompany company)
        {
            // Called from another thread, the method re-invokes itself through the Dispatcher, so
            // the window is always created and shown on the UI thread.
            if (Application.Current.IsUIThread())
            {
                var windows = new SubmitThirdBySmt(datas, type, logistics4, company);
                var result = windows.ShowDialog();
                return result == true;
            }
            else
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, ILogistics4, LogisticsCompany, bool>(ShowDialog), datas, type, logistics4, company);
            }
        }
        #endregion

        #region viewmodel
        /// <summary>
        /// Holds the bound rows and busy state, and performs submission and account setup through
        /// ILogistics4.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            private SubmitThirdBySmt submitThirdBySmt;
            ShopType _type;
            ILogistics4 _logistics4;
            LogisticsCompany _company;
            ObservableCollection<LogisticsOrder2> _datas;
            #region 公共属性

            public ViewModel(SubmitThirdBySmt submitThirdBySmt, ShopType type, ILogistics4 logistics4, LogisticsCompany company)
            {
                this.submitThirdBySmt = submitThirdBySmt;
                _type = type;
                _logistics4 = logistics4;
                _company = company;
                ThirdLogisticsWay = string.Format("{0}渠道", _company.GetDisplayName());
            }

            public ObservableCollection<LogisticsOrder2> Datas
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

            #endregion
            #region 公共方法
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion

            bool _isWaitting;
            public bool IsWaitting
            {
                get { return _isWaitting; }
                set
                {
                    if (_isWaitting != value)
                    {
                        _isWaitting = value;
                        OnPropertyChanged("IsWaitting");
                    }

                }
            }

            string _waitMessage;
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
            string _thirdLogisticsWay;
            public string ThirdLogisticsWay
            {
                get { return _thirdLogisticsWay; }
                set
                {
                    if (_thirdLogisticsWay != value)
                    {
                        _thirdLogisticsWay = value;
                        OnPropertyChanged("ThirdLogisticsWay");
                    }

                }
            }

            /// <summary>
            /// Runs on a ThreadProxy worker. Problems are recorded in order.Message instead of
            /// being thrown, so one bad order does not stop the rest. A tracking number must
            /// consist only of ASCII letters and digits: "AB12" passes, while "AB-12" or an empty
            /// value is rejected.
            /// </summary>
            public void Submits(LogisticsOrder2[] orders)
            {
                if (_logistics4.ValidationLogin())
                {
                    foreach (LogisticsOrder2 order in orders)
                    {
                        if (order.ThirdChannel == null || string.IsNullOrWhiteSpace(order.ThirdChannel.ChannelCode))
                        {
                            order.Message = string.Format("{0}物流没有对应的线上仓库", _company.GetDisplayName());
                        }
                        else if (string.IsNullOrEmpty(order.OldLogistics.TrackingNumber) || !Regex.IsMatch(order.OldLogistics.TrackingNumber, "^[A-Za-z0-9]+$"))
                        {
                            order.Message = string.Format("线上物流单号不能为空或者中文");
                        }
                        else
                        {
                            _logistics4.SubmitSingle(order, _type);
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage("请先登录账号");
                }

            }

            /// <summary>
            /// Passes the window to ILogistics4.SetAccouct. Account_Click runs this through
            /// ThreadProxy with no callback.
            /// </summary>
            public void SetAccount()
            {
                _logistics4.SetAccouct(submitThirdBySmt);
            }
        }
        #endregion

        private void SubmitSelects_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders() && MessageBoxHelper.Confirm(string.Format("是否将选中订单提交到{0}", _company.GetDisplayName())))
            {
                _viewModel.IsWaitting = true;
                _viewModel.WaitMessage = string.Format("线上发货订单正在提交到{0}", _company.GetDisplayName());
                // The selected rows are read on the UI thread before the worker starts, so the
                // worker gets a fixed array.
                ThreadProxy.Execute<LogisticsOrder2[]>((Action<LogisticsOrder2[]>)_viewModel.Submits, GetSelectedItems(), DefaultCallback);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(string.Format("是否将所有订单提交到{0}", _company.GetDisplayName())))
            {
                _viewModel.IsWaitting = true;
                _viewModel.WaitMessage = string.Format("线上发货订单正在提交到{0}", _company.GetDisplayName());
                // Takes a snapshot of every bound row, submitted or not; Submits does not skip
                // orders by IsSubmited.
                ThreadProxy.Execute<LogisticsOrder2[]>((Action<LogisticsOrder2[]>)_viewModel.Submits, _viewModel.Datas.ToArray(), DefaultCallback);
            }
        }

        private void RemoveSubmited_Click(object sender, RoutedEventArgs e)
        {
            RemoveSubmit();
        }

        /// <summary>
        /// The result and any error are ignored; it only clears the busy state and offers to remove
        /// submitted orders.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsWaitting = false;
            RemoveSubmit();
        }

        private void RemoveSubmit()
        {
            // ToArray takes a snapshot, so removing items does not alter the sequence being
            // enumerated. When no order is flagged, no prompt appears.
            var list = _viewModel.Datas.Where(o => o.IsSubmited).ToArray();
            if (list != null && list.Count() > 0 && MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                try
                {
                    foreach (LogisticsOrder2 count in list)
                    {
                        _viewModel.Datas.Remove(count);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString());
                }
                // Removing the last row closes the window with DialogResult true, which makes the
                // static ShowDialog return true.
                if (_viewModel.Datas.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        private bool CheckIsSelectOrders()
        {
            var check = listView.IsSelected();
            if (!check)
            {
                MessageBoxHelper.ShowMessage("请选中需提交的订单");
            }
            return check;
        }

        private LogisticsOrder2[] GetSelectedItems()
        {
            return listView.GetSelectedItems<LogisticsOrder2>();
        }

        private void Account_Click(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute((Action)(_viewModel.SetAccount), null, null);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The header check box selects or clears every row in listView.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

    }
}
