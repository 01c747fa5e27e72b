/*
 * Holds one shipping order for a logistics provider as a bindable model: its setters raise
 * PropertyChanged so bound views refresh, and IDataErrorInfo reports per-field messages from Lang.
 * Error walks a static list of field names built once by GetValidateFields, asks the indexer about
 * each, then appends the Error text of every DeclareInvoice in DeclareInvoices, joining the
 * non-empty messages with line breaks. Once HadSend is true the indexer returns empty for every
 * name, so only invoice messages can still appear. The insurance type and value are checked as one
 * rule, which is why each of their setters announces both names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流服务商统一订单接口
    /// </summary>
    public partial class LogisticsOrderInfo : IDataErrorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// 下单时间
        /// </summary>
        public DateTime DisplayTime
        {
            get
            {
                // Nothing is stored; every read returns the current clock time, so two reads can
                // differ.
                return DateTime.Now;
            }
        }

        /// <summary>
        /// App平台订单编号
        /// </summary>
        public string OrderNo { set; get; }

        /// <summary>
        /// 物流服务商订单跟踪号，下单成功后由物流服务商（GTA）返回
        /// </summary>
        public string TrackingNumber { set; get; }

        /// <summary>
        /// 产品代码
        /// 2个字符
        /// </summary>
        private string productCode;

        /// <summary>
        /// Raises a change event so a bound view re-queries the indexer, which requires exactly 2
        /// characters here.
        /// </summary>
        public string ProductCode
        {
            set 
            {
                this.productCode = value;
                this.OnPropertyChange("ProductCode");
            }
            get
            {
                return this.productCode;
            }
        }

        /// <summary>
        /// 目的地国家代码
        /// 2个字符
        /// </summary>
        private string destinationCountryCode;

        /// <summary>
        /// The indexer requires a non-empty value of exactly 2 characters, so "US" passes and "USA"
        /// is rejected.
        /// </summary>
        public string DestinationCountryCode
        {
            set
            {
                this.destinationCountryCode = value;
                this.OnPropertyChange("DestinationCountryCode");
            }
            get
            {
                return this.destinationCountryCode;
            }
        }

        /// <summary>
        /// 收件人姓名
        /// </summary>
        public string ConsigneeName { set; get; }

        /// <summary>
        /// 国外收件人街道
        /// </summary>
        public string Street { set; get; }

        /// <summary>
        /// 国外收件人城市
        /// </summary>
        public string City { set; get; }

        /// <summary>
        /// 国外收件人州/省
        /// </summary>
        public string StateOrProvince { set; get; }

        /// <summary>
        /// 报关发票
        /// </summary>
        public IList<DeclareInvoice> DeclareInvoices
        {
            get 
            {
                // The list is created with the object and has no setter, so callers add or remove
                // invoices on this same instance and it is never null from this class.
                return this.declareInvoices;
            }
        }

        private IList<DeclareInvoice> declareInvoices = new List<DeclareInvoice>();

        /// <summary>
        /// 推送、下单  失败原因
        /// </summary>
        private ErrorInfo[] errors;

        public ErrorInfo[] Errors
        {
            get
            {
                return this.errors;
            }
            set
            {
                // Announces "HasError" rather than "Errors", because HasError is computed from
                // this array and has no setter of its own to raise the event.
                this.errors = value;
                this.OnPropertyChange("HasError");
            }
        }

        public bool HasError
        {
            get
            {
                // Null and an empty array both count as no error; a one-element array makes this
                // true.
                if(Errors == null || Errors.Length <= 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// 国外收件人邮编
        /// 3-9个字符
        /// </summary>
        public string ConsigneePostCode { set; get; }

        /// <summary>
        /// 退件标识
        /// '0'不退件，'1'国外不能投递时退回原寄地
        /// </summary>
        private char? returnSign;
        /// <summary>
        /// A nullable char, so "not chosen" is null rather than a character; the setter stores any
        /// character and the indexer has no rule for it.
        /// </summary>
        public char? ReturnSign
        {
            get
            {
                return this.returnSign;
            }

            set
            {
                this.returnSign = value;
                this.OnPropertyChange("ReturnSign");
            }
        }

        /// <summary>
        /// 物流服务商是否接收成功（订单推送前FALSE，接收成功时TRUE）
        /// </summary>
        public bool IsSuccess { set; get; }

        /// <summary>
        /// 寄出国
        /// ISO国家代码格式，2个字符
        /// </summary>
        public string InitialCountryCode { set; get; }

        /// <summary>
        /// 总件数
        /// 初始为1
        /// </summary>
        private uint pieces = 1;
        /// <summary>
        /// Defaults to 1; unlike most setters here it raises no change event and the indexer has no
        /// rule for it.
        /// </summary>
        public uint Pieces
        {
            set
            {
                this.pieces = value;
            }
            get
            {
                return this.pieces;
            }
        }

        /// <summary>
        /// 保险类型
        /// </summary>
        private string _insurType;
        public string InsurType
        {
            get
            {
                return this._insurType;
            }
            set
            {
                // Both names share one rule in the indexer, so changing the type must make a view
                // re-check the value as well.
                this._insurType = value;
                this.OnPropertyChange("InsurType");
                this.OnPropertyChange("InsurValue");
            }
        }

        /// <summary>
        /// 保险金额
        /// </summary>
        private double? insureValue = null;
        public double? InsurValue
        {
            get
            {
                return this.insureValue;
            }
            set
            {
                // Announces both names for the same reason as InsurType: setting a positive amount
                // clears the message shown against the type field too.
                this.insureValue = value;

                this.OnPropertyChange("InsurValue");
                this.OnPropertyChange("InsurType");
            }
        }

        /// <summary>
        /// 顾客重量
        /// </summary>
        private double? customerWeight;
        public double? CustomerWeight
        {
            get
            {
                return this.customerWeight;
            }
            set
            {
                this.customerWeight = value;
                this.OnPropertyChange("CustomerWeight");
            }
        }

        /// <summary>
        /// 发件方公司
        /// </summary>
        public string ShipperCompanyName { set; get; }

        /// <summary>
        /// 发件方姓名
        /// </summary>
        public string ShipperName { set; get; }

        /// <summary>
        /// 发件方地址
        /// 最大180个字符
        /// </summary>
        public string ShipperAddress { set; get; }

        /// <summary>
        /// 发件方电话
        /// 最大30个字符
        /// </summary>
        public string ShipperTelephone { set; get; }

        /// <summary>
        /// 发件方传真
        /// 最大30个字符
        /// </summary>
        public string ShipperFax { set; get; }

        /// <summary>
        /// 发件方邮编
        /// 3-9个字符
        /// </summary>
        public string ShipperPostCode { set; get; }

        /// <summary>
        /// 收件方公司名称
        /// 最大60位
        /// </summary>
        public string ConsigneeCompanyName { set; get; }

        /// <summary>
        /// 收件人电话
        /// </summary>
        public string ConsigneeTelephone { set; get; }

        /// <summary>
        /// 国外收件人传真
        /// 最大30个字符
        /// </summary>
        public string ConsigneeFax { set; get; }

        /// <summary>
        /// 收件方电子邮箱
        /// </summary>
        public string ConsigneeEmail { set; get; }

        /// <summary>
        /// 订单备注
        /// 最大256个字符
        /// </summary>
        public string OrderNote { set; get; }

        /// <summary>
        /// 收费项代码
        /// 2个字符
        /// </summary>
        public string PaymentCode { set; get; }

        #region 校验
        /// <summary>
        /// Field messages come first in list order, then each invoice's own Error text; an order
        /// with no problems and no faulty invoices gives the empty string.
        /// </summary>
        public virtual string Error
        {
            get 
            {
                System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();
                IList<string> list = GetValidateFields();
                string temp;
                foreach (string fieldName in list)
                {
                    temp = this[fieldName];
                    if (!string.IsNullOrEmpty(temp))
                    {
                        strbuilder.Append(temp).Append(Environment.NewLine);
                    }
                }

                temp = string.Empty;
                // Invoice errors are appended even when HadSend is true, because DeclareInvoice's
                // indexer does not look at this order's send state.
                foreach (var item in DeclareInvoices)
                {
                    temp = item.Error;
                    if (!string.IsNullOrEmpty(temp))
                    {
                        strbuilder.Append(temp).Append(Environment.NewLine);
                    }
                }
                return strbuilder.ToString();
            }
        }

        /// <summary>
        /// Static, so a single list is shared by every order once it has been built.
        /// </summary>
        static IList<string> ValidateFields;

        private IList<string> GetValidateFields()
        {
            // Built on the first call only; later calls return the same list, so the names below
            // are added just once.
            if (ValidateFields == null)
            {
                ValidateFields = new List<string>();
            }
            else
            {
                return ValidateFields;
            }

            // Only names in this list are checked by Error; a new rule in the indexer also needs
            // its name added here to be reported.
            ValidateFields.Add("OrderNo");
            ValidateFields.Add("ProductCode");
            ValidateFields.Add("DestinationCountryCode");
            ValidateFields.Add("ConsigneeName");
            ValidateFields.Add("Street");
            ValidateFields.Add("City");
            ValidateFields.Add("StateOrProvince");
            ValidateFields.Add("InsurType");
            ValidateFields.Add("InsurValue");
            ValidateFields.Add("ConsigneePostCode");
            ValidateFields.Add("ShipperCompanyName");
            ValidateFields.Add("ShipperName");
            ValidateFields.Add("ShipperAddress");
            ValidateFields.Add("ShipperTelephone");
            ValidateFields.Add("ShipperFax");
            ValidateFields.Add("ShipperPostCode");
            ValidateFields.Add("ConsigneeCompanyName");
            ValidateFields.Add("ConsigneeTelephone");
            ValidateFields.Add("ConsigneeFax");
            ValidateFields.Add("ConsigneeEmail");
            ValidateFields.Add("OrderNote");

            return ValidateFields;
        }

        #region IDataErrorInfo 成员

        public virtual string this[string columnName]
        {
            get 
            {
                // An order already sent returns no field messages at all, whatever its values.
                if (this.HadSend)//已经推送成功
                {
                    return string.Empty;
                }

                // A missing value is reported first; the length rule only runs when a value
                // exists, so "Length" is never read on null. Up to 20 characters passes.
                if (columnName == "OrderNo"
                    && string.IsNullOrEmpty(this.OrderNo))
                {
                    return Lang.OrderNoRequired;
                }
                else if (columnName == "OrderNo"
                    && this.OrderNo.Length > 20)
                {
                    return Lang.OrderNoLength;
                }

                // Required and exactly 2 characters: null or "" gives the required message, "A" or
                // "ABC" gives the length message.
                if (columnName == "ProductCode"
                    && string.IsNullOrEmpty(this.ProductCode))
                {
                    return Lang.ProductCodeRequired;
                }
                else if (columnName == "ProductCode"
                    && this.ProductCode.Length != 2)
                {
                    return Lang.ProductCodeLength;
                }

                if (columnName == "DestinationCountryCode"
                    && string.IsNullOrEmpty(this.DestinationCountryCode))
                {
                    return Lang.DestinationCountryCodeRequired;
                }
                else if (columnName == "DestinationCountryCode"
                    && this.DestinationCountryCode.Length != 2)
                {
                    return Lang.DestinationCountryCodeLength;
                }

                // Required, at most 60 characters; a valid name falls through the remaining checks
                // to the final empty result.
                if (columnName == "ConsigneeName"
                    && string.IsNullOrEmpty(this.ConsigneeName))
                {
                    return Lang.ConsigneeNameRequired;
                }
                else if (columnName == "ConsigneeName"
                    && this.ConsigneeName.Length > 60)
                {
                    return Lang.ConsigneeNameLength;
                }

                // Only presence is checked for Street; any non-empty length passes.
                if (columnName == "Street"
                    && string.IsNullOrEmpty(this.Street))
                {
                    return Lang.StreetRequired;
                }

                // Required and at most 60 characters, with the required check first so the length
                // check never sees null.
                if (columnName == "City"
                    && string.IsNullOrEmpty(this.City))
                {
                    return Lang.CityRequried;
                }
                else if (columnName == "City"
                    && this.City.Length > 60)
                {
                    return Lang.CityLength;
                }

                // Only presence is checked for the state or province.
                if (columnName == "StateOrProvince"
                    && string.IsNullOrEmpty(this.StateOrProvince))
                {
                    return Lang.StateOrProvinceRequired;
                }


                // Either name runs the same rule: with a non-empty InsurType, a null, 0 or
                // negative InsurValue is flagged, while 5 passes; with no type, any value passes.
                if (columnName == "InsurType"
                    || columnName == "InsurValue")
                {
                    if (!string.IsNullOrEmpty(this.InsurType) //要保险了不设置保险金额则提示该信息
                        && (this.InsurValue == null
                            || this.InsurValue.Value <= 0))
                    {
                        return Lang.InsurValueRules;
                    }
                }


                // The optional fields from here on share one shape: null or empty passes, only
                // text over the stated length is flagged, and a valid value returns right away. A
                // postcode of 11 characters is flagged.
                if (columnName == "ConsigneePostCode"
                    && !string.IsNullOrEmpty(this.ConsigneePostCode)
                    && this.ConsigneePostCode.Length > 10)
                {
                    return Lang.ConsigneePostCodeLength;
                }
                else if (columnName == "ConsigneePostCode")
                {
                    return string.Empty;
                }

                // Shipper company and shipper name are each limited to 60 characters.
                if (columnName == "ShipperCompanyName"
                    && !string.IsNullOrEmpty(this.ShipperCompanyName)
                    && this.ShipperCompanyName.Length > 60)
                {
                    return Lang.ShipperCompanyNameLength;
                }
                else if (columnName == "ShipperCompanyName")
                {
                    return string.Empty;
                }

                if (columnName == "ShipperName"
                    && !string.IsNullOrEmpty(this.ShipperName)
                    && this.ShipperName.Length > 60)
                {
                    return Lang.ShipperNameLength;
                }
                else if (columnName == "ShipperName")
                {
                    return string.Empty;
                }

                // The shipper address may hold up to 180 characters.
                if (columnName == "ShipperAddress"
                    && !string.IsNullOrEmpty(this.ShipperAddress)
                    && this.ShipperAddress.Length > 180)
                {
                    return Lang.ShipperAddressLength;
                }
                else if (columnName == "ShipperAddress")
                {
                    return string.Empty;
                }


                // Telephone and fax fields on both sides are limited to 30 characters each.
                if (columnName == "ShipperTelephone"
                    && !string.IsNullOrEmpty(this.ShipperTelephone)
                    && this.ShipperTelephone.Length > 30)
                {
                    return Lang.ShipperTelephoneLength;
                }
                else if (columnName == "ShipperTelephone")
                {
                    return string.Empty;
                }

                if (columnName == "ShipperFax"
                    && !string.IsNullOrEmpty(this.ShipperFax)
                    && this.ShipperFax.Length > 30)
                {
                    return Lang.ShipperFaxLength;
                }
                if (columnName == "ShipperFax")
                {
                    return string.Empty;
                }

                // The shipper postcode uses the same 10-character limit as the consignee postcode.
                if (columnName == "ShipperPostCode"
                    && !string.IsNullOrEmpty(this.ShipperPostCode)
                    && this.ShipperPostCode.Length > 10)
                {
                    return Lang.ShipperPostCodeLength;
                }
                else if (columnName == "ShipperPostCode")
                {
                    return string.Empty;
                }

                if (columnName == "ConsigneeCompanyName"
                    && !string.IsNullOrEmpty(this.ConsigneeCompanyName)
                    && this.ConsigneeCompanyName.Length > 60)
                {
                    return Lang.ConsigneeCompanyNameLength;
                }
                else if (columnName == "ConsigneeCompanyName")
                {
                    return string.Empty;
                }

                if (columnName == "ConsigneeTelephone"
                    && !string.IsNullOrEmpty(this.ConsigneeTelephone)
                    && this.ConsigneeTelephone.Length > 30)
                {
                    return Lang.ConsigneeTelephoneLength;
                }
                else if (columnName == "ConsigneeTelephone")
                {
                    return string.Empty;
                }

                if (columnName == "ConsigneeFax"
                    && !string.IsNullOrEmpty(this.ConsigneeFax)
                    && this.ConsigneeFax.Length > 30)
                {
                    return Lang.ConsigneeFaxLength;
                }
                else if (columnName == "ConsigneeFax")
                {
                    return string.Empty;
                }

                // The email is only length-checked, up to 50 characters; its format is not
                // examined.
                if (columnName == "ConsigneeEmail"
                    && !string.IsNullOrEmpty(this.ConsigneeEmail)
                    && this.ConsigneeEmail.Length > 50)
                {
                    return Lang.ConsigneeEmailLength;
                }
                else if (columnName == "ConsigneeEmail")
                {
                    return string.Empty;
                }

                // Order notes may be up to 256 characters.
                if (columnName == "OrderNote"
                    && !string.IsNullOrEmpty(this.OrderNote)
                    && this.OrderNote.Length > 256)
                {
                    return Lang.OrderNoteLength;
                }
                else if (columnName == "OrderNote")
                {
                    return string.Empty;
                }

                // Reached for names with no rule, for valid required fields, and for the insurance
                // pair when it is consistent.
                return string.Empty;
            }
        }

        #endregion

        #endregion

        #region 界面必须的属性

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raising with no subscribers is a no-op, so setters may run before any view is bound.
        /// </summary>
        private void OnPropertyChange(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 是否已经推送成功
        /// </summary>
        public bool IsPublishSuccess { get; set; }

        /// <summary>
        /// 是否已经推送成功
        /// </summary>
        public bool HadSend
        {
            // This flag, not IsPublishSuccess or IsSuccess, is what the indexer checks to switch
            // field validation off.
            set 
            {
                this.hadSend = value;
                this.OnPropertyChange("HadSend");
            }

            get 
            {
                return this.hadSend;
            }
        }

        private bool hadSend;

        /// <summary>
        /// 申明订单被重新编辑
        /// </summary>
        public bool IsReEdit
        {
            // Stores the flag and announces the change; nothing in this class reads it when
            // validating.
            set
            {
                this.isReEdit = value;
                this.OnPropertyChange("IsReEdit");
            }

            get
            {
                return this.isReEdit;
            }
        }


        private bool isReEdit;

        #endregion
    }
}
