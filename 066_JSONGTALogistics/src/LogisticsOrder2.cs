/*
 * Holds one package as submitted to a carrier. The constructor fixes the inputs, totals are
 * derived from the product list on every read, and a logistics component fills in fields such as
 * NewLogistics, IsSubmited and Message after submission. Only Message and ThirdChannel raise
 * PropertyChanged, so a bound view refreshes for those two but not for the other settable
 * properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 提交到物流公司的订单(平台的一个包裹)，物流组件提交后把结果写入NewLogistics
    /// </summary>
    public class LogisticsOrder2 : INotifyPropertyChanged
    {
        /// <param name="number">订单号(包裹号)</param>
        /// <param name="receiver">收件人</param>
        /// <param name="oldLogistics">包裹原有的物流信息</param>
        /// <param name="products">商品</param>
        /// <param name="remark">备注</param>
        /// <param name="source">平台的包裹</param>
        /// <param name="currentShop">店铺</param>
        public LogisticsOrder2(string number, Addresser2 receiver, LogisticsResult2 oldLogistics, IEnumerable<LogisticsProduct2> products,
            string remark, object source, OnlineShop currentShop)
        {
            Number = number;
            Receiver = receiver;
            OldLogistics = oldLogistics;
            // Copies the products into a new list once, so later changes to the passed sequence do
            // not alter the order. A null products argument throws here.
            Products = new ReadOnlyCollection<LogisticsProduct2>(products.ToList());
            Remark = remark;
            Source = source;
            CurrentShop = currentShop;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name only when there is a subscriber.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Number { get; private set; }

        public Addresser2 Receiver { get; private set; }

        public LogisticsResult2 OldLogistics { get; private set; }

        public ReadOnlyCollection<LogisticsProduct2> Products { get; private set; }

        public string Remark { get; private set; }

        /// <summary>
        /// 平台的包裹
        /// </summary>
        public object Source { get; private set; }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 物流组件提交后的结果，未提交时为null
        /// </summary>
        public LogisticsResult2 NewLogistics { get; set; }

        /// <summary>
        /// 是否已提交
        /// </summary>
        public bool IsSubmited { get; set; }

        /// <summary>
        /// Backing field for Message. Assign through the property so the change is announced.
        /// </summary>
        private string _message;
        /// <summary>
        /// 提交的提示信息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// 商品总数
        /// </summary>
        public int Quantity
        {
            // Totals are recomputed from Products on each read and never raise change
            // notifications.
            get { return Products.Sum(p => p.Quantity); }
        }

        /// <summary>
        /// 总申报价值
        /// </summary>
        public double DeclareValue
        {
            // A product with no declared value counts as 0, so values 2.5 × 2 and null × 3 give 5.
            get { return Products.Sum(p => (p.DeclareValue ?? 0) * p.Quantity); }
        }

        /// <summary>
        /// 总申报重量
        /// </summary>
        public double DeclareWeight
        {
            // Weight follows the same rule, so 0.3 × 2 plus a null weight × 4 gives 0.6.
            get { return Products.Sum(p => (p.DeclareWeight ?? 0) * p.Quantity); }
        }

        /// <summary>
        /// 英文申报品名(第一个商品的)
        /// </summary>
        public string TradeName
        {
            // Uses only the first product's name. With no products the result is null.
            get { return Products.Select(p => p.TradeNameEn).FirstOrDefault(); }
        }

        /// <summary>
        /// 中文申报品名(第一个商品的)
        /// </summary>
        public string TradeNameCN
        {
            get { return Products.Select(p => p.TradeNameCn).FirstOrDefault(); }
        }

        /// <summary>
        /// 收件人税号
        /// </summary>
        public string DutyCpf { get; set; }

        /// <summary>
        /// 订单的标记
        /// </summary>
        public MarkCollection Marks { get; set; }

        /// <summary>
        /// IOSS号
        /// </summary>
        public string IossNum { get; set; }

        /// <summary>
        /// 欧盟税务类型
        /// </summary>
        public EUOrderType AlreadyTaxedType { get; set; }

        /// <summary>
        /// 收件地址是否已按OAID取得
        /// </summary>
        public bool IsGainOaAddress { get; set; }

        /// <summary>
        /// 速卖通线上发货渠道
        /// </summary>
        public SmtOnlineChannel SmtOnlineWay { get; set; }

        /// <summary>
        /// Changing the channel notifies bound views, unlike SmtOnlineWay above.
        /// </summary>
        private ThirdChannel _thirdChannel;
        /// <summary>
        /// 线上发货对应的物流公司渠道
        /// </summary>
        public ThirdChannel ThirdChannel
        {
            get { return _thirdChannel; }
            set
            {
                _thirdChannel = value;
                OnPropertyChanged("ThirdChannel");
            }
        }
    }
}
