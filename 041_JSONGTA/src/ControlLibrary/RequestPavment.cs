/*
 * Editable model for one payment request: a message, a repeat interval in hours, and a set of Ali
 * shops it applies to. It implements IDataErrorInfo, so WPF bindings and the save button use the
 * same checks. ToRequestPaymentAPI turns it into the service's RequestPayment. Shop choices are
 * ShopItem objects built from AppContext.AssociatedShops when the model is created.
 */
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Spire.Pdf;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 请求付款模型
    /// </summary>
    public class RequestPavment : PropertyChangedObject, IDataErrorInfo
    {
        #region 属性
        /// <summary>
        /// Display position in the list, assigned from 1 by ToRequestPavments.
        /// </summary>
        private int _index;
        /// <summary>
        /// 索引
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }


        /// <summary>
        /// 序列号
        /// </summary>
        public int SeqId { get; set; }

        private string _Message;

        /// <summary>
        /// 请求付款说明
        /// </summary>
        public string Message
        {
            get { return _Message; }

            set
            {
                if (_Message != value)
                {
                    _Message = value;
                    OnPropertyChanged("Message");
                }
            }
        }


        private int _interval;
        /// <summary>
        /// 间隔时间
        /// </summary>
        public int Interval
        {
            get { return _interval; }
            set
            {
                if (_interval != value)
                {
                    _interval = value;
                    OnPropertyChanged("Interval");

                    // Also raises a notification named ExpiryTime, so anything bound under that
                    // name reads it again whenever the interval changes.
                    OnPropertyChanged("ExpiryTime");
                }
            }
        }

        private DateTime _createTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return _createTime;
            }
            set
            {
                if (_createTime != value)
                {
                    _createTime = value;

                    OnPropertyChanged("CreateTime");

                }


            }
        }
        /// <summary>
        /// 成员名称
        /// </summary>
        private string _memberName;
        public string MemberName
        {
            get
            {
                return _memberName;
            }
            set
            {
                if (_memberName != value)
                {
                    _memberName = value;

                    OnPropertyChanged("MemberName");

                }


            }
        }


        private ShopItem _currentShopItem;
        /// <summary>
        /// 当前选择的网店
        /// </summary>
        public ShopItem CurrentShopItem
        {
            get
            {
                return _currentShopItem;
            }
            set
            {
                if (this._currentShopItem != value)
                {
                    _currentShopItem = value;

                    OnPropertyChanged("CurrentShopItem");

                }

            }
        }

        #endregion

        #region 错误提示
        /// <summary>
        /// Gathers the messages for all three checked keys and joins the non-empty ones with
        /// newlines. An empty string means the model is valid, which is what btnOk_Click tests.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errorList = new List<string>();
                errorList.Add(this["Interval"]);
                errorList.Add(this["Message"]);
                errorList.Add(this["CurrentShopItem"]);

                return string.Join(Environment.NewLine, errorList.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Interval":
                        // The allowed range is 1 to 255 inclusive, which is the range of the byte
                        // it is cast to in ToRequestPaymentAPI. A value of 0 or 256 returns this
                        // error.
                        if (!(1 <= Interval && Interval <= 255))
                        {
                            return "间隔时间范围为1到255小时";
                        }
                        break;
                    case "Message":
                        string errorMessage = string.Empty;
                        // RegexHelper checks the message against the RequestPavment pattern, with
                        // 1 and 1000 as bounds and a label for its error text. Any text it returns
                        // becomes the error.
                        RegexHelper.Verify(Message, out errorMessage, "留言内容", 1, 1000, RegexKinds.RequestPavment);
                        if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            return errorMessage;
                        }
                        break;

                    case "CurrentShopItem":
                        // This key checks the whole shop list rather than one item: at least one
                        // ShopItem must be selected.
                        if (!this.ShopItems.Any(p => p.IsSelected))
                        {
                            return "请至少选择一个网店";
                        }
                        break;

                    default:
                        break;


                }

                // Unknown keys and passing checks both return an empty string, which WPF treats as
                // no error.
                return string.Empty;
            }
        }

        #endregion
        /// <summary>
        /// The initializer runs before the constructor body, so the loop below can add to the
        /// collection.
        /// </summary>
        public ObservableCollection<ShopItem> ShopItems { get; private set; } = new ObservableCollection<ShopItem>();
        public RequestPavment()
        {
            // A value of -1 marks a request that is not yet stored. RequestPavmentView inserts
            // such requests and updates all others.
            this.SeqId = -1;
            // A default of 1 starts the model inside the valid range.
            this.Interval = 1;

            foreach (var item in AppContext.AssociatedShops)
            {
                // Only shops of type Ali are offered, and other associated shops are left out.
                if (item.ShopType == ShopType.Ali)
                {
                    ShopItem shopItem = new ShopItem(item);
                    this.ShopItems.Add(shopItem);
                }
            }
        }

        /// <summary>
        /// 转换成服务端的请求付款对象
        /// </summary>
        /// <returns></returns>
        public RequestPayment ToRequestPaymentAPI()
        {
            // Only selected shops are sent, by id, and UpdateTime is stamped with the local time
            // of the conversion.
            return new RequestPayment()
            {
                SeqId = this.SeqId,
                Interval = (byte)this.Interval,
                Message = this.Message,
                ShopIds = this.ShopItems.Where(p => p.IsSelected).Select(p => p.Shop.ShopId).ToArray(),
                UpdateTime = DateTime.Now
            };
        }




    }
}
