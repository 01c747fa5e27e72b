using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Order = JSON.GTA.Ali.BLL.Order;

namespace JSON.GTA.Ali.Views.Message
{
    /// <summary>
    /// The message task of SendMessage2: one SendMessageTaskRecordData2 per recipient (buyer, order or
    /// conversation), one template text with [argument] and [emoji] placeholders, an optional
    /// picture. Each row is sent through Message2BLL (SendMessageTaskRecordData2.OnExecute). A record
    /// made with a shop sends from it; one made without sends each row from its own shop
    /// (MessageArguments.AliShopId). The evaluation-urging window (SendMessage2(MsgSources, orderBLL))
    /// starts with no rows and gathers the orders first (CaptureEvaluationOrders). The shop is not
    /// serialized: it is found again by its identity.
    /// </summary>
    [Serializable]
    public class SendMessageTaskRecord2 : TaskRecordBase
    {
        [NonSerialized]
        private OnlineShop _currentShop;
        [NonSerialized]
        private Order _orderBLL;
        [NonSerialized]
        private bool _isWaiting;
        [NonSerialized]
        private string _waitMessage;
        private string _content;
        private string _imageUri;
        private Dictionary<long, string> _shopImages;

        public SendMessageTaskRecord2(OnlineShop currentShop, bool isTask, MsgSources msgSource, SendMessageTaskRecordData2[] datas)
            : base(CreateTitle(currentShop, msgSource, datas == null ? 0 : datas.Length), isTask, datas)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");
            _currentShop = currentShop;
            ShopIdentity = currentShop.ShopIdentity;
            Initialize(msgSource);
        }

        public SendMessageTaskRecord2(bool isTask, MsgSources msgSource, SendMessageTaskRecordData2[] datas)
            : base(CreateTitle(null, msgSource, datas == null ? 0 : datas.Length), isTask, datas)
        {
            Initialize(msgSource);
        }

        /// <summary>
        /// 一键催评：the rows come later, from the orders of the order page's shop waiting for the
        /// buyer's evaluation
        /// </summary>
        public SendMessageTaskRecord2(object orderBLL, MsgSources msgSource)
            : base(CreateTitle(null, msgSource, 0), true, new SendMessageTaskRecordData2[0])
        {
            _orderBLL = orderBLL as Order;
            if (_orderBLL != null)
            {
                _currentShop = _orderBLL.CurrentShop;
                ShopIdentity = _currentShop.ShopIdentity;
            }
            Initialize(msgSource);
        }

        private void Initialize(MsgSources msgSource)
        {
            MsgSource = msgSource;
            // The message centre takes 3000 characters, an order message 1500 (as SendMessageTaskRecord)
            AllowContentLength = msgSource == MsgSources.MsgCenter ? 3000 : 1500;
            VerifyColumns.Add("Content");
        }

        public MsgSources MsgSource { get; private set; }

        public int AllowContentLength { get; private set; }

        public string ShopIdentity { get; private set; }

