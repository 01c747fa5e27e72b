/*
 * Signs a user in through a third-party provider chosen by kind; each kind is backed by its own
 * LoginCore helper. The caller opens the provider's authorize page, puts the returned code into
 * AuthorizeCode, and then calls Login. Login validates the code through the IDataErrorInfo
 * members, exchanges it for a third-party identity, and asks the login API for the linked member.
 * If no member is linked, it hands off to the register-or-bind dialog; otherwise it narrows the
 * shop list and attaches marks and logistics ways before returning.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Utilities;
using Microsoft.VisualBasic.Devices;

namespace JSON.GTA.View
{
    internal class ThirdPartyLogin : ILogin, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Provider-specific helper picked in the constructor. Icon, Title, the authorize page and
        /// the code exchange are all delegated to it.
        /// </summary>
        private readonly LoginCore.ILogin _loginHelper;

        /// <summary>
        /// 初始化新的第三方登录实例.
        /// </summary>
        /// <param name="kind">第三方服务种类</param>
        public ThirdPartyLogin(ThirdPartyKinds kind)
        {
            Kind = kind;
            switch (kind)
            {
                case ThirdPartyKinds.QQ:
                    _loginHelper = new LoginCore.QQLogin();
                    break;
                case ThirdPartyKinds.Sina:
                    _loginHelper = new LoginCore.SinaLogin();
                    break;
                default:
                    // Only the two kinds handled above are supported. Any other value fails
                    // construction.
                    throw new ArgumentOutOfRangeException("kind");
            }
        }

        /// <summary>
        /// 取得第三方平台的图标Uri.
        /// </summary>
        public Uri Icon
        {
            get { return _loginHelper.Icon; }
        }

        /// <summary>
        /// 取得第三方平台的标题.
        /// </summary>
        public string Title
        {
            get { return _loginHelper.ProviderName; }
        }

        /// <summary>
        /// 取得第三方服务的种类.
        /// </summary>
        public ThirdPartyKinds Kind { get; private set; }

        #region INotifyPropertyChanged相关
        [field: NonSerialized]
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
        /// 打开第三方登录地址.
        /// </summary>
        public void OpenThirdPartyLoginUrl()
        {
            _loginHelper.OpenAuthorizeUri();
        }

        private string _authorizeCode;
        /// <summary>
        /// 取得或设置授权码.
        /// </summary>
        public string AuthorizeCode
        {
            get { return _authorizeCode; }
            set
            {
                // Raises the change notification only when the value actually changes.
                if (_authorizeCode != value)
                {
                    _authorizeCode = value;
                    OnPropertyChanged("AuthorizeCode");
                }
            }
        }

        /// <summary>
        /// 登录工作
        /// 返回类型：
        /// MemberInfo：表示登录成功，返回帐户信息
        /// </summary>
        public MemberInfo Login()
        {
            // Error is empty only when AuthorizeCode is filled. Otherwise the validation text is
            // thrown as an Exception at the end of the method.
            var message = Error;
            if (String.IsNullOrWhiteSpace(message))
            {
                String versionOs = String.Empty;
                String versionNet = String.Empty;
                String mac = String.Empty;
                // Environment details are best-effort. If any lookup fails, it and the later
                // fields stay empty and login continues.
                try
                {
                    var osInfo = new ComputerInfo();
                    versionOs = osInfo.OSFullName;
                    versionNet =System.Environment.Version.ToString();
                    mac = AppUtility.GetMacAddress();
                }
                catch
                {
                }
                var thirdPartyAccount = _loginHelper.Authorize(AuthorizeCode,string.Empty);
                var client = ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo());
                var beforeMemberInfo=new GtaLoginForThirdPartyReq
                    {
                        PartyKinds = Kind,
                        Identity = thirdPartyAccount.Identity,
                        Mac = mac,
                        Version = AppContext.Version,
                        SystemVersion=versionOs,
                        NetVersion=versionNet,
                        InstallPath=AppUtility.ExecPath
                    };
                var member = client.LoginForThirdParty(beforeMemberInfo);
                // A null member means this identity has no linked account. The dialog's result,
                // whatever it is, becomes the login result.
                if (member == null)
                {
                    MemberInfo memberInfo = RegisterOrBindingDialog.ShowDialog(Kind, thirdPartyAccount.Identity);
                    return memberInfo;
                }
                if (member.Shops.IsEmptyAndGreaterThanZero())
                {
                    var noAuthShops = member.Shops.Where(s => s.ShopType == ShopType.TaoBao || s.ShopType == ShopType.Pinduoduo || s.ShopType == ShopType.CrossBorderErp || s.ShopType == ShopType.Ali || s.ShopType == ShopType.Amazon || s.ShopType == ShopType.DistributionErp || s.ShopType == ShopType.Wish || s.ShopType == ShopType.Ebay || s.ShopType == ShopType.DhGate || s.ShopType == ShopType.MercadoLibre || s.ShopType == ShopType.YingbeiWish);
                    // The shop list is replaced only when the filter kept some shops and also
                    // dropped some. If no shop matches, the original list is kept.
                    if (noAuthShops.IsEmptyAndGreaterThanZero() && member.Shops.Count != noAuthShops.Count())
                    {
                        member.Shops = new ReadOnlyCollection<ShopInfo>(noAuthShops.ToArray());
                    }
                }
                // Marks and logistics ways are fetched with the member after its shop list has
                // been narrowed, and are stored on that member.
                var wc = new MemberClient(WebUtility.GetApiUri(), member);
                member.Marks = new ReadOnlyCollection<MemberMark>(wc.GetAllMarks());
                member.AliLogisticsWays = new ReadOnlyCollection<MemberAliLogisticsWay>(wc.GetAllLogisticsWays());
                return member;
            }
            throw new Exception(message);
        }

        /// <summary>
        /// 取得对象错误信息.
        /// </summary>
        public string Error
        {
            get
            {
                // Collects the per-property messages and joins the non-blank ones with newlines.
                // It is empty when every check passes.
                string[] errors = { this["AuthorizeCode"] };
                return string.Join(Environment.NewLine, errors.Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 取得指定属性或实体的错误信息.
        /// </summary>
        /// <param name="columnName">需要验证的属性名</param>
        public string this[string columnName]
        {
            get
            {
                // AuthorizeCode is the only property validated. Any other name yields an empty
                // string.
                if (columnName == "AuthorizeCode" && String.IsNullOrWhiteSpace(this.AuthorizeCode))
                {
                    return "请输入授权码";
                }
                return String.Empty;
            }
        }
    }
}
