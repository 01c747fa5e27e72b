/*
 * Bindable registration form model whose data members are serialized under lower camel case names.
 * Each setter stores the value and raises PropertyChanged only when it changes, and toggling
 * IsSecect also switches DocType between the display names of two ID types. The IDataErrorInfo
 * members require most fields, apply per-field byte limits measured with ByteCount, restrict
 * Password to letters, digits and underscore, and restrict Phone to digits. Error runs the indexer
 * over a fixed list of names and joins the messages that are not blank.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace JSON.GTA.Logistics.Veltarix
{
    [DataContract]
    public class UserRegisterInfo : INotifyPropertyChanged, IDataErrorInfo
    {

        /// <summary>
        /// Holds the subscribers of PropertyChanged and is kept out of serialization, so handlers
        /// are never written with the form data.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged with this instance as sender, and does nothing when nobody has
        /// subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _companyFullName;

        /// <summary>
        /// The Name setting serializes this property as companyFullName, and the other data members
        /// below follow the same lower camel case scheme.
        /// </summary>
        [DataMember(Name = "companyFullName")]
        public string CompanyFullName
        {
            get
            {
                return this._companyFullName;
            }
            set
            {
                // Strings compare by value, so re-entering the same text raises no notification.
                if (this._companyFullName != value)
                {
                    this._companyFullName = value;
                    this.OnPropertyChanged("CompanyFullName");
                }
            }
        }

        private string _username;

        [DataMember(Name = "username")]
        public string Username
        {
            get
            {
                return this._username;
            }
            set
            {
                if (this._username != value)
                {
                    this._username = value;
                    this.OnPropertyChanged("Username");
                }
            }
        }

        private string _password;

        [DataMember(Name = "password")]
        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                if (this._password != value)
                {
                    this._password = value;
                    this.OnPropertyChanged("Password");
                }
            }
        }

        private string _contact;

        [DataMember(Name = "contact")]
        public string Contact
        {
            get
            {
                return this._contact;
            }
            set
            {
                if (this._contact != value)
                {
                    this._contact = value;
                    this.OnPropertyChanged("Contact");
                }
            }
        }

        /// <summary>
        /// Phone is serialized under the name contactTel rather than phone.
        /// </summary>
        private string _phone;

        /// <summary>
        /// 电话
        /// </summary>
        [DataMember(Name = "contactTel")]
        public string Phone
        {
            get
            {
                return this._phone;
            }
            set
            {
                if (this._phone != value)
                {
                    this._phone = value;
                    this.OnPropertyChanged("Phone");
                }
            }
        }

        private string _email;

        [DataMember(Name = "email")]
        public string Email
        {
            get
            {
                return this._email;
            }
            set
            {
                if (this._email != value)
                {
                    this._email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }

        private string _qq;

        [DataMember(Name = "qq")]
        public string QQ
        {
            get
            {
                return this._qq;
            }
            set
            {
                if (this._qq != value)
                {
                    this._qq = value;
                    this.OnPropertyChanged("QQ");
                }
            }
        }

        /// <summary>
        /// Defaults to true, which matches DocType's initial value built from IDType.IdentityCard.
        /// </summary>
        private bool _isSecect = true;

        /// <summary>
        /// IsSecect has no DataMember, so only its effect on DocType reaches the serialized form.
        /// </summary>
        public bool IsSecect
        {
            get
            {
                return this._isSecect;
            }
            set
            {
                if (this._isSecect != value)
                {
                    this._isSecect = value;
                    this.OnPropertyChanged("IsSecect");
                    // DocType is set after IsSecect's own notification, and its setter notifies
                    // again only if the display name actually changes. Example: setting IsSecect
                    // to false switches DocType to the CompanyCard display name.
                    this.DocType = this.IsSecect ? DisplayHelper.GetDisplayName(IDType.IdentityCard) : DisplayHelper.GetDisplayName(IDType.CompanyCard);
                }
            }
        }

        /// <summary>
        /// The field initializer runs before any constructor body, so a new instance starts with
        /// the IdentityCard display name, consistent with IsSecect being true.
        /// </summary>
        private string _docType = DisplayHelper.GetDisplayName(IDType.IdentityCard);

        [DataMember(Name = "docType")]
        public string DocType
        {
            get
            {
                return this._docType;
            }
            set
            {
                if (this._docType != value)
                {
                    this._docType = value;
                    this.OnPropertyChanged("DocType");
                }
            }
        }

        private string _docNum;

        /// <summary>
        /// 证件号
        /// </summary>
        [DataMember(Name = "docNum")]
        public string DocNum
        {
            get
            {
                return this._docNum;
            }
            set
            {
                if (this._docNum != value)
                {
                    // DocNum is stored as typed, and its content is checked only for presence and
                    // length in the indexer.
                    this._docNum = value;
                    this.OnPropertyChanged("DocNum");
                }
            }
        }

        private string _address;

        [DataMember(Name = "address")]
        public string Address
        {
            get
            {
                return this._address;
            }
            set
            {
                if (this._address != value)
                {
                    this._address = value;
                    this.OnPropertyChanged("Address");
                }
            }
        }

        private string _salesman;

        [DataMember(Name = "salesman")]
        public string Salesman
        {
            get
            {
                return this._salesman;
            }
            set
            {
                if (this._salesman != value)
                {
                    this._salesman = value;
                    this.OnPropertyChanged("Salesman");
                }
            }
        }

        private string _annexPath;

        [DataMember(Name = "annexPath")]
        public string AnnexPath
        {
            get
            {
                return this._annexPath;
            }
            set
            {
                if (this._annexPath != value)
                {
                    this._annexPath = value;
                    this.OnPropertyChanged("AnnexPath");
                }
            }
        }

        /// <summary>
        /// Remarks is optional: it has no case in the indexer and is not listed in Error.
        /// </summary>
        private string _remarks;

        [DataMember(Name = "remarks")]
        public string Remarks
        {
            get
            {
                return this._remarks;
            }
            set
            {
                if (this._remarks != value)
                {
                    this._remarks = value;
                    this.OnPropertyChanged("Remarks");
                }
            }
        }

        #region IDataErrorInfo 成员

        /// <summary>
        /// 验证属性
        /// </summary>
        public string Error
        {
            get
            {
                // Eleven names are checked here. DocType has no case in the indexer and always
                // yields an empty string, and Remarks is not listed at all. Example: if only
                // Password is "a b" and all other fields are valid, Error returns just the
                // letters-digits-underscore message.
                string[] errList = new string[]
                {
                    this["CompanyFullName"],
                    this["Username"],
                    this["Password"],
                    this["Contact"],
                    this["Phone"],
                    this["Email"] ,
                    this["DocType"],
                    this["DocNum"],
                    this["Address"],
                    this["Salesman"],
                    this["AnnexPath"]
                };
                // Messages that are blank are filtered out, so a fully valid form gives an empty
                // string, and several failures are joined with CRLF.
                return string.Join("\r\n", errList.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 验证属性
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            // Each case first rejects null or whitespace-only input, which also keeps ByteCount
            // from seeing null, then applies the byte limit, then any character rule. The message
            // of the first failing check is returned.
            get {
                switch (columnName)
                {
                    case "CompanyFullName":
                        if (string.IsNullOrWhiteSpace(this.CompanyFullName))
                        {
                            return "公司名称不能为空";
                        }
                        // ByteCount counts characters above code 255 twice, so a 30-byte limit
                        // allows 30 ASCII letters but only 15 Chinese characters.
                        if (this.CompanyFullName.ByteCount() > 30)
                        {
                            return "公司名称不能超过30个字节";
                        }
                        break;
                    case "Username":
                        if (string.IsNullOrWhiteSpace(this.Username))
                        {
                            return "登录名不能为空";
                        }
                        if (this.Username.ByteCount() > 30)
                        {
                            return "登陆名不能超过30个字节";
                        }
                        break;
                    case "Password":
                        if (string.IsNullOrWhiteSpace(this.Password))
                        {
                            return "密码不能为空";
                        }
                        if (this.Password.ByteCount() > 30)
                        {
                            return "密码不能超过30个字节";
                        }
                        // With IgnoreCase, the class [^a-z0-9_] matches any character other than
                        // an ASCII letter, digit or underscore, so any match means the password is
                        // rejected. Example: "abc_12" passes and "abc-12" fails.
                        if (new Regex("[^a-z0-9_]", RegexOptions.IgnoreCase).IsMatch(this.Password))
                        {
                            return "密码只能由字母、数字和下划线组成";
                        }
                        break;
                    case "Contact":
                        if (string.IsNullOrWhiteSpace(this.Contact))
                        {
                            return "联系人不能为空";
                        }
                        if (this.Contact.ByteCount() > 20)
                        {
                            return "联系人不能超过20个字节";
                        }
                        break;
                    case "Phone":
                        if (string.IsNullOrWhiteSpace(this.Phone))
                        {
                            return "电话(手机)不能为空";
                        }
                        if (this.Phone.ByteCount() > 20)
                        {
                            return "电话(手机)不能超过20个字节";
                        }
                        // A single non-digit such as a space, plus sign or hyphen fails the check.
                        // Example: "138 0000" is rejected, while an all-digit value of up to 20
                        // characters passes.
                        if (new Regex(@"[^0-9]").IsMatch(this.Phone))
                        {
                            return "电话(手机)只能由数字组成";
                        }
                        break;
                    case "Email":
                        if (string.IsNullOrWhiteSpace(this.Email))
                        {
                            return "邮箱不能为空";
                        }
                        // Email is checked only for presence and a 63-byte limit here; its format
                        // is not examined.
                        if (this.Email.ByteCount() > 63)
                        {
                            return "邮箱不能超过63个字节";
                        }
                        break;
                    case "DocNum":
                        if (string.IsNullOrWhiteSpace(this.DocNum))
                        {
                            return "证件号码不能为空";
                        }
                        if (this.DocNum.ByteCount() > 63)
                        {
                            return "证件号码不能超过30个字节";
                        }
                        break;
                    case "Address":
                        if (string.IsNullOrWhiteSpace(this.Address))
                        {
                            return "详细地址不能为空";
                        }
                        // Address, Salesman and AnnexPath are each capped at 127 bytes. Example:
                        // 63 Chinese characters count as 126 bytes and pass, while 64 count as 128
                        // and fail.
                        if (this.Address.ByteCount() > 127)
                        {
                            return "详细地址不能超过127个字节";
                        }
                        break;
                    case "Salesman":
                        if (string.IsNullOrWhiteSpace(this.Salesman))
                        {
                            return "销售经理名字不能为空";
                        }
                        if (this.Salesman.ByteCount() > 127)
                        {
                            return "销售经理名字不能超过30个字节";
                        }
                        break;
                    case "AnnexPath":
                        if (string.IsNullOrWhiteSpace(this.AnnexPath))
                        {
                            return "附件路径不能为空";
                        }
                        if (this.AnnexPath.ByteCount() > 127)
                        {
                            return "附件路径不能为空不能超过127个字节";
                        }
                        break;
                }
                // Names without a case, such as DocType or Remarks, and any value that passes its
                // checks reach this point and return an empty string.
                return string.Empty;
            }
        }

        #endregion
    }
}