        /// <summary>
        /// The record's shop; null for a record whose rows carry their own shops, or when this user no
        /// longer has the shop.
        /// </summary>
        public OnlineShop CurrentShop
        {
            get
            {
                if (_currentShop == null && !string.IsNullOrEmpty(ShopIdentity))
                    _currentShop = AppContext.AssociatedShops.FirstOrDefault(s => s.ShopIdentity == ShopIdentity);
                return _currentShop;
            }
        }

        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// The picture sent with the message: a local file or a web address
        /// </summary>
        public string ImageUri
        {
            get { return _imageUri; }
            set
            {
                if (_imageUri != value)
                {
                    _imageUri = value;
                    _shopImages = null;
                    OnPropertyChanged("ImageUri");
                }
            }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                _isWaiting = value;
                OnPropertyChanged("IsWaiting");
            }
        }

        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                _waitMessage = value;
                OnPropertyChanged("WaitMessage");
            }
        }

        public override bool CanView
        {
            get { return true; }
        }

        public override bool CanEdit
        {
            get { return (CurrentShop != null || string.IsNullOrEmpty(ShopIdentity)) && base.CanEdit; }
        }

        protected override void View()
        {
            SendMessage2.ShowMessage(this, null);
        }

        /// <summary>
        /// The shops the rows are sent from
        /// </summary>
        private OnlineShop[] SendingShops()
        {
            if (CurrentShop != null)
                return new[] { CurrentShop };
            var ids = Datas.OfType<SendMessageTaskRecordData2>().Select(d => d.Arguments.AliShopId).Distinct().ToArray();
            return AppContext.AssociatedShops.Where(s => ids.Contains(s.ShopId)).ToArray();
        }

        /// <summary>
        /// Puts the picture into the photo bank of each sending shop (a web address is sent as it is);
        /// the addresses by shop go with the rows.
        /// </summary>
        public void ImageUpload()
        {
            if (string.IsNullOrWhiteSpace(ImageUri))
            {
                _shopImages = null;
                return;
            }
            var images = new Dictionary<long, string>();
            {
                bool isLocal = !Uri.IsWellFormedUriString(ImageUri, UriKind.Absolute) || new Uri(ImageUri).IsFile;
                foreach (var shop in SendingShops())
                {
                    if (!isLocal)
                    {
                        images[shop.ShopId] = ImageUri;
                        continue;
                    }
                    UploadImageResult result = new ImageBLL(shop).UploadImage(ImageUri, Path.GetFileName(ImageUri));
                    if (result == null || result.Status != UploadImageStatus.SUCCESS && result.Status != UploadImageStatus.DUPLICATE)
                        throw new Exception(string.Format("图片上传到 {0} 的图片银行失败", shop.Nickname));
                    images[shop.ShopId] = result.PhotobankUrl;
                }
            }
            _shopImages = images;
        }

        /// <summary>
        /// 获取线上等待买家评价的订单: the shop's orders in the evaluation list whose buyer has not
        /// evaluated yet, read through the order page's BLL; null when there is none.
        /// </summary>
        public AliOrder[] CaptureEvaluationOrders(BackgroundWorker worker)
        {
            if (_orderBLL == null)
                throw new InvalidOperationException("没有订单页的店铺");
            var shop = _orderBLL.CurrentShop;
            var orders = new List<AliOrder>();
            int page = 1, pageEnd = 1;
            const int pageSize = 50;
            while (page <= pageEnd && (worker == null || !worker.CancellationPending))
            {
                int totalCount;
                long[] ids = OrderQmApi.Current.GetSellerEvaluationOrderList(shop, page, pageSize, out totalCount);
                if (page == 1)
                    pageEnd = (totalCount + pageSize - 1) / pageSize;
                if (ids == null || ids.Length == 0)
                    break;
                var evaluations = OrderQmApi.Current.EvaluationListorderevaluationGet(shop, ids);
                foreach (var id in ids)
                {
                    if (worker != null && worker.CancellationPending)
                        break;
                    bool buyerEvaluated = evaluations.Any(e => (e.ParentOrderId == id || e.OrderId == id) && !string.IsNullOrWhiteSpace(e.BuyerEvaluation));
                    if (buyerEvaluated)
                        continue;
                    var order = _orderBLL.GetOrderForLocalOrOnline(id);
                    if (order != null)
                        orders.Add(order);
                }
                WaitMessage = string.Format("获取线上等待买家评价的订单({0}/{1})……", page, pageEnd);
                page++;
            }
            return orders.Count == 0 ? null : orders.ToArray();
        }

        protected override string Verify(string columnName)
        {
            if (columnName == "Content")
            {
                if (string.IsNullOrWhiteSpace(Content) && string.IsNullOrWhiteSpace(ImageUri))
                    return lang.MessageContentNoEmpty;
                if (Content != null && Content.Length > AllowContentLength)
                    return string.Format(lang.MessageContentToolLength, GetMsgSourceTitle(MsgSource), AllowContentLength, Content.Length - AllowContentLength);
                if (Content != null)
                {
                    // [name] is an argument or an emoji meaning; any other name is refused
                    var emojis = AliEmojis();
                    foreach (var key in Regex.Matches(Content, @"\[([^\]]+)\]").Cast<Match>().Select(m => m.Groups[1].Value).Distinct())
                    {
                        if (!SendMessageTaskRecordData2.ArgumentKeys.Contains(key) && !emojis.Any(e => e.Meaning == key))
                            return string.Format(lang.MessageContentInvalidAgrumentKey, key);
                    }
                }
                return string.Empty;
            }
            return base.Verify(columnName);
        }

        /// <summary>
        /// By position, as SendMessageTaskRecordData2.OnExecute reads them: the BLL, the text, the
        /// record's shop (null: each row's own), the source's name, the picture by shop, the emojis.
        /// </summary>
        protected override object[] GetExecuteSingleArguments()
        {
            if (_shopImages == null && !string.IsNullOrWhiteSpace(ImageUri))
                ImageUpload();
            return new object[] { Message2BLL.Current, Content ?? string.Empty, CurrentShop, MsgSource.ToString(), _shopImages, AliEmojis() };
        }

        private static List<AliEmoji> AliEmojis()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Platforms", "Ali", "Data", "AliEmoji.txt");
            return File.Exists(path) ? SerializeHelper.Deserialize<List<AliEmoji>>(path, SerializeType.Xml) : new List<AliEmoji>();
        }

        private static string CreateTitle(OnlineShop currentShop, MsgSources msgSource, int count)
        {
            return string.Format(lang.SendMessageTaskRecordTitle, currentShop == null ? string.Empty : currentShop.Nickname, count, GetMsgSourceTitle(msgSource));
        }

        /// <summary>
        /// The source's title, as the first message task gives it.
        /// </summary>
        public static object GetMsgSourceTitle(MsgSources msgSource)
        {
            return SendMessageTaskRecord.GetMsgSourceTitle(msgSource);
        }
    }
}
