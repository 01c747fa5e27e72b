/*
 * Submits packages to carriers according to logistics rules. The constructor pairs each package
 * with the first rule in the given list whose order filter accepts it, giving one Row per package.
 * Submit runs, through ThreadProxy.Execute, every row that has a rule and is not yet submitted.
 * Each Row takes the carrier, account and parameters from its rule, verifies the order, submits it
 * and updates its tracking number and message. Each non-null result goes to the callback inside
 * that loop, and the completion handler restores the button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 按物流规则提交（旧订单页 OrderManage）：每个包裹用第一条条件符合的规则（规则已按先后排好），
    /// 以规则的物流商、提交参数和物流账号提交；每个成功的结果连同规则的平台物流交给打开者回写包裹。
    /// </summary>
    public partial class FrmLogisticsOrderSubmitView : BaseWindow
    {
        private readonly List<Row> _rows;
        private readonly Action<LogisticsSubmitReslut> _notifySubmitted;

        public FrmLogisticsOrderSubmitView(List<LogisticsRule> rules, List<LogisticsOrder2> orders, ShopType shopType, Action<LogisticsSubmitReslut> notifySubmitted)
        {
            InitializeComponent();
            _notifySubmitted = notifySubmitted;
            // Rule order decides the outcome: FirstOrDefault takes the earliest match, so a rule
            // without a filter placed first would take every package. A package that matches no
            // rule gets a null Rule.
            _rows = orders.Select(o => new Row(o, rules.FirstOrDefault(r => Matches(r, o)))).ToList();
            listView.ItemsSource = _rows;
        }

        /// <summary>
        /// 规则的订单条件是否符合包裹（没有条件的规则符合所有包裹）
        /// </summary>
        public static bool Matches(LogisticsRule rule, LogisticsOrder2 order)
        {
            // A rule whose filter is missing or is not an AliOrderFilterRule is treated as
            // matching.
            var filter = rule.LogisticsRuleFilter as AliOrderFilterRule;
            return filter == null || filter.Filter(order.Source);
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // Rows already submitted are skipped, so pressing Submit again retries only failures
            // and never resubmits a package that got a tracking number.
            var rows = _rows.Where(r => r.Rule != null && !r.IsSubmitted).ToArray();
            if (rows.Length == 0)
            {
                MessageBoxHelper.ShowMessage("没有可以按规则提交的包裹");
                return;
            }
            // The button stays disabled for the whole run, so a second batch cannot start while
            // this one runs.
            btnSubmit.IsEnabled = false;
            waitMessage.Text = "正在提交……";
            ThreadProxy.Execute(() =>
            {
                foreach (var row in rows)
                {
                    var result = row.Submit();
                    if (result != null)
                    {
                        // The callback runs inside the work delegate as each row succeeds, not
                        // once after the whole batch.
                        _notifySubmitted(result);
                    }
                }
            }, result =>
            {
                btnSubmit.IsEnabled = true;
                waitMessage.Text = string.Empty;
                // Row failures are caught in Row.Submit and shown only in that row's Message. Only
                // errors that escape the loop reach this handler, for example one thrown by the
                // callback.
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            });
        }

        /// <summary>
        /// 一个包裹与它的规则、提交结果
        /// </summary>
        public class Row : INotifyPropertyChanged
        {
            private string _message;
            private string _trackingNumber;

            internal Row(LogisticsOrder2 order, LogisticsRule rule)
            {
                Order = order;
                Rule = rule;
                // A row without a rule shows its reason from the start and is never submitted.
                _message = rule == null ? "没有符合的物流规则" : string.Empty;
            }

            public LogisticsOrder2 Order { get; private set; }

            public LogisticsRule Rule { get; private set; }

            public LogisticsCompany? Company
            {
                get { return Rule == null ? (LogisticsCompany?)null : (LogisticsCompany)Rule.LogisticsCompany; }
            }

            public bool IsSubmitted { get; private set; }

            public string TrackingNumber
            {
                get { return _trackingNumber; }
                private set { _trackingNumber = value; OnPropertyChanged("TrackingNumber"); }
            }

            public string Message
            {
                get { return _message; }
                private set { _message = value; OnPropertyChanged("Message"); }
            }

            /// <summary>
            /// 提交到规则的物流商；成功时返回交给打开者的结果，否则写明原因并返回 null
            /// </summary>
            internal LogisticsSubmitReslut Submit()
            {
                try
                {
                    var company = (LogisticsCompany)Rule.LogisticsCompany;
                    var logistics = LogisticsBLL.CreateInstance(company);
                    // The account is fetched only for carriers that need one, using the rule's
                    // AccountSeqId; if no account is found, this row stops.
                    if (logistics.HasAccount)
                    {
                        logistics.Account = ApiClient.GetLogisticsClient().GetAccount(Rule.AccountSeqId);
                        if (logistics.Account == null)
                        {
                            Message = "物流规则没有物流账号";
                            return null;
                        }
                    }
                    // Submit parameters are built from the rule's stored parameters for this
                    // carrier before Verify, which can reject the order with a message.
                    var logisticsOrder = new LogisticsOrder(Order, company) { SubmitParameters = logistics.CreateSubmitParameters(Rule.LogisticsSubmitParameter) };
                    string error;
                    if (!logistics.Verify(logisticsOrder, out error))
                    {
                        Message = error;
                        return null;
                    }
                    var submitted = logistics.Sumbit(logisticsOrder);
                    // A response without a tracking number counts as a failure, so IsSubmitted
                    // stays false and the row can be tried again.
                    if (submitted == null || string.IsNullOrWhiteSpace(submitted.TrackingNumber))
                    {
                        Message = "提交失败，没有取得运单号";
                        return null;
                    }
                    IsSubmitted = true;
                    TrackingNumber = submitted.TrackingNumber;
                    Message = "提交成功";
                    var packet = Order.Source as OrderPacketInfo;
                    // The account id is 0 when the carrier has no account, and the order id is 0
                    // when the package source is not an OrderPacketInfo. The platform logistics
                    // fields come from the rule.
                    return new LogisticsSubmitReslut(submitted.TrackingNumber, submitted.LogisticsWay, company, logistics.Account == null ? 0 : logistics.Account.SeqId,
                        packet == null ? 0 : packet.ShipOrder.OrderID, Rule.PlatformLogisticsWay, Rule.PlatformTrackingWebsite, Rule.PlatformLogisticsRemark)
                    {
                        Weight = submitted.Weight,
                        Freight = submitted.Freight,
                        DeclareValue = submitted.DeclareValue,
                        PostAccountId = submitted.PostAccountId,
                        PostAccountName = submitted.PostAccountName,
                        PostAccountAddress = submitted.PostAccountAddress,
                        ReturnPostOffice = submitted.ReturnPostOffice,
                    };
                }
                catch (Exception ex)
                {
                    // Any exception, including one from the carrier, becomes the row's message, so
                    // one failure does not stop the remaining rows.
                    Message = ex.Message;
                    return null;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
