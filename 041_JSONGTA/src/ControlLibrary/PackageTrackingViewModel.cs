using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using JSON.GTA.Entity;
using JSON.Trackers;
using JSON.Trackers.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 各平台物流追踪窗口（eBay、Wish 的 TrackLogistics）的视图模型：有运单号的包裹，在后台逐个查询轨迹（JSON.Trackers），
    /// 按结果归类（CategoryKey，按位）。TPacket 为平台的包裹。
    /// </summary>
    public abstract class PackageTrackingViewModel<TPacket> : NotifyPropertyBase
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
        /// 一个包裹与它的查询结果
        /// </summary>
        public class Data : NotifyPropertyBase
        {
            private LogisticsResult _result;
            private CategoryKey _categoryKeys = CategoryKey.WaitQuery;

            public Data(TPacket packet)
            {
                Packet = packet;
            }

            public TPacket Packet { get; private set; }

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

        private readonly Func<TPacket, string> _trackingNumber;
        private readonly Func<TPacket, string> _carrier;
        private bool _isLoading;
        private KeyValuePair<CategoryKey, string> _selectedCategory;

        /// <param name="packets">the packets; those without a tracking number are left out</param>
        /// <param name="trackingNumber">a packet's tracking number</param>
        /// <param name="carrier">a packet's carrier (China Post's are queried at China Post)</param>
        protected PackageTrackingViewModel(IEnumerable<TPacket> packets, Func<TPacket, string> trackingNumber, Func<TPacket, string> carrier)
        {
            _trackingNumber = trackingNumber;
            _carrier = carrier;
            Items = new ObservableCollection<Data>((packets ?? new TPacket[0])
                .Where(packet => !string.IsNullOrWhiteSpace(trackingNumber(packet)))
                .Select(packet => new Data(packet)));
            Categories = Enum.GetValues(typeof(CategoryKey)).Cast<CategoryKey>()
                .Select(key => new KeyValuePair<CategoryKey, string>(key, key.GetDisplayName())).ToArray();
            _selectedCategory = Categories[0];
            Refresh(Items.ToArray());
        }

        public ObservableCollection<Data> Items { get; private set; }

        public KeyValuePair<CategoryKey, string>[] Categories { get; private set; }

        public KeyValuePair<CategoryKey, string> SelectedCategory
        {
            get { return _selectedCategory; }
            set { _selectedCategory = value; OnPropertyChanged("SelectedCategory"); }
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
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    var tracker = new Tracker();
                    foreach (var item in items)
                    {
                        item.Result = tracker.Track(_trackingNumber(item.Packet), GetLogisticsType(_carrier(item.Packet)));
                        item.CategoryKeys = GetCategory(item.Result.Status);
                    }
                }
                finally
                {
                    IsLoading = false;
                }
            });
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
