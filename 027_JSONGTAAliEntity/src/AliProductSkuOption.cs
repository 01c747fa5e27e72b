
/*
 * Represents one SKU of a product for stock editing. Product details and SKU attributes are fixed
 * at construction, and the ERP sellable quantity is kept twice: as the loaded value and as an
 * editable target. IsChanged compares the two, both stock setters notify it, and SetSucceed copies
 * the target onto the source once a submission has gone through. DisplaySkuProperty builds a
 * readable attribute list and, while doing so, captures the delivery-origin attribute into
 * DeliveryAddress, so that property stays null until DisplaySkuProperty has been read.
 * IDataErrorInfo checks the editable stock against a 0 to 999999 range.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 属性
    /// </summary>
    public class AliProductSkuOption : INotifyPropertyChanged, IDataErrorInfo
    {
        public AliProductSkuOption(
            long productId, string subject, string productImage, long categoryId,
            AliProductSkuProperty[] skuPropertyList, double price, double salePrice,
            string skuCode, int ipmSkuStock)
        {
            this.ProductId = productId;
            this.Subject = subject;
            this.ProductImage = productImage;
            this.CategoryId = categoryId;
            this.SkuPropertyList = skuPropertyList;
            this.Price = price;
            this.SkuCode = skuCode;
            this.SalePrice = salePrice;
            // Both quantities start equal, so a freshly built option reports IsChanged as false
            // until TargetIpmSkuStock is edited.
            this.SourceIpmSkuStock = this.TargetIpmSkuStock = ipmSkuStock;
        }



        #region Notify

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion



        /// <summary>
        /// 产品ID
        /// </summary>
        public long ProductId { get; private set; }

        /// <summary>
        /// 产品标题
        /// </summary>
        public string Subject { get; private set; }

        /// <summary>
        /// 产品图片
        /// </summary>
        public string ProductImage { get; private set; }

        /// <summary>
        /// 类目ID
        /// </summary>
        public long CategoryId { get; private set; }
        /// <summary>
        /// 属性列表
        /// </summary>
        public AliProductSkuProperty[] SkuPropertyList { get; private set; }

        /// <summary>
        /// 显示属性
        /// </summary>
        public string DisplaySkuProperty
        {
            get
            {
                // A null attribute list yields null, while an empty list yields an empty string.
                if (this.SkuPropertyList != null)
                {
                    string _content = "";
                    foreach (var _item in this.SkuPropertyList)
                    {
                        // An attribute with a custom value always shows that value. Only
                        // attributes without one are checked for the 发货地 name.
                        if (String.IsNullOrEmpty(_item.CustomAttrValue))
                        {
                            if (_item.GetAttrNameCn() == "发货地")
                            {
                                // The delivery origin is moved out of the display text into the
                                // backing field of DeliveryAddress. This getter is the only place
                                // that assigns that field.
                                _deliveryAddress = _item.GetAttrValueNameCn();
                            }
                            else
                            {
                                // Each entry is written as name:value followed by
                                // Environment.NewLine, so the text ends with a trailing line
                                // break. For example, a colour attribute and a size attribute give
                                // two lines.
                                _content += _item.GetAttrNameCn() + ":" + _item.GetAttrValueNameCn() + Environment.NewLine;
                            }
                        }
                        else
                        {
                            _content += _item.GetAttrNameCn() + ":" + _item.CustomAttrValue + Environment.NewLine;

                        }
                    }
                    return _content;
                }
                else
                {
                    return null;
                }
            }
        }



        #region private string _deliveryAddress

        private string _deliveryAddress;
        /// <summary>
        /// 发货地址
        /// </summary>
        public string DeliveryAddress
        {
            get
            {
                // An empty captured value is reported as null, so callers only need a null check.
                if (String.IsNullOrEmpty(_deliveryAddress))
                {
                    return null;
                }
                else
                {
                    return _deliveryAddress;
                }
            }
            // Assignments are accepted and discarded, so the value can only come from reading
            // DisplaySkuProperty.
            set {}
        }

        #endregion



        /// <summary>
        /// 产品价格（供货价）
        /// </summary>
        public double Price { get; private set; }

        /// <summary>
        /// 售价formatSalePrice
        /// </summary>
        public double SalePrice { get; private set; }

        /// <summary>
        /// ERP商家编码
        /// </summary>
        public string SkuCode { get; private set; }


        #region public int SourceIpmSkuStock

        private int _sourceIpmSkuStock;
        /// <summary>
        /// ERP可售量（库存变易前的）
        /// </summary>
        public int SourceIpmSkuStock
        {
            get { return _sourceIpmSkuStock; }
            private set
            {
                if (_sourceIpmSkuStock != value)
                {
                    _sourceIpmSkuStock = value;

                    this.OnPropertyChanged("SourceIpmSkuStock");
                    this.OnPropertyChanged("IsChanged");
                }
            }
        }

        #endregion

        #region public int TargetIpmSkuStock

        private int _targetIpmSkuStock;
        /// <summary>
        /// ERP可售量（自定义的，方便操作）
        /// </summary>
        public int TargetIpmSkuStock
        {
            get { return _targetIpmSkuStock; }
            set
            {
                if (this._targetIpmSkuStock != value)
                {
                    _targetIpmSkuStock = value;

                    this.OnPropertyChanged("TargetIpmSkuStock");
                    this.OnPropertyChanged("IsChanged");
                }
            }
        }


        #endregion

        /// <summary>
        /// 是否已更改
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return this.TargetIpmSkuStock != this.SourceIpmSkuStock;
            }
        }


        /// <summary>
        /// 设置此属性已经成功提交（会改变IsChanged属性）
        /// </summary>
        public void SetSucceed()
        {
            // Setting the source through its private setter raises SourceIpmSkuStock and
            // IsChanged, so bound views see the row as unchanged. For example, source 5 and target
            // 8 both become 8.
            this.SourceIpmSkuStock = this.TargetIpmSkuStock;
            this.Message = "修改成功";
        }


        #region public string Message

        private string _message;
        /// <summary>
        /// 当前属性值的操作信息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (this._message != value)
                {
                    _message = value;

                    this.OnPropertyChanged("Message");
                }
            }
        }

        #endregion



        public string Error
        {
            get
            {
                // Error reports exactly the stock message, because TargetIpmSkuStock is the only
                // column with a rule.
                return this["TargetIpmSkuStock"];
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (String.Equals("TargetIpmSkuStock", columnName))
                {
                    // Bounds are inclusive: 0 and 999999 pass, while -1 and 1000000 return the
                    // message. Any other column name gets an empty string, meaning valid.
                    if (this.TargetIpmSkuStock < 0 || this.TargetIpmSkuStock > 999999)
                    {
                        return "可售库存必须在0～999999之间";
                    }
                }

                return string.Empty;
            }
        }
    }
}
