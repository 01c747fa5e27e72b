/*
 * Overwrites an item's store category number with one chosen in an Info argument, or leaves it as
 * is when no category has been chosen. Info is created with the current shop and gets a StoreBLL
 * from it. Each site choice tells that StoreBLL to refresh store details for the site, and the
 * category id is chosen afterwards. Validation reports an empty-value message while the id is
 * still null.
 */
using System;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.BatchEditBase;
using System.ComponentModel;
using JSON.GTA.Ebay.BLL;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    /// <summary>
    /// 更改ebay店铺处理器类。
    /// </summary>
    class AlterEbayStoreProcessor : ProcessorBase<long, AlterEbayStoreProcessor.Info>
    {
        /// <summary>
        /// Kept only to hand to each new Info built by GetArgumentDefault.
        /// </summary>
        OnlineShop _currentShop;

        /// <summary>
        /// 实例化更改ebay店铺处理器类。
        /// </summary>
        /// <param name="currentShop">当前平台。</param>
        public AlterEbayStoreProcessor(OnlineShop currentShop)
        {
            this._currentShop = currentShop;
        }

        /// <summary>
        /// Title属性。
        /// </summary>
        public override string Title
        {
            get { return lang.AlterEbayStoreProcessorTitle; }
        }

        /// <summary>
        /// 当在派生类中重写时，获取模版的键值。
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "AlterEbayStoreProcessor"; }
        }

        /// <summary>
        /// 获取更改ebay店铺处理器类相关参数。
        /// </summary>
        /// <returns>更改ebay店铺处理器类相关参数。</returns>
        protected override AlterEbayStoreProcessor.Info GetArgumentDefault()
        {
            return new AlterEbayStoreProcessor.Info(this._currentShop);
        }

        /// <summary>
        /// 处理值。
        /// </summary>
        /// <param name="value">值。</param>
        /// <param name="argument">处理参数。</param>
        /// <returns>返回处理后的值。</returns>
        protected override long Process(long value, AlterEbayStoreProcessor.Info argument)
        {
            // Without a chosen category the incoming value is returned; otherwise it is replaced,
            // so 5 with a chosen 12 becomes 12.
            if (argument.StoreCategoryID.HasValue)
            {
                value = argument.StoreCategoryID.Value;
            }
            return value;
        }

        /// <summary>
        /// ebay店铺类选项信息类。
        /// </summary>
        public new class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            private OnlineShop _currentShop;
            private StoreBLL _storeBLL;

            /// <summary>
            /// 实例化更改ebay店铺处理器类相关参数。
            /// </summary>
            /// <param name="currentShop">当前平台。</param>
            public Info(OnlineShop currentShop)
            {
                this._currentShop = currentShop;
                // Resolved once per argument object and reused by every later SelectedSiteId
                // assignment.
                _storeBLL = StoreBLL.EnsureInstances(currentShop);
            }


            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private int? _selectedSiteId;

            /// <summary>
            /// 获取或设置所选择的站点。
            /// </summary>
            public int? SelectedSiteId
            {
                get { return _selectedSiteId; }
                set
                {
                    if (_selectedSiteId != value)
                    {
                        _selectedSiteId = value;
                    }
                    // The notification and the refresh run on every assignment, even when the
                    // value is unchanged, so selecting the same site again refreshes again. The
                    // refresh runs after the notification and is called with false as its second
                    // argument.
                    OnPropertyChanged("SelectedSiteId");
                    _storeBLL.RefreshStoreDetails(_selectedSiteId.Value, false);
                }
            }

            private long? _storeCategoryID;

            /// <summary>
            /// 获取或设置ebay店铺ID。
            /// </summary>
            public long? StoreCategoryID
            {
                get { return _storeCategoryID; }
                set
                {
                    if (_storeCategoryID != value)
                    {
                        _storeCategoryID = value;
                    }
                    // Also notifies on every assignment, whether or not the value changed.
                    OnPropertyChanged("StoreCategoryID");
                }
            }

            public string Error
            {
                get
                {
                    // Only StoreCategoryID is validated, so the site choice never produces an
                    // error here.
                    string[] properties = new string[]{
                    this["StoreCategoryID"]};

                    return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // A null id is the only failure; any number, including 0 or a negative one,
                    // passes.
                    if (columnName == "StoreCategoryID")
                    {
                        if (this.StoreCategoryID == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                    }

                    return string.Empty;
                }
            }
        }
    }
}
