/*
 * Models the rows of a bulk dispute-refusal screen. Each IssueRefused row carries read-only
 * details of the dispute, its product and the other party's unaccepted plan. It also holds the
 * seller's counter-plan (type, refund, note, evidence images, return address) and the submission
 * outcome. Only the seller-side and outcome properties notify, and each notifies only when the new
 * value differs. EvidenceImages ties an image to its row through MainIndex, which matches the
 * row's Index, and keeps its own position in Index.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 批量拒绝纠纷的一行：纠纷的一个未达成方案，卖家给出的退款方案（金额、类型、说明、证据图片、退货地址）与提交结果
    /// </summary>
    public class IssueRefused : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties the seller edits or the submission updates; only these
        /// raise PropertyChanged.
        /// </summary>
        private AliIssueSolutionType _solutionType;
        private double _refundMoney;
        private string _detail;
        private ObservableCollection<EvidenceImages> _issuesEvidenceImages;
        private Address _address;
        private WarehouseSubmitStatus _submitStatus;
        private string _message;

        /// <summary>
        /// 行号（从 1 起），界面按它找到这一行
        /// </summary>
        public int Index { get; set; }
        public OnlineShop CurrentShop { get; set; }
        public long IssueID { get; set; }
        public AliIssueStatusEnum IssueStatus { get; set; }
        public string ReasonChinese { get; set; }
        public double LimitRefundAmount { get; set; }
        public int LotNum { get; set; }
        public double ProductAmount { get; set; }
        public long ProductID { get; set; }
        public string ProductImageURI { get; set; }
        public string ProductName { get; set; }
        public int ProductQuantity { get; set; }
        public string ProductUnit { get; set; }
        public string ProductURI { get; set; }
        public string SkuCode { get; set; }
        public string SkuProperties { get; set; }
        public string BuyerID { get; set; }

        /// <summary>
        /// 对方方案的退款金额
        /// </summary>
        public AliIssueMoney RefundMoneyPost { get; set; }
        /// <summary>
        /// 方案提出方（买家、卖家、平台）
        /// </summary>
        public MenberType SolutionOwner { get; set; }
        /// <summary>
        /// 对方方案的类型
        /// </summary>
        public AliIssueSolutionType SolutionPlanType { get; set; }
        /// <summary>
        /// 对方方案的留言
        /// </summary>
        public string Content { get; set; }
        public string CurrencyCode { get; set; }
        /// <summary>
        /// 对方方案的 Id
        /// </summary>
        public long PlanId { get; set; }
        /// <summary>
        /// 可选的方案类型
        /// </summary>
        public AliIssueSolutionType[] AliIssueSolutionTypes { get; set; }
        /// <summary>
        /// 卖家在平台登记的地址，退货地址从 RefundAddress 中选
        /// </summary>
        public WarehouseAddressInfo SellerAddress { get; set; }

        /// <summary>
        /// 卖家方案类型
        /// </summary>
        public AliIssueSolutionType SolutionType
        {
            get { return _solutionType; }
            // Setting the same plan type again raises nothing, and nameof keeps the notified name
            // in step with the property name.
            set { if (_solutionType != value) { _solutionType = value; OnPropertyChanged(nameof(SolutionType)); } }
        }

        /// <summary>
        /// 卖家方案的退款金额
        /// </summary>
        public double RefundMoney
        {
            get { return _refundMoney; }
            // The comparison is exact, so any change in the amount, however small, raises a
            // notification.
            set { if (_refundMoney != value) { _refundMoney = value; OnPropertyChanged(nameof(RefundMoney)); } }
        }

        /// <summary>
        /// 卖家方案的说明
        /// </summary>
        public string Detail
        {
            get { return _detail; }
            set { if (_detail != value) { _detail = value; OnPropertyChanged(nameof(Detail)); } }
        }

        public ObservableCollection<EvidenceImages> IssuesEvidenceImages
        {
            get { return _issuesEvidenceImages; }
            // Only replacing the collection goes through this setter. Adding or removing images on
            // the current collection is reported by the ObservableCollection's own
            // CollectionChanged event.
            set { if (_issuesEvidenceImages != value) { _issuesEvidenceImages = value; OnPropertyChanged(nameof(IssuesEvidenceImages)); } }
        }

        /// <summary>
        /// 退货退款时的退货地址
        /// </summary>
        public Address Address
        {
            get { return _address; }
            set { if (_address != value) { _address = value; OnPropertyChanged(nameof(Address)); } }
        }

        public WarehouseSubmitStatus SubmitStatus
        {
            get { return _submitStatus; }
            set { if (_submitStatus != value) { _submitStatus = value; OnPropertyChanged(nameof(SubmitStatus)); } }
        }

        public string Message
        {
            get { return _message; }
            set { if (_message != value) { _message = value; OnPropertyChanged(nameof(Message)); } }
        }

        /// <summary>
        /// The attribute targets the compiler-generated field behind the event, so binary
        /// serialization leaves subscribers out.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call reads the delegate once, so with no handler nothing is
            // invoked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 纠纷证据图片：MainIndex 是所属行（IssueRefused.Index），Index 是它在该行图片中的位置
    /// </summary>
    public class EvidenceImages : INotifyPropertyChanged
    {
        private int _index;

        /// <summary>
        /// Needs the URL plus both indexes; there is no parameterless constructor.
        /// </summary>
        public EvidenceImages(string imageUrl, int mainIndex, int index)
        {
            ImageUrl = imageUrl;
            MainIndex = mainIndex;
            // Writes the field directly, so constructing an image raises no Index notification.
            _index = index;
        }

        public string ImageUrl { get; private set; }

        /// <summary>
        /// ImageUrl and MainIndex are fixed once built; only Index can change later, and it
        /// notifies when it does.
        /// </summary>
        public int MainIndex { get; private set; }

        public int Index
        {
            get { return _index; }
            set { if (_index != value) { _index = value; OnPropertyChanged(nameof(Index)); } }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
