/*
 * View model behind the overseas pairing dialog. It holds the editable rows, the overwrite flag,
 * the busy flag and the selected company, and it builds the add request sent through the SKU
 * pairing client. Save runs through the window's background proxy. It either throws one combined
 * error or returns the client's response, which the window then uses to replace Data.
 */
using JSON.GTA.API.Contract.Client;
using JSON.GTA.API.Contract.Entity.SkuPairing;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Ali.Views.OverseaLocation
{
    class AddOverseaLocationViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the subscribers of PropertyChanged, which the explicit add and remove accessors
        /// combine into and take out of.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }


        /// <summary>
        /// Raises PropertyChanged only when there is a subscriber; every setter below calls it only
        /// on a real change, so assigning an equal value is silent.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _waitMessage;
        /// <summary>
        /// 等待消息
        /// </summary>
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
        private bool _isWaiting;
        /// <summary>
        /// 是否处于等待状态
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// Sent with the request as its IsCover flag.
        /// </summary>
        private bool _isCover;
        /// <summary>
        /// 是否覆盖
        /// </summary>
        public bool IsCover
        {
            get { return _isCover; }
            set
            {
                if (_isCover != value)
                {
                    _isCover = value;
                    OnPropertyChanged("IsCover");
                }
            }
        }

        private LogisticsCompanyEnum _company;
        /// <summary>
        /// 当前物流公司
        /// </summary>
        public LogisticsCompanyEnum Company
        {
            get { return _company; }
            set
            {
                if (_company != value)
                {
                    _company = value;
                    OnPropertyChanged("Company");
                }
            }
        }

        /// <summary>
        /// Starts as an empty collection, so Data is not null when the constructor adds its first
        /// row.
        /// </summary>
        private ObservableCollection<SaveResult> _data = new ObservableCollection<SaveResult>();

        public SkuPairingClient _client;

        public ObservableCollection<SaveResult> Data
        {
            get
            {
                return _data;
            }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// Gets the client first, then seeds one blank row with Index 1 so the grid opens with a
        /// row to fill in.
        /// </summary>
        public AddOverseaLocationViewModels(LogisticsCompanyEnum company)
        {
            _client = ApiClient.GetSkuPairingClient();
            Data.Add(new SaveResult() { Index = 1 });
            Company = company;
        }

        public PlusResponse Save()
        {
            // Rows whose Error text is not blank are collected lazily and checked before any
            // request is made.
            var result = Data.Where(o => !string.IsNullOrWhiteSpace(o.Error));
            if (result.IsEmptyAndGreaterThanZero())
            {
                // Their messages are joined with CRLF into one exception message, one line per
                // row.
                throw new Exception(string.Join("\r\n", result.Select(o => o.Error)));
            }
            // Only rows not yet saved are sent, reduced to their two SKUs. The company is sent as
            // the decimal text of its enum value, so a member whose value is 3 gives "3".
            return _client.AddResponse(new AddNewRequest()
            {
                IsCover = IsCover,
                Data = Data.Where(o => o.IsSave == false).Select(o => new SkuPairingSave()
                {
                    ProductSku = o.ProductSku,
                    WareHouseSku = o.WareHouseSku
                }).ToArray(),
                OverseasWarehouseCode = ((int)Company).ToString()
            });
        }
    }
}
