/*
 * A view model for the order window. It wraps each incoming LogisticsOrder2 in a GlobOrder and
 * reports progress through IsWaiting and WaitMessage. It assigns shipping channels, submits and
 * revokes orders, opens label printing and applies package settings. It works with the shared
 * GlobContext.Current for the user, the channel list and the package settings. Channel
 * verification loops over the orders and builds one request per order: a fixed channel, a channel
 * mapped from the old shipping way, or an optimality query. It retries after a login, or after the
 * user chooses an alternative in response to a "nonsupport" fault. SetPackage copies the package
 * flags onto the orders and then calls one of the two VerifyChannel overloads, depending on the
 * configured channel way.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA;
using System.ServiceModel;
using System.Collections.Concurrent;
using System.Threading;
using JSON.Veltarix.API.Contract;



namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 执行订单预下单的ViewModel
    /// </summary>
    public class GlobViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Veltarix订单主界面
        /// </summary>
        private readonly GlobView _owner;
        /// <summary>
        /// 订单集合
        /// </summary>
        private ReadOnlyCollection<LogisticsOrder2> OriginalDatas;
        /// <summary>
        /// 属性改变时，执行的方法
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 主界面是否处于等待状态
        /// </summary>
        private bool _isWaiting;
        /// <summary>
        /// 显示窗口处于等待状态时的等待状态信息
        /// </summary>
        private string _waitMessage;

        /// <summary>
        /// 初始化一个 <see cref="GlobViewModel"/> 实例
        /// </summary>
        /// <param name="owner">Veltarix订单实例</param>
        /// <param name="datas">订单集合</param>
        /// <param name="type">窗口类型</param>
        public GlobViewModel(GlobView owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // The owner is the parent for summary dialogs and for the print window.
            this._owner = owner;
            this.ShopType = type;
            // The source collection is kept, and each item is wrapped in the same order, so Datas
            // lines up index for index with it.
            OriginalDatas = datas;
            List<GlobOrder> destination = new List<GlobOrder>();
            foreach (LogisticsOrder2 item in datas)
            {
                destination.Add(new GlobOrder(item));
            }
            // Datas is assigned only here; later changes happen on the GlobOrder items inside it.
            Datas = new ObservableCollection<GlobOrder>(destination);
        }

        /// <summary>
        /// 窗口类型
        /// </summary>
        public ShopType ShopType { get; private set; }

        #region INotifyPropertyChanged成员

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// 属性改变时执行
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The check skips raising the event when nothing is subscribed.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 获取 订单集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<GlobOrder> Datas { get; private set; }

        /// <summary>
        /// 获取或设置 主界面是否处于等待状态
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    // A notification for the name IsEnabled is also raised, so bindings on that
                    // name re-read whenever the waiting state changes.
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// 获取或设置 显示窗口处于等待状态时的等待状态信息
        /// </summary>
        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
            set
            {
                // Strings are compared by value, so setting the same text raises nothing.
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }
        #endregion

        #region 选择渠道验证

        /// <summary>
        /// 验证订单所选中的渠道
        /// </summary>
        /// <param name="datas">订单数据集合</param>
        /// <param name="channel">选择的渠道类型编号</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="channel"/> is null or white space.</exception>
        public void VerifyChannel(GlobOrder[] datas, string channel)
        {
            // A blank channel is rejected. The Aging and Express values passed along are only used
            // by the optimality branch, which a non-blank channel never reaches.
            if (string.IsNullOrWhiteSpace(channel))
            {
                throw new ArgumentNullException("channel");
            }
            this.verifyChannel(datas, channel, OptimalityWays.Aging, ChannelKinds.Express, null);
        }

        /// <summary>
        /// 根据传入的优化方式，渠道类型来验证订单
        /// </summary>
        /// <param name="datas">订单数据集合</param>
        /// <param name="optimalityWay">优化方式</param>
        /// <param name="channelKind">渠道类型</param>
        public void VerifyChannel(GlobOrder[] datas, OptimalityWays optimalityWay, ChannelKinds channelKind)
        {
            // With a null channel and a null map, every order goes through the optimality branch.
            this.verifyChannel(datas, null, optimalityWay, channelKind, null);
        }

        /// <summary>
        /// 根据传入的优化方式，渠道类型来验证订单
        /// </summary>
        /// <param name="datas">订单数据集合</param>
        /// <param name="channel">选择的渠道类型编号</param>
        /// <param name="way">优化方式</param>
        /// <param name="channelKind">渠道类型</param>
        /// <param name="map">The map.</param>
        private void verifyChannel(GlobOrder[] datas, string channel, OptimalityWays way, ChannelKinds channelKind, Dictionary<string, string> map)
        {
            // The finally block clears IsWaiting even after an exception or the early return when
            // the login is cancelled.
            this.IsWaiting = true;
            try
            {
                int count = 0;
                int errorCount = 0;
                OrderBasic way2;
                // Shared across all orders: once the user picks an alternative, IsOptimality
                // reuses it for later orders while its IsNext is true.
                GlobOptimality optimality2 = null;

                foreach (GlobOrder data in datas)
                {
                    count++;
                    this.WaitMessage = string.Format("正在获取并验证第 {0}/{1} 个的订单的渠道…", count, datas.Length);
                    #region 调用Veltarix 的接口去验证订单
                    // Orders already on the chosen channel are skipped without a call and are not
                    // counted as errors. For example, 5 orders with 2 already on it and 1 fault
                    // give a summary of 5 selected, 4 assigned and 1 unsupported.
                    if (!string.IsNullOrWhiteSpace(channel))
                    {
                        if (channel != data.Channel)
                        {
                            way2 = new OrderBasic(data.Number, channel, data.Country.Code, data.Country.NameEN, data.Country.NameCN, data.BatteryStatus, data.IsSupportRefund, data.Weight);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (map != null)
                    {
                        // The old shipping way is looked up in the map; a missing key, or no
                        // channel whose Name matches, skips the order without counting an error.
                        string originalChannel;
                        if (!map.TryGetValue(data.Source.OldLogistics.ShippingWay, out originalChannel))
                        {
                            continue;
                        }
                        ChannelBasic basic = GlobContext.Current.Channels.FirstOrDefault(o => o.Name == originalChannel);
                        if (basic == null)
                        {
                            continue;
                        }
                        way2 = new OrderBasic(data.Number, basic.Key, data.Country.Code, data.Country.NameEN, data.Country.NameCN, data.BatteryStatus, data.IsSupportRefund, data.Weight);
                    }
                    else
                    {
                        way2 = new OrderOptimality(data.Number, way, channelKind, data.Country.Code, data.Country.NameEN, data.Country.NameCN, data.BatteryStatus, data.IsSupportRefund, data.Weight);
                    }
                    // Each order loops until a break or a return; continue retries with the same
                    // request after a login, or with a rebuilt one.
                    while (true)
                    {
                        try
                        {
                            List<ChannelDetails> list = null;
                            // The runtime type of the request decides the call: optimality
                            // requests go to Optimality, and plain ones go to VerfyWays.
                            OrderOptimality optimality = way2 as OrderOptimality;
                            if (optimality != null)
                            {
                                list = new VeltarixBLL().Optimality(GlobContext.Current.User, optimality);
                            }
                            else
                            {
                                list = new VeltarixBLL().VerfyWays(GlobContext.Current.User, way2);
                            }
                            if (list != null)
                            {
                                // Each returned detail is passed to SetChannel in order. A null
                                // list leaves the channel as it is, but the message is still
                                // cleared below.
                                foreach (ChannelDetails details in list)
                                {
                                    data.SetChannel(details);
                                }
                            }
                            data.SetMessage(GlobMsgType.Normal, string.Empty);
                            break;
                        }
                        catch (FaultException<ErrorMsg> exception)
                        {
                            if (exception.Detail.Type == JSON.Veltarix.API.Contract.ErrorType.License)
                            {
                                // ErrorType.License is handled as an authorisation failure. If the
                                // login is cancelled, the whole run stops without showing the
                                // summary.
                                if (GlobLogin.ShowLogin())
                                {
                                    // After a successful login, the same request is sent again.
                                    continue;
                                }
                                // Cancelling the login ends the whole run; no summary is shown,
                                // and finally still clears IsWaiting.
                                return;
                            }
                            else if ((exception.Detail.Type == JSON.Veltarix.API.Contract.ErrorType.Nonsupport) && this.IsOptimality(exception.Detail.Message, ref optimality2))
                            {

                                // The order is resent as an optimality request with the way and
                                // kind the user chose. Value is safe here because IsOptimality
                                // returns true only when OptimalityWay has a value.
                                way2 = new OrderOptimality(data.Number, optimality2.OptimalityWay.Value, optimality2.ChannelKind, data.Country.Code, data.Country.NameEN, data.Country.NameCN, data.BatteryStatus, data.IsSupportRefund, data.Weight);
                                continue;
                            }
                            // Other faults record their message, clear the channel and count as
                            // errors.
                            data.SetMessage(GlobMsgType.Exception, exception.Detail.Message);
                            data.SetChannel(null);
                            errorCount++;
                            break;
                        }
                        catch (Exception ex)
                        {
                            data.SetMessage(GlobMsgType.Exception, ex.Message);
                            data.SetChannel(null);
                            errorCount++;
                            break;
                        }
                    }
                    #endregion
                    
                }
                if (errorCount > 0)
                {
                    // The assigned count is the total minus the errors, so skipped orders are
                    // included in it.
                    MessageBoxHelper.ShowDialogMessage(string.Format("选中{0}个订单有<b>{1}</b>个已指定渠道，其中<b>{2}</b>个不支持发该渠道", datas.Length, datas.Length - errorCount, errorCount), this._owner);
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage("提示", string.Format("选中的{0}个订单已指定渠道，请确认无误后提交订单。", datas.Length), this._owner, "Logistics.Veltarix.SetChannel");
                }
            }
            finally
            {
                this.IsWaiting = false;
            }
        }

        /// <summary>
        /// 判断信息是否是优化信息
        /// </summary>
        /// <param name="message">需要判断的信息</param>
        /// <param name="optimality">优化方式以及渠道类型的Veltarix对象</param>
        /// <returns>true 是优化方式 false 不是优化方式</returns>
        private bool IsOptimality(string message, ref GlobOptimality optimality)
        {
            // The dialog is shown when there is no earlier choice, or when the earlier one has
            // IsNext false. Because of ref, a new choice carries over to later orders.
            if ((optimality == null) || !optimality.IsNext)
            {
                optimality = GlobOptimalityDialog.GetOptimality(message);
            }
            // A choice with no OptimalityWay returns false, and the caller then records the fault
            // as an error.
            return optimality.OptimalityWay.HasValue;
        }

        #endregion

        #region 数据处理

        /// <summary>
        /// 提交选择的订单
        /// </summary>
        /// <param name="datas">The datas.</param>
        /// <exception cref="System.Exception"></exception>
        internal void SubmitSelect(GlobOrder[] datas)
        {
            // The first progress text is set before the loop so the overlay shows order 1 at once.
            this.IsWaiting = true;
            this.WaitMessage = string.Format("正在提交订单1/{0}…", datas.Length);
            try
            {
                int success = 0;
                int index = 1;
                VeltarixBLL bll = new VeltarixBLL();
                foreach (GlobOrder data in datas)
                {
                    // The order's own Error is checked first, then the first product with a
                    // non-blank Error. Either one blocks submission with a generic message.
                    string errorMessage = data.Error;
                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        foreach (ProductInfo product in data.ContainProduct)
                        {
                            if (!string.IsNullOrWhiteSpace(product.Error))
                            {
                                errorMessage = product.Error;
                                break;
                            }
                        }
                    }
                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        // A false result leaves the service's reason in errorMessage, which is
                        // then shown on the order.
                        if (bll.SubmitOrder(GlobContext.Current.User, data, out errorMessage))
                        {
                            data.Status = GlobOrderStatus.Submited;
                            data.SetMessage(GlobMsgType.Normal, "提交成功");
                            success++;
                        }
                        else
                        {
                            data.Status = GlobOrderStatus.Unsubmited;
                            data.SetMessage(GlobMsgType.Exception, errorMessage);
                        }
                    }
                    else
                    {
                        data.Status = GlobOrderStatus.Unsubmited;
                        data.SetMessage(GlobMsgType.Exception, "有必要字段未填写，请查看");
                    }
                    index++;
                    // The index was already advanced, so the text names the position of the next
                    // order.
                    this.WaitMessage = string.Format("正在提交订单{1}/{0}…", datas.Length, index);
                }
                // Success is judged only by count: every order must have submitted for the short
                // confirmation to appear.
                if (datas.Length == success)
                {
                    MessageBoxHelper.ShowDialogMessage("提示", string.Format("选中的{0}个订单已提交成功，您现在可以打印面单。", datas.Length), this._owner, "Logistics.Veltarix.Submited");
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage(string.Format("选中的{0}个订单中提交成功<b>{1}</b>个，失败<b>{2}</b>个,失败原因请看消息列表", datas.Length, success, datas.Length - success), this._owner);
                }
            }
            catch (Exception ex)
            {
                // Only the message is rethrown; the original exception's type and stack trace are
                // not kept.
                throw new Exception(ex.Message);
            }
            finally
            {
                this.IsWaiting = false;
            }
        }

        /// <summary>
        /// 删除选中的订单数据
        /// </summary>
        /// <param name="datas">要删除的订单数据集合</param>
        internal void Delete(GlobOrder[] datas)
        {
            // Checks run in order: a null or empty selection does nothing, VerifyUser may show a
            // login, and the confirmation comes last.
            if (datas != null && datas.Length > 0 && GlobContext.Current.VerifyUser() && MessageBoxHelper.Confirm(string.Format("确定撤销选中的 {0} 条数据？", datas.Length)))
            {
                // delete runs through ThreadProxy; deleteCallback receives only the orders that
                // were actually revoked.
                ThreadProxy.Execute(delete, datas, this.deleteCallback);
            }
        }

        /// <summary>
        /// Deletes the callback.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void deleteCallback(ThreadProxyCallbackResult obj)
        {
            // The waiting state that delete turned on is cleared on both the error path and the
            // success path.
            this.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // Only the revoked orders are reset; orders that failed keep their status and message.
            GlobOrder[] results = (GlobOrder[])obj.Result;
            foreach (GlobOrder order in results)
            {
                order.Status = GlobOrderStatus.Unsubmited;
                order.SetMessage(GlobMsgType.Exception, "已撤销提交");
                // Clearing NewLogistics on the source drops the carrier assignment that the
                // submission had recorded.
                order.Source.NewLogistics = null;
            }
            MessageBoxHelper.ShowDialogMessage(string.Format("成功撤销 {0} 条订单。", results.Length));
        }

        /// <summary>
        /// 删除选择的订单
        /// </summary>
        /// <param name="datas">删除的订单数据集合</param>
        /// <returns>删除的订单集合</returns>
        private GlobOrder[] delete(GlobOrder[] datas)
        {
            // Set from the worker side; deleteCallback resets it.
            this.IsWaiting = true;
            List<GlobOrder> destination = new List<GlobOrder>();
            VeltarixBLL veltarixBLL = new VeltarixBLL();
            for (int index = 0; index < datas.Length; index++)
            {
                try
                {
                    this.WaitMessage = string.Format("正在删除第 {0}/{1} 条数据……", index + 1, datas.Length);
                    // Two service calls per order: look up the id by order number, then delete the
                    // parcel by that id. Only a true result adds the order.
                    int id = veltarixBLL.LogisitcsQuery(GlobContext.Current.User, datas[index].Number);
                    if (veltarixBLL.DelParcel(GlobContext.Current.User, id))
                    {
                        destination.Add(datas[index]);
                    }
                }
                catch (Exception ex)
                {
                    // An error on one order is handled here, which may show a login or a message,
                    // and the loop goes on with the next order.
                    GlobContext.Current.HandleException(ex);
                }
            }
            return destination.ToArray();
        }

        /// <summary>
        /// 打印选中的订单
        /// </summary>
        /// <param name="datas">要打印的订单数据集合</param>
        /// <exception cref="System.Threading.ThreadStateException">An attempt was made to re-enter the message loop.-or-In attempting to execute on a different UI context, a deadlock was encountered.</exception>
        public void PrintSelect(GlobOrder[] datas)
        {
            // The print window must be created on the UI thread. From any other thread, this
            // method calls itself through the dispatcher with the same array and waits for it.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                // Only the order numbers go to the print window; ShowDialog blocks until it
                // closes.
                new GlobPrint((from o in datas select o.Number).ToArray()) { Owner = this._owner }.ShowDialog();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action<GlobOrder[]>(this.PrintSelect), new object[]{ datas });
            }
        }

        /// <summary>
        /// 包裹设置
        /// </summary>
        /// <param name="datas">修改包装的订单数据集合</param>
        internal void SetPackage(GlobOrder[] datas)
        {
            // The package flags are copied onto every order first, so the verification requests
            // below carry them.
            foreach (GlobOrder data in datas)
            {
                data.IsSupportRefund = GlobContext.Current.Package.IsSupportRefund;
                data.BatteryStatus = GlobContext.Current.Package.BatteryStatus;
            }
            // For any other ChannelWay value, only the refund and battery flags change and no
            // verification runs.
            switch (GlobContext.Current.Package.ChannelWay)
            {
                case GlobSelectChannelWays.OPTIMAL:
                    VerifyChannel(datas, GlobContext.Current.Package.OptimalityWay, GlobContext.Current.Package.ChannelKind);
                    break;
                case GlobSelectChannelWays.DESIGNATION:
                    // A blank SelectedChannel makes VerifyChannel throw ArgumentNullException
                    // before any order is touched.
                    VerifyChannel(datas, GlobContext.Current.Package.SelectedChannel);
                    break;
            }
        }
        #endregion
    }

}
