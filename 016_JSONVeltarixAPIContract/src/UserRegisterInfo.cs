/*
 * Holds the fields a new customer types into a registration form and validates them for both the
 * form and UserClient.Register. Setters store a changed value and raise PropertyChanged so bound
 * controls refresh. The IDataErrorInfo indexer applies per-field rules for emptiness,
 * ContractHelper.ByteCount limits and allowed characters, and Error concatenates the messages of
 * all seven fields. Register sends the object only when Error is blank, so these rules decide what
 * reaches the service.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 客户端账户注册信息
    /// </summary>
    [DataContract]
    public class UserRegisterInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Marked [NonSerialized] and kept behind custom event accessors, so serializers that
        /// honour the attribute do not write out subscribers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        string _account;
        string _password;
        string _rePassword;
        string _name;
        string _address;
        string _phone;
        string _qq;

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
        /// Raised only when at least one handler is attached; the name must match the property name
        /// for bindings to pick it up.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 获取或设置帐号
        /// </summary>
        [DataMember]
        public string Account
        {
            get { return _account; }
            set
            {
                // String comparison is by value, so reassigning equal text raises nothing.
                if (_account != value)
                {
                    _account = value;
                    OnPropertyChanged("Account");
                }
            }
        }

        /// <summary>
        /// 获取或设置密码
        /// </summary>
        [DataMember]
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    // RePassword is announced as well because its mismatch message depends on
                    // Password; the RePassword setter mirrors this.
                    OnPropertyChanged("Password");
                    OnPropertyChanged("RePassword");
                }
            }
        }

        /// <summary>
        /// 获取或设置重复密码
        /// </summary>
        [DataMember]
        public string RePassword
        {
            get { return _rePassword; }
            set
            {
                if (_rePassword != value)
                {
                    _rePassword = value;
                    OnPropertyChanged("Password");
                    OnPropertyChanged("RePassword");
                }
            }
        }

        /// <summary>
        /// 获取或设置姓名(公司名称)
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// 获取或设置联系地址
        /// </summary>
        [DataMember]
        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged("Address");
                }
            }
        }
        /// <summary>
        /// 获取或设置联系电话(手机)
        /// </summary>
        [DataMember]
        public string Phone
        {
            get { return _phone; }
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged("Phone");
                }
            }
        }
        /// <summary>
        /// 获取或设置QQ(MSN)
        /// </summary>
        [DataMember]
        public string QQ
        {
            get { return _qq; }
            set
            {
                if (_qq != value)
                {
                    _qq = value;
                    OnPropertyChanged("QQ");
                }
            }
        }

        /// <summary>
        /// 整体错误
        /// </summary>
        public string Error
        {
            get
            {
                // This fixed order sets the order of lines in the result: Account, Password,
                // RePassword, Name, Address, Phone, QQ.
                string[] propertys = { this["Account"], this["Password"], this["RePassword"], this["Name"], this["Address"], this["Phone"], this["QQ"] };
                // Valid fields yield string.Empty and are filtered out, so a fully valid object
                // gives an empty string. For example, a blank Account and a blank Phone give two
                // lines joined by CR LF.
                return string.Join("\r\n", propertys.Where(p => !string.IsNullOrWhiteSpace(p)));
            }
        }

        /// <summary>
        /// 指定字段错误
        /// </summary>
        /// <param name="columnName">属性名</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Within a case the first failing rule returns, so each field gets at most one
                // message; names not listed return string.Empty.
                switch (columnName)
                {
                    case "Account":
                        if (string.IsNullOrWhiteSpace(Account))
                        {
                            return "帐号不能为空";
                        }
                        // The limit applies to ContractHelper.ByteCount of the text, not to its
                        // character count.
                        if (ContractHelper.ByteCount(Account) > 30)
                        {
                            return "帐号不能超过30个字节";
                        }
                        // The unanchored class matches any single character outside letters,
                        // digits and underscore, anywhere in the text. IgnoreCase lets upper-case
                        // letters pass too, so "Abc_1" passes this rule and "ab-c" fails it.
                        if (Regex.IsMatch(Account, "[^a-z0-9_]", RegexOptions.IgnoreCase))
                        {
                            return "帐号只能由字母、数字和下划线组成";
                        }
                        break;
                    case "Password":
                        if (string.IsNullOrWhiteSpace(Password))
                        {
                            return "密码不能为空";
                        }
                        if (ContractHelper.ByteCount(Password) > 30)
                        {
                            return "密码不能超过30个字节";
                        }
                        // Password uses the same length and character rules as Account.
                        if (Regex.IsMatch(Password, "[^a-z0-9_]", RegexOptions.IgnoreCase))
                        {
                            return "密码只能由字母、数字和下划线组成";
                        }
                        break;
                    case "RePassword":
                        if (string.IsNullOrWhiteSpace(RePassword))
                        {
                            return "确认密码不能为空";
                        }
                        if (ContractHelper.ByteCount(RePassword) > 30)
                        {
                            return "确认密码不能超过30个字节";
                        }
                        if (Regex.IsMatch(RePassword, "[^a-z0-9_]", RegexOptions.IgnoreCase))
                        {
                            return "确认密码只能由字母、数字和下划线组成";
                        }
                        // Checked last, after RePassword's own rules, and compared ordinally. With
                        // Password "abc" and RePassword "abd", only RePassword reports the
                        // mismatch; Password itself stays valid.
                        if (Password != RePassword)
                        {
                            return "二次密码不一致";
                        }
                        break;
                    case "Phone":
                        if (string.IsNullOrWhiteSpace(Phone))
                        {
                            return "电话(手机)不能为空";
                        }
                        if (ContractHelper.ByteCount(Phone) > 20)
                        {
                            return "电话(手机)不能超过20个字节";
                        }
                        // Only ASCII digits 0-9 pass, so a leading plus sign, spaces or hyphens
                        // are rejected.
                        if (Regex.IsMatch(Phone, "[^0-9]"))
                        {
                            return "电话(手机)只能由数字组成";
                        }
                        break;
                    case "QQ":
                        // QQ is optional: null skips both rules, but whitespace-only text is still
                        // checked and fails the digit rule.
                        if (QQ != null)
                        {
                            if (ContractHelper.ByteCount(QQ) > 20)
                            {
                                return "QQ号码不能超过20个字节";
                            }
                            if (Regex.IsMatch(QQ, "[^0-9]"))
                            {
                                return "QQ号码只能由数字组成";
                            }
                        }
                        break;
                    // Name and Address have no character rule, only the non-blank check and
                    // ByteCount limits of 63 and 127.
                    case "Name":
                        if (string.IsNullOrWhiteSpace(Name))
                        {
                            return "个人(公司)名称不能为空";
                        }
                        if (ContractHelper.ByteCount(Name) > 63)
                        {
                            return "个人(公司)名称不能超过63个字节";
                        }
                        break;
                    case "Address":
                        if (string.IsNullOrWhiteSpace(Address))
                        {
                            return "详细地址不能为空";
                        }
                        if (ContractHelper.ByteCount(Address) > 127)
                        {
                            return "详细地址不能超过127个字节";
                        }
                        break;
                }
                return string.Empty;
            }
        }
    }
}
