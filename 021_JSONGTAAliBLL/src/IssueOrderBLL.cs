/*
 * Manages dispute cases for one shared instance. It holds the locally stored cases (through the
 * DAL), downloads them page by page from the API, and keeps the bound Items collection in step
 * with each save or delete. Marks and the local remark are local data: downloading a case keeps
 * the values already shown. Exports write an NPOI workbook. The accept and solution calls go
 * straight to the API.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Tasks;
using NPOI.SS.UserModel;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 纠纷单的业务处理（纠纷管理界面）：本地保存的纠纷单（AliIssue.db），从线上下载纠纷列表和详情，
    /// 标签、客服备注、删除、导出 Excel、同意方案，以及纠纷所属订单的详情。
    /// </summary>
    public class IssueOrderBLL
    {
        /// <summary>
        /// The only instance. The private constructor forces every caller through CreateInstance,
        /// so all views share one Items collection.
        /// </summary>
        private static readonly IssueOrderBLL _instance = new IssueOrderBLL();
        /// <summary>
        /// Number of cases requested per page when downloading a list.
        /// </summary>
        private const int PageSize = 50;
        private readonly IIssueDAL _dal;
        private ObservableCollection<AliIssueInfo> _items = new ObservableCollection<AliIssueInfo>();

        private IssueOrderBLL()
        {
            _dal = DALFactory.EnsureInstance.CreateIssueDAL();
        }

        /// <summary>
        /// 纠纷业务（程序中一个，纠纷管理和纠纷详情共用其 Items）
        /// </summary>
        public static IssueOrderBLL CreateInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 界面上的纠纷单
        /// </summary>
        public ObservableCollection<AliIssueInfo> Items
        {
            get { return _items; }
            // Assigning null stores an empty collection, so Items is never null for the methods
            // below.
            set { _items = value ?? new ObservableCollection<AliIssueInfo>(); }
        }

        /// <summary>
        /// 本地保存的纠纷单（关联店铺中的）
        /// </summary>
        public AliIssueInfo[] BeginInitialize()
        {
            // Reads every stored case. The shop lookup and the current mark list are passed along
            // so the DAL can resolve each case's shop and marks.
            return _dal.GetAll(AppContext.FindShop, MarkBLL.Instance.Items.ToArray()).ToArray();
        }

        /// <summary>
        /// 下载这些店铺这些状态的纠纷单（含详情）并保存；一个店铺出错时报告 error 后继续下一个店铺
        /// </summary>
        public void DownloadIssueInfoList(OnlineShop[] shops, AliIssueStatusEnum[] issueStatus, DateTime? fromDate, DateTime? toDate, Action<string> error, GTATask task)
        {
            // Each shop and each status is paged separately, starting again at page 1 each time.
            var api = IssueQmApi.Current;
            foreach (var shop in shops ?? new OnlineShop[0])
            {
                try
                {
                    foreach (var status in issueStatus ?? new AliIssueStatusEnum[0])
                    {
                        // done counts every case returned, including cases the date filter skips,
                        // so paging and progress follow the server's total.
                        int total, done = 0;
                        for (int page = 1; ; page++)
                        {
                            var list = api.GetIssueList(shop, status, page, PageSize, out total);
                            if (task != null)
                                task.Total = (uint)Math.Max(total, 0);
                            // The date range is applied here, after each page is fetched. Cases
                            // outside it are fetched but not downloaded in detail.
                            foreach (var issue in list.Where(i => (fromDate == null || i.GmtCreate >= fromDate) && (toDate == null || i.GmtCreate <= toDate)))
                            {
                                if (task != null)
                                {
                                    // Blocks here while the task is paused, between cases.
                                    task.CheckIsPause();
                                    task.Message = shop.Nickname + ": " + issue.IssueID;
                                }
                                DownloadIssue(issue);
                            }
                            done += list.Count;
                            if (task != null && total > 0)
                                task.PercentProgress = (uint)(done * 100 / total);
                            // Stops on an empty page or when the count reaches the total, so a
                            // total of 0 stops after the first page.
                            if (list.Count == 0 || done >= total)
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // With no error callback the exception propagates and the remaining shops are
                    // not processed. With a callback it is reported and the loop moves to the next
                    // shop.
                    if (error == null)
                        throw;
                    error(shop.Nickname + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// 取纠纷详情、保存，并更新界面上的纠纷单（本地的标签和客服备注保留）
        /// </summary>
        public void DownloadIssue(AliIssueInfo issue)
        {
            IssueQmApi.Current.FillIssueDetail(issue);
            // The local status is derived only after the detail is filled in, because it depends
            // on those fields.
            issue.IssueLocalStatus = AliIssueInfo.SetIssueLocalStatus(issue);
            _dal.Save(issue);
            var old = Items.FirstOrDefault(i => i.IssueID == issue.IssueID);
            // The downloaded case carries no local marks or remark. When a different object for
            // the same case is shown, its local values are copied over so the replacement does not
            // lose them.
            if (old != null && !ReferenceEquals(old, issue))
            {
                issue.Marks = old.Marks;
                issue.LocalRemake = old.LocalRemake;
            }
            // Replaces the entry with the same IssueID, or adds it if there is none.
            Items.InsertOrReplaceForThread(issue, (a, b) => a.IssueID == b.IssueID);
        }

        /// <summary>
        /// 从本地删除纠纷单
        /// </summary>
        public void DeleteIssue(AliIssueInfo issue)
        {
            _dal.Delete(issue.IssueID);
            Items.RemoveForThread(i => i.IssueID == issue.IssueID);
        }

        /// <summary>
        /// 把纠纷单导出为 Excel 文件
        /// </summary>
        public void ImportIssueData(AliIssueInfo[] issues, string fileName)
        {
            // The file extension decides the workbook format passed to ExcelUtility.
            IWorkbook workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(fileName));
            ISheet sheet = workbook.CreateSheet("纠纷");
            string[] titles = { "纠纷编号", "订单编号", "店铺", "买家", "纠纷状态", "纠纷原因", "产品", "数量", "退款上限", "币种", "创建时间", "客服备注" };
            IRow head = sheet.CreateRow(0);
            for (int i = 0; i < titles.Length; i++)
                head.CreateCell(i).SetCellValue(titles[i]);
            for (int r = 0; r < issues.Length; r++)
            {
                var issue = issues[r];
                // When BuyerName is null the buyer id is shown instead. The column order matches
                // titles.
                object[] values = { issue.IssueID.ToString(), issue.OrderID.ToString(), issue.ShopName, issue.BuyerName ?? issue.BuyerID, issue.IssueStatus.GetDisplayName(),
                    issue.ReasonChinese, issue.ProductName, issue.ProductQuantity, issue.LimitRefundAmount, issue.LimitRefundAmountCurrencyCode, issue.GmtCreate.ToString("yyyy-MM-dd HH:mm:ss"), issue.LocalRemake };
                IRow row = sheet.CreateRow(r + 1);
                for (int i = 0; i < values.Length; i++)
                {
                    // Only int and double values become numeric cells. Every other value,
                    // including null, is written as text.
                    if (values[i] is int || values[i] is double)
                        row.CreateCell(i).SetCellValue(Convert.ToDouble(values[i]));
                    else
                        row.CreateCell(i).SetCellValue(Convert.ToString(values[i]));
                }
            }
            // File.Create overwrites an existing file at that path.
            using (var stream = File.Create(fileName))
                workbook.Write(stream);
        }

        /// <summary>
        /// 纠纷所属订单的详情
        /// </summary>
        public AliOrder GetIssueOrderDetail(OnlineShop shop, long orderId)
        {
            return OrderQmApi.Current.GetOrderByOrderId(shop, orderId);
        }

        /// <summary>
        /// 同意买家或平台的方案
        /// </summary>
        public bool AcceptIssue(long issueId, string buyerId, string content, long solutionId, OnlineShop shop)
        {
            return IssueQmApi.Current.AcceptSolution(shop, issueId, buyerId, solutionId);
        }

        /// <summary>
        /// 拒绝对方方案、给出卖家方案：isBuyer 时 returnId 是买家或平台方案的 Id，否则修改卖家方案 disputeplanid；
        /// 退货退款时带上退货地址
        /// </summary>
        public bool SolutionSave(OnlineShop shop, bool isBuyer, string buyerId, long issueId, long? returnId, long? disputeplanid, double refundMoney,
            string currencyCode, string detail, AliIssueSolutionType solutionType, long? buyerAddressId)
        {
            // An empty description is rejected before any API call.
            if (string.IsNullOrWhiteSpace(detail))
                throw new ArgumentException("请填写方案说明");
            // Only one plan id is sent: returnId when answering the buyer, disputeplanid when
            // editing the seller's plan. The buyer address is sent only for return_and_refund.
            return IssueQmApi.Current.SaveSolution(shop, issueId, buyerId, isBuyer ? returnId : null, isBuyer ? null : disputeplanid,
                refundMoney, currencyCode, detail, solutionType, solutionType == AliIssueSolutionType.return_and_refund ? buyerAddressId : null);
        }

        /// <summary>
        /// 上传纠纷证据图片（本地文件或网络图片的地址）
        /// </summary>
        public bool UploadIssueImage(long issueId, string buyerId, string imageUrl, OnlineShop shop)
        {
            if (string.IsNullOrWhiteSpace(imageUrl))
                throw new ArgumentException("请选择图片");
            // A local path such as C:\a.jpg parses as a file URI. The Uri constructor throws on
            // relative paths.
            var uri = new Uri(imageUrl);
            byte[] image;
            if (uri.IsFile)
                image = File.ReadAllBytes(uri.LocalPath);
            else
                using (var client = new System.Net.WebClient())
                    image = client.DownloadData(uri);
            // The extension is sent without its dot. For example, a path ending in "a.png" sends
            // "png".
            return IssueQmApi.Current.UploadImage(shop, issueId, buyerId, image, Path.GetExtension(uri.AbsolutePath).TrimStart('.'));
        }

        /// <summary>
        /// 店铺的发货、揽收、退货地址
        /// </summary>
        public JSON.GTA.Entity.Warehouse.WarehouseAddressInfo GetLogisticsSellerAddresses(OnlineShop shop)
        {
            return QuickOnlineSubmitBLL.Current.GetLogisticsSellerAddresses(shop);
        }

        public void UpdateLocalRemark(long issueId, string remark)
        {
            _dal.UpdateLocalRemark(issueId, remark);
        }

        #region 标签

        /// <summary>
        /// 给纠纷单加上这些标签；有变化时返回 true
        /// </summary>
        public bool AddMark(AliIssueInfo[] issues, MemberMark[] marks)
        {
            // Using |= instead of || makes every mark get tried even after one has already been
            // added.
            return SetMarks(issues, (ref MarkCollection m) =>
            {
                bool changed = false;
                foreach (var mark in marks)
                    changed |= MarkCollection.TryAddMark(ref m, mark);
                return changed;
            });
        }

        public bool RemoveMark(AliIssueInfo[] issues, MemberMark mark)
        {
            return SetMarks(issues, (ref MarkCollection m) => MarkCollection.TryCancelMark(ref m, mark));
        }

        public bool RemoveAllMark(AliIssueInfo[] issues)
        {
            return SetMarks(issues, (ref MarkCollection m) =>
            {
                // An empty or null collection is left unchanged and counts as no change, so
                // nothing is written.
                if (m == null || m.Count == 0)
                    return false;
                m = new MarkCollection();
                return true;
            });
        }

        /// <summary>
        /// 快捷键的标签：纠纷单有该标签时取消，没有时加上
        /// </summary>
        public bool ModifyMark(AliIssueInfo[] issues, MemberMark mark)
        {
            // || short-circuits: if the cancel succeeds, the add is skipped, which gives the
            // toggle.
            return SetMarks(issues, (ref MarkCollection m) => MarkCollection.TryCancelMark(ref m, mark) || MarkCollection.TryAddMark(ref m, mark));
        }

        /// <summary>
        /// ref lets a change replace the whole collection, as RemoveAllMark does, not only edit it.
        /// </summary>
        private delegate bool MarkChange(ref MarkCollection marks);

        /// <summary>
        /// Writes to the DAL only for cases whose marks changed. Returns true if at least one case
        /// changed.
        /// </summary>
        private bool SetMarks(AliIssueInfo[] issues, MarkChange change)
        {
            bool changed = false;
            foreach (var issue in issues)
            {
                MarkCollection marks = issue.Marks;
                if (change(ref marks))
                {
                    issue.Marks = marks;
                    _dal.UpdateMarks(issue);
                    changed = true;
                }
            }
            return changed;
        }

        #endregion
    }
}
