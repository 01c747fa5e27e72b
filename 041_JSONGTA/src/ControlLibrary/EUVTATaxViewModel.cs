/*
 * Loads stored EU VAT tax entries, merges them with the shops in AppContext.AssociatedShops and
 * exposes the result for binding through property-change notifications. Load runs from the
 * constructor via ThreadProxy and gives Datas and DisplayDatas the same array; Contains then
 * replaces DisplayDatas with a filtered copy while Datas keeps every entry. IsWaiting and
 * WaitMessage carry the busy state during loading, and Save passes an array straight to
 * SettingBLL.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JSON.GTA.ControlLibrary
{
    public class EUVTATaxViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Obtained once in the constructor and shared by Load and Save.
        /// </summary>
        private SettingBLL settingBLL;

        public EUVTATaxViewModel()
        {
            this.settingBLL = SettingBLL.CreateInstance();

            this.Load();
        }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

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
        /// Raises only when a handler is attached; each setter below calls it only after the value
        /// actually changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private EUVTATax[] _datas;

        public EUVTATax[] Datas
        {
            get
            {
                return _datas;
            }

            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged(nameof(Datas));
                }
            }
        }

        /// <summary>
        /// Either the same array as Datas or a filtered copy from Contains; the filtered copy holds
        /// the same EUVTATax objects, so an edit made through one is seen through the other.
        /// </summary>
        private EUVTATax[] _displayDatas;

        public EUVTATax[] DisplayDatas
        {
            get
            {
                return _displayDatas;
            }

            set
            {
                if (_displayDatas != value)
                {
                    _displayDatas = value;
                    OnPropertyChanged(nameof(DisplayDatas));
                }
            }
        }


        private bool _isWaiting;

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
                    _isWaiting = value;

                    OnPropertyChanged(nameof(IsWaiting));

                    // Turning the busy state off also sets WaitMessage to null; the callers below
                    // then set it to an empty string, which raises a second change from null to
                    // "".
                    if (!_isWaiting)
                    {
                        WaitMessage = null;
                    }
                }
            }
        }

        private string _waitMessage;

        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }

            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;

                    OnPropertyChanged(nameof(WaitMessage));
                }
            }
        }


        public EUVTATaxType[] EUVTATaxTypes
        {
            get
            {
                return _eUVTATaxType;
            }

            set
            {
                if (_eUVTATaxType != value)
                {
                    _eUVTATaxType = value;

                    OnPropertyChanged(nameof(EUVTATaxTypes));
                }
            }
        }

        /// <summary>
        /// Starts with a single element, the enum's default value, and stays so unless
        /// EUVTATaxTypes is assigned.
        /// </summary>
        private EUVTATaxType[] _eUVTATaxType = new EUVTATaxType[] { default(EUVTATaxType) };

        public void Contains(string text)
        {
            // Empty or whitespace-only text restores the full list by pointing DisplayDatas at
            // Datas itself; otherwise the test is a case-sensitive substring match on the shop
            // nickname, so "Store" matches "MyStore" but not "mystore".
            if (string.IsNullOrWhiteSpace(text))
            {
                this.DisplayDatas = Datas;

            }
            else
            {
                this.DisplayDatas = this.Datas.Where(o => o.OnlineShop.Nickname.Contains(text)).ToArray();
            }
        }

        public void Load()
        {
            this.IsWaiting = true;
            this.WaitMessage = "正在读取配置....";

            ThreadProxy.Execute(settingBLL.GetEUVTATaxs,
                (obj) =>
                {
                    this.IsWaiting = false;
                    WaitMessage = "";

                    // On error the message is shown and Datas keeps its previous value, which is
                    // null on the first load from the constructor.
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                        return;
                    }

                    var result = obj.Result as List<EUVTATax>;

                    //数据库没有数据,构造一个默认的
                    var datas = new List<EUVTATax>();
                    // One entry is built per associated shop, so stored rows for shops outside
                    // AssociatedShops are dropped and shops without a stored row keep the default
                    // Tax.
                    foreach (var item in AppContext.AssociatedShops)
                    {
                        EUVTATax eUVTATax = new EUVTATax
                        {
                            OnlineShop = item
                        };

                        // Matches by ShopId and takes the first stored row when several share an
                        // id; only Tax is copied, EUVTATaxType stays at its default.
                        if (result.IsEmptyAndGreaterThanZero() && result.FirstOrDefault(o => o.OnlineShop.ShopId == item.ShopId) != null)
                        {
                            eUVTATax.Tax = result.FirstOrDefault(o => o.OnlineShop.ShopId == item.ShopId).Tax;
                        }

                        datas.Add(eUVTATax);
                    }

                    // Both properties receive the same array, so the list starts unfiltered.
                    DisplayDatas = Datas = datas.ToArray();

                }
            );
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public bool Save(EUVTATax[] datas)
        {
            // Returns what SaveEUVTATaxs reports; the manager window decides success from the
            // callback's HasError, not from this bool.
            return settingBLL.SaveEUVTATaxs(datas);
        }
    }
}
