/*
 * Backs a batch screen for answering disputes: each unresolved solution plan of each dispute
 * becomes one editable IssueRefused row, which is submitted through IssueOrderBLL and tracked with
 * a per-row status and message. The constructor starts loading seller return addresses per
 * authorized shop through ThreadProxy, then builds the rows from those addresses. The view refers
 * to a row by its Index converted to a string, passed in as tag. IsWaiting and WaitMessage are the
 * shared busy state: each public action sets them before handing work to ThreadProxy, and its
 * callback clears them and shows any error.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo, but both members return empty strings, so bindings never see a
    /// validation error.
    /// </summary>
    public class IssueBatchRefusedViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Fields
        /// <summary>
        /// 纠纷BLL
        /// </summary>
        private readonly IssueOrderBLL _issueBLL;
        /// <summary>
        /// 退货地址
        /// </summary>
        Dictionary<OnlineShop, WarehouseAddressInfo> dics;
        /// <summary>
        /// Holds the disputes passed to the constructor, so resetData can rebuild a single row from
        /// its source data later.
        /// </summary>
        private AliIssueInfo[] _infos;
        /// <summary>
        /// NonSerialized can only be placed on a field, so the event uses this explicit backing
        /// delegate to keep subscribers out of serialization of this object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Stays null until InitRefundAddress has run with a non-empty array.
        /// </summary>
        private ObservableCollection<IssueRefused> _issueBatchRefused;
        private string _waitMessage;
        private bool _isWaiting;
        #endregion
        #region Ctor
        /// <summary>
        /// With a null or empty array nothing is loaded and IssueBatchRefused stays null, so
        /// callers must handle a null collection.
        /// </summary>
        public IssueBatchRefusedViewModel(AliIssueInfo[] infos)
        {
            _issueBLL = IssueOrderBLL.CreateInstance();
            if (infos != null && infos.Any())
            {
                _infos = infos;
                IsWaiting = true;
                WaitMessage = "正在读取店铺地址信息...";
                // Runs InitRefundAddress with infos, then DefaultCallBack, which clears the busy
                // state and shows any error.
                ThreadProxy.Execute<AliIssueInfo[]>(InitRefundAddress, infos, DefaultCallBack);
            }
        }
        #endregion
        #region Event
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
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties
        public ObservableCollection<IssueRefused> IssueBatchRefused
        {
            get { return _issueBatchRefused; }
            // Compares references, so this raises a notification only when a different collection
            // instance is assigned; additions and removals are reported by the
            // ObservableCollection itself.
            set
            {
                if (_issueBatchRefused != value)
                {
                    _issueBatchRefused = value;
                    OnPropertyChanged("IssueBatchRefused");
                }
            }
        }
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }
        /// <summary>
        /// Always empty, so no object-level error is reported.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }
        /// <summary>
        /// Always empty for every column name.
        /// </summary>
        public string this[string columnName]
        {
            get { return string.Empty; }
        }
        #endregion
        #region Function

        /// <summary>
        /// Walks a copy of the rows while removing from the live collection, and moves the position
        /// forward only past rows it keeps. Example: statuses [Success, Waiting, Success]: the
        /// first row is removed at 0, leaving [Waiting, Success]; Waiting moves the position to 1;
        /// the last row is removed at 1, leaving [Waiting].
        /// </summary>
        public void RemoveSubmiteds()
        {
            if (this.IssueBatchRefused != null && this.IssueBatchRefused.Any())
            {
                List<IssueRefused> updateList = this.IssueBatchRefused.ToList();
                var index = 0;
                foreach (var item in updateList)
                {
                    if (item.SubmitStatus == WarehouseSubmitStatus.Success)
                    {
                        this.IssueBatchRefused.RemoveAtForThread(index);
                    }
                    else
                    {
                        index = index + 1;
                    }
                }
            }
        }
        /// <summary>
        /// 获取纠纷单信息
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        private List<IssueRefused> GetIssuessInfo(AliIssueInfo[] infos)
        {
            //获取纠纷单批量退款纠纷黄资料
            List<IssueRefused> issueRefuseds = new List<IssueRefused>();
            // Runs across all disputes, so row Index values are 1-based and unique in one call.
            // Two disputes with two and one open plans give rows 1, 2, 3.
            var index = 0;
            foreach (var info in infos)
            {
                // Collects the plans of one dispute in platform, seller, buyer order, and this
                // order sets the order of that dispute's Index values.
                List<AliIssueProcessDTO> allIssueProcesss = new List<AliIssueProcessDTO>();
                //需要操作 任务集合
                if (info.PlatformSolutionList != null && info.PlatformSolutionList.Any())//平台方
                {
                    // Plans whose Status is "reached" are left out, so only plans that still need
                    // an answer become rows.
                    allIssueProcesss.AddRange(info.PlatformSolutionList.Where(w => w.Status != "reached"));
                }
                if (info.SellerSolutionList != null && info.SellerSolutionList.Any())//卖家方
                {
                    allIssueProcesss.AddRange(info.SellerSolutionList.Where(w => w.Status != "reached"));
                }
                if (info.BuyerSolutionList != null && info.BuyerSolutionList.Any())//买家方
                {
                    allIssueProcesss.AddRange(info.BuyerSolutionList.Where(w => w.Status != "reached"));
                }
                if (allIssueProcesss.Any())
                {
                    foreach (var processDTO in allIssueProcesss)
                    {
                        index = index + 1;
                        // One row per open plan, with product fields copied from the dispute. The
                        // chosen solution defaults to refund, and the only offered choices are
                        // refund and return_and_refund. Shops found in dics use their fetched
                        // address info and first refund address. Other shops, such as unauthorized
                        // ones, get empty address objects.
                        issueRefuseds.Add(new IssueRefused
                        {
                            #region 商品信息
                            Index = index,
                            CurrentShop = info.CurrentShop,
                            IssueID = info.IssueID,
                            IssueStatus = info.IssueStatus,
                            ReasonChinese = info.ReasonChinese,
                            LimitRefundAmount = info.LimitRefundAmount,
                            LotNum = info.LotNum,
                            ProductAmount = info.ProductAmount,
                            ProductID = info.ProductID,
                            ProductImageURI = info.ProductImageURI,
                            ProductName = info.ProductName,
                            ProductQuantity = info.ProductQuantity,
                            ProductUnit = info.ProductUnit,
                            ProductURI = info.ProductURI,
                            RefundMoneyPost = processDTO.RefundMoney,
                            SkuCode = info.SkuCode,
                            SkuProperties = info.SkuProperties?.Replace("\r\n", " "),
                            #endregion
                            SolutionOwner = processDTO.SolutionOwner,
                            SolutionPlanType = processDTO.SolutionType.ToEmun<AliIssueSolutionType>(AliIssueSolutionType.none),//方案确定类型
                            SolutionType = AliIssueSolutionType.refund,//默认退款方案
                            Content = processDTO.Content,//留言
                            CurrencyCode = processDTO.RefundMoney.CurrencyCode,//币种
                            AliIssueSolutionTypes = new AliIssueSolutionType[] { AliIssueSolutionType.refund, AliIssueSolutionType.return_and_refund },
                            SubmitStatus = WarehouseSubmitStatus.Waiting,
                            IssuesEvidenceImages = new ObservableCollection<EvidenceImages>(),
                            SellerAddress = dics.ContainsKey(info.CurrentShop) ? dics[info.CurrentShop] : new WarehouseAddressInfo(),
                            Address = dics.ContainsKey(info.CurrentShop) ? dics[info.CurrentShop].RefundAddress[0] : new Address(),
                            PlanId = processDTO.Id,
                            BuyerID = info.BuyerID,
                        });
                    }
                }
            }
            // An empty list comes back when no dispute has an open plan.
            return issueRefuseds;
        }
        /// <summary>
        /// 获取卖家退款地址信息
        /// </summary>
        /// <param name="infos"></param>
        public void InitRefundAddress(AliIssueInfo[] infos)
        {
            try
            {
                if (infos != null && infos.Any())
                {
                    // Recreated on every call, so addresses fetched earlier are thrown away rather
                    // than merged.
                    dics = new Dictionary<OnlineShop, WarehouseAddressInfo>();
                    // Only shops with Authrized set are looked up, once per distinct shop, because
                    // many disputes can share a shop.
                    List<OnlineShop> onlineShops = infos.Where(w => w.CurrentShop.Authrized).Select(s => s.CurrentShop)?.Distinct().ToList();
                    // Each shop costs one GetLogisticsSellerAddresses call. Rows are built only
                    // after the whole dictionary is filled, since GetIssuessInfo reads it.
                    foreach (var item in onlineShops)
                    {
                        if (!dics.ContainsKey(item))
                        {
                            dics.Add(item, _issueBLL.GetLogisticsSellerAddresses(item));
                        }
                    }
                    //获取纠纷单信息
                    IssueBatchRefused = new ObservableCollection<IssueRefused>(GetIssuessInfo(infos));
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a new Exception that carries only the message, so the failure
                // reaches the ThreadProxy callback.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Used after loading and after reset. Clears the busy state first, so the overlay is gone
        /// whether or not an error is shown.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult obj)
        {
            this.IsWaiting = false;
            WaitMessage = string.Empty;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error);
            }
        }
        /// <summary>
        /// Appends evidence images to the row whose Index text equals tag. A null or empty URL
        /// array does nothing.
        /// </summary>
        public void UpdateImages(string[] imgUrls, string tag)
        {
            if (imgUrls != null && imgUrls.Any())
            {
                foreach (var item in this.IssueBatchRefused)
                {
                    // Does not stop at the first match; every row whose Index text equals tag is
                    // updated.
                    if (item.Index.ToString() == tag)
                    {
                        if (item.IssuesEvidenceImages == null)
                        {
                            item.IssuesEvidenceImages = new ObservableCollection<EvidenceImages>();
                        }
                        foreach (var img in imgUrls)
                        {
                            // Each image gets the row Index as its owner and the current image
                            // count as its position, so positions run 0, 1, 2. RemoveImage relies
                            // on this.
                            item.IssuesEvidenceImages.InsertOrReplaceForThread(new EvidenceImages(img, item.Index, item.IssuesEvidenceImages.Count));
                        }
                    }

                }
            }
        }
        /// <summary>
        /// 单个提交
        /// </summary>
        /// <param name="tag"></param>
        public void SubmitExecute(string tag)
        {
            // The busy state is set before the work starts and cleared in SubmitCallback.
            this.IsWaiting = true;
            this.WaitMessage = "正在提交...";
            ThreadProxy.Execute<string>(SubmitIssuesInfos, tag, SubmitCallback);
        }
        private void SubmitIssuesInfos(string tag)
        {
            // A blank tag submits nothing, but the callback still clears the busy state.
            if (!string.IsNullOrWhiteSpace(tag))
            {
                SubIssuess(tag);
            }
        }

        /// <summary>
        /// Shared by single submit, batch submit and batch fill. Unlike DefaultCallBack, it shows
        /// only the error's message text.
        /// </summary>
        private void SubmitCallback(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        /// <summary>
        /// 全部提交
        /// </summary>
        public void BatchSubmitExecute()
        {
            // Submits every row not yet marked Success, so rows that failed or are still waiting
            // are retried.
            this.IsWaiting = true;
            this.WaitMessage = "正在提交...";
            ThreadProxy.Execute(BatchSubmitIssuesInfo, SubmitCallback);
        }
        private void BatchSubmitIssuesInfo()
        {
            // Does nothing when no rows are loaded.
            if (IssueBatchRefused != null && IssueBatchRefused.Any())
            {
                //提交全部
                SubIssuess(string.Empty, "All");
            }
        }

        /// <summary>
        /// Submits one row matched by tag when parame is "single", or every row not yet successful
        /// when parame is "All". Any other combination submits nothing.
        /// </summary>
        private void SubIssuess(string tag, string parame = "single")
        {
            List<IssueRefused> issueList = new List<IssueRefused>();
            if (!string.IsNullOrWhiteSpace(tag) && parame == "single")
            {
                issueList = IssueBatchRefused.Where(w => w.Index.ToString() == tag)?.ToList();
            }
            else if (parame == "All")
            {
                issueList = IssueBatchRefused.Where(w => w.SubmitStatus != WarehouseSubmitStatus.Success)?.ToList();
            }

            // Counts from 1 for the progress text. With three rows it shows 1/3, 2/3, then 3/3.
            var index = 0;
            foreach (var issue in issueList)
            {
                index = index + 1;
                this.WaitMessage = $"正在提交....{index}/{issueList.Count}";
                var isBuyer = true;
                var returnId = default(long?);
                var refundPlanId = default(long?);
                var disputeplanid = default(long?);
                // The plan id goes to returnId for buyer and platform plans, or to disputeplanid
                // for seller plans. isBuyer is false only for seller plans.
                if (issue.SolutionOwner != MenberType.seller)
                {
                    returnId = issue.PlanId;
                }
                if (issue.SolutionOwner == MenberType.seller)
                {
                    isBuyer = false;
                    disputeplanid = issue.PlanId;
                }
                long? buyerAddressId = default(long?);
                // A buyer address id is sent only for return_and_refund; plain refunds pass null.
                if (issue.SolutionType == AliIssueSolutionType.return_and_refund)
                {
                    buyerAddressId = issue.Address.AddressId;
                }
                try
                {
                    // If SolutionSave returns false without throwing, the row keeps its current
                    // status and message and no images are uploaded.
                    if (_issueBLL.SolutionSave(issue.CurrentShop, isBuyer, issue.BuyerID, issue.IssueID, returnId, disputeplanid, issue.RefundMoney, issue.CurrencyCode, issue.Detail, issue.SolutionType, buyerAddressId))
                    {
                        // Evidence images are uploaded only after the solution is saved. A failed
                        // upload is recorded but does not undo the save.
                        List<string> ImageFails = new List<string>();
                        if (issue.IssuesEvidenceImages != null && issue.IssuesEvidenceImages.Any())
                        {
                            foreach (var item in issue.IssuesEvidenceImages)
                            {
                                try
                                {
                                    if (!_issueBLL.UploadIssueImage(issue.IssueID, issue.BuyerID, item.ImageUrl, issue.CurrentShop))
                                    {
                                        ImageFails.Add(item.ImageUrl);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The image position is 0-based, so one is added to give the
                                    // 1-based number shown in the message.
                                    ImageFails.Add($"第{item.Index + 1}张图片上传失败,{ex.Message}");
                                }
                            }
                        }
                        // Set even when some images failed; those failures are listed in Message
                        // instead of changing the status.
                        issue.SubmitStatus = WarehouseSubmitStatus.Success;
                        if (ImageFails != null && ImageFails.Any())
                        {
                            issue.Message = $"纠纷订单操作成功,但证据图片上传失败{string.Join(";", ImageFails)}";
                        }
                        else
                        {
                            issue.Message = string.Empty;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from SolutionSave, or anything else outside the per-image try,
                    // marks the row Failed with the exception text. The loop then goes on to the
                    // next row.
                    issue.SubmitStatus = WarehouseSubmitStatus.Failed;
                    issue.Message = ex.Message;
                }
            }
        }
        /// <summary>
        /// 重置数据
        /// </summary>
        /// <param name="tag"></param>
        public void ResetIssuceInfo(string tag)
        {
            // Restores one row's editable fields from the stored source disputes; DefaultCallBack
            // clears the busy state.
            this.IsWaiting = true;
            this.WaitMessage = "正在重置数据...";
            ThreadProxy.Execute<string>(resetData, tag, DefaultCallBack);
        }
        /// <summary>
        /// Finds the row by tag, then looks through the stored disputes with the same IssueID for
        /// one whose plan list for the row's SolutionOwner contains the row's PlanId. If several
        /// match, the last one wins.
        /// </summary>
        private void resetData(string tag)
        {
            AliIssueInfo data = null;
            // A tag that matches no row leaves data null, so nothing is reset.
            IssueRefused issue = IssueBatchRefused.FirstOrDefault(f => f.Index.ToString() == tag);
            if (issue != null)
            {
                var currentInfos = _infos.Where(n => n.IssueID == issue.IssueID);
                if (currentInfos != null && currentInfos.Any())
                {
                    foreach (var info in currentInfos)
                    {
                        if (issue.SolutionOwner == MenberType.buyer)
                        {
                            if (info.BuyerSolutionList != null && info.BuyerSolutionList.Any())
                            {
                                if (info.BuyerSolutionList.Where(f => f.Id == issue.PlanId).Count() > 0)
                                {
                                    data = info;
                                }
                            }
                        }
                        else if (issue.SolutionOwner == MenberType.platform)
                        {
                            if (info.PlatformSolutionList != null && info.PlatformSolutionList.Any())
                            {
                                if (info.PlatformSolutionList.Where(f => f.Id == issue.PlanId).Count() > 0)
                                {
                                    data = info;
                                }
                            }
                        }
                        else if (issue.SolutionOwner == MenberType.seller)
                        {
                            if (info.SellerSolutionList != null && info.SellerSolutionList.Any())
                            {
                                if (info.SellerSolutionList.Where(f => f.Id == issue.PlanId).Count()> 0)
                                {
                                    data = info;
                                }
                            }
                        }
                    }
                }
            }
            if (data != null)
            {
                // Rebuilds rows for that dispute alone and takes its first row. Index and address
                // lookups are redone inside GetIssuessInfo.
                var resetissueRefused = GetIssuessInfo(new AliIssueInfo[] { data })[0];
                if(resetissueRefused != null)
                {
                    // Only detail, refund money, solution type, images and address are copied
                    // back; status, message and Index stay as they are.
                    issue.Detail = resetissueRefused.Detail;
                    issue.RefundMoney = resetissueRefused.RefundMoney;
                    issue.SolutionType = resetissueRefused.SolutionType;
                    issue.IssuesEvidenceImages = resetissueRefused.IssuesEvidenceImages;
                    issue.Address = resetissueRefused.Address;
                }
            }
        }

        /// <summary>
        /// 移除某个图片
        /// </summary>
        /// <param name="image"></param>
        public void RemoveImage(EvidenceImages image)
        {
            try
            {
                // Finds the owning row through the image's MainIndex, which UpdateImages set to
                // the row Index.
                IssueRefused issueRefused = IssueBatchRefused.FirstOrDefault(f => f.Index == image.MainIndex);
                if (issueRefused != null)
                {
                    // Removes by the image's stored position, then renumbers the rest 0..n-1, so
                    // each stored position matches its list slot for the next removal. Example:
                    // removing position 1 of [0,1,2] leaves two images renumbered 0 and 1.
                    issueRefused.IssuesEvidenceImages.RemoveAt(image.Index);
                    if (issueRefused.IssuesEvidenceImages != null && issueRefused.IssuesEvidenceImages.Any())
                    {
                        for (int i = 0; i < issueRefused.IssuesEvidenceImages.Count; i++)
                        {
                            issueRefused.IssuesEvidenceImages[i].Index = i;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown directly rather than passed on, since this method does not go
                // through ThreadProxy.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        #endregion
        #region Batch Function
        public void BatchFillSelect(IssueRefused[] issueRefuseds, string tag)
        {
            this.IsWaiting = true;
            this.WaitMessage = "批量操作...";
            // Reuses SubmitCallback to clear the busy state and show any error message.
            ThreadProxy.Execute<IssueRefused[], string>(BatchUpdate, issueRefuseds, tag, SubmitCallback);
        }
        /// <summary>
        /// Changes only the given rows. "Image" clears evidence images, "Details" clears the detail
        /// text, and "refund" or "return_and_refund" sets the solution type. Any other tag changes
        /// nothing but still updates the progress text.
        /// </summary>
        private void BatchUpdate(IssueRefused[] issueRefuseds, string tag)
        {
            try
            {
                if (issueRefuseds != null && issueRefuseds.Any())
                {
                    var index = 0;
                    foreach (var item in issueRefuseds)
                    {
                        // Computed before index is increased, so three rows show 1/3, 2/3, then
                        // 3/3.
                        WaitMessage = $"批量操作...{index + 1}/{issueRefuseds.Count()}";
                        switch (tag)
                        {
                            case "Image":
                                item.IssuesEvidenceImages = new ObservableCollection<EvidenceImages>();
                                break;
                            case "Details":
                                item.Detail = string.Empty;
                                break;
                            case "refund":
                                item.SolutionType = AliIssueSolutionType.refund;
                                break;
                            case "return_and_refund":
                                item.SolutionType = AliIssueSolutionType.return_and_refund;
                                break;
                        }
                        index = index + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with only the message so SubmitCallback can show it.
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
