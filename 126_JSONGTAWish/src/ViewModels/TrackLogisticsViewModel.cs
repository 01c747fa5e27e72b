using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.Trackers;
using JSON.Trackers.Entity;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 物流追踪窗口（Views/TrackLogistics）的视图模型：所选订单中有运单号的包裹，逐个查询轨迹（JSON.Trackers），按结果归类；
    /// 标记经订单页的 OrderBLL.SetMarks。
    /// </summary>
    public class TrackLogisticsViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// 包裹的类别（按位，All 为全部）
        /// </summary>
        [Flags]
        public enum CategoryKey
        {
            [Display(Name = "全部")]
            All = 0,
            [Display(Name = "等待查询")]
            WaitQuery = 1,
            [Display(Name = "未查询到")]
            NotQuery = 2,
            [Display(Name = "运输中")]
            Transit = 4,
            [Display(Name = "到达目的国")]
            ArrivedAtDestCountry = 8,
            [Display(Name = "妥投")]
            Delivered = 16,
            [Display(Name = "异常")]
            Exception = 32,
        }

        /// <summary>
        /// 一个包裹（Wish 的包裹即发货单 WishInvoice）与它的查询结果
        /// </summary>
        public class Data : NotifyPropertyBase
        {
            private LogisticsResult _result;
            private CategoryKey _categoryKeys = CategoryKey.WaitQuery;

            public Data(WishInvoice packet)
            {
                Packet = packet;
            }

            public WishInvoice Packet { get; private set; }

            public LogisticsResult Result
            {
                get { return _result; }
                set { _result = value; OnPropertyChanged("Result"); }
            }

            public CategoryKey CategoryKeys
            {
                get { return _categoryKeys; }
                set { _categoryKeys = value; OnPropertyChanged("CategoryKeys"); }
            }
        }

        private bool _isLoading;
        private KeyValuePair<CategoryKey, string> _selectedCategory;

        /// <param name="view">the window that shows it (the queries don't need it)</param>
        public TrackLogisticsViewModel(object view, OrderBLL orderBLL, IEnumerable<WishInvoice> invoices)
        {
            OrderBLL = orderBLL;
            Items = new ObservableCollection<Data>((invoices ?? new WishInvoice[0])
                .Where(invoice => !string.IsNullOrWhiteSpace(invoice.TrackingNumber))
                .Select(invoice => new Data(invoice)));
            Categories = Enum.GetValues(typeof(CategoryKey)).Cast<CategoryKey>()
                .Select(key => new KeyValuePair<CategoryKey, string>(key, key.GetDisplayName())).ToArray();
            _selectedCategory = Categories[0];
            Refresh(Items.ToArray());
        }

        /// <summary>
        /// 订单页的业务对象（标记包裹）
        /// </summary>
        public OrderBLL OrderBLL { get; private set; }

        public ObservableCollection<Data> Items { get; private set; }

        public KeyValuePair<CategoryKey, string>[] Categories { get; private set; }

        public KeyValuePair<CategoryKey, string> SelectedCategory
        {
            get { return _selectedCategory; }
            set { _selectedCategory = value; OnPropertyChanged("SelectedCategory"); }
        }

        /// <summary>
        /// 异常标记按钮自身的项：打开标记管理（MarkItemType.ClearMark）
        /// </summary>
        public MarkItem ExceptionMark
        {
            get { return MarkItem.EditItem; }
        }

        /// <summary>
        /// 订单标记（会员的普通订单标记、取消全部、编辑）
        /// </summary>
        public ObservableCollection<MarkItem> MarkItems
        {
            get { return MarkBLL.Instance.NormalOrderMarks; }
        }

        /// <summary>
        /// 正在查询（查询完以前不能再刷新）
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            private set { _isLoading = value; OnPropertyChanged("IsLoading"); }
        }

        /// <summary>
        /// 在后台重新查询这些包裹
        /// </summary>
        public void Refresh(Data[] items)
        {
            if (items == null || items.Length == 0)
                return;
            IsLoading = true;
            foreach (var item in items)
                item.CategoryKeys = CategoryKey.WaitQuery;
            ThreadProxy.Execute(() =>
            {
                var tracker = new Tracker();
                foreach (var item in items)
                {
                    item.Result = tracker.Track(item.Packet.TrackingNumber, GetLogisticsType(item.Packet.ShippingProvider));
                    item.CategoryKeys = GetCategory(item.Result.Status);
                }
            }, result => IsLoading = false);
        }

        /// <summary>
        /// 承运商对应的查询渠道：中国邮政查邮政，其余查菜鸟
        /// </summary>
        private static LogisticsType GetLogisticsType(string carrier)
        {
            return carrier != null && carrier.Replace(" ", string.Empty).IndexOf("ChinaPost", StringComparison.OrdinalIgnoreCase) >= 0
                ? LogisticsType.GlobalPostal
                : LogisticsType.International;
        }

        private static CategoryKey GetCategory(LogisticsStatus status)
        {
            switch (status)
            {
                case LogisticsStatus.None:
                case LogisticsStatus.OrderNotExists:
                    return CategoryKey.NotQuery;
                case LogisticsStatus.ArrivedAtDestCountry:
                case LogisticsStatus.WaitSignin:
                    return CategoryKey.ArrivedAtDestCountry | CategoryKey.Transit;
                case LogisticsStatus.Signin:
                case LogisticsStatus.Delivered:
                    return CategoryKey.Delivered;
                case LogisticsStatus.DepartFromOriginalCountryExc:
                case LogisticsStatus.ArrivedAtDestCountryExc:
                case LogisticsStatus.SigninExc:
                case LogisticsStatus.Return:
                case LogisticsStatus.ShippingOverTime:
                case LogisticsStatus.NotLazadaOrder:
                case LogisticsStatus.Exception:
                    return CategoryKey.Exception;
                default:
                    return CategoryKey.Transit;
            }
        }
    }
}
