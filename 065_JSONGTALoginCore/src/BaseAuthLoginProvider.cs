/*
 * Models a user-name-and-password login provider whose two fields are validated through a string
 * indexer and an Error summary. Both setters raise property-change notifications through the base
 * class, so bound views re-read values and messages after each edit. The second constructor wraps
 * an existing ILogin: it takes that login's ProviderName, keeps the object in Instance, and copies
 * its ShopType when it is an IShopLogin.
 */
using System;
using System.Collections.Generic;
namespace JSON.GTA.LoginCore
{
    public class BaseAuthLoginProvider : LoginProvider
    {
        // Methods
        public BaseAuthLoginProvider(string name, string type)
            : base(name, AuthType.BaseAuth, type)
        {
        }

        /// <summary>
        /// ilogin must not be null, because its ProviderName is read in the base-constructor call
        /// before this body runs.
        /// </summary>
        public BaseAuthLoginProvider(ILogin ilogin)
            : base(ilogin.ProviderName, AuthType.BaseAuth)
        {

            Instance = ilogin;

            // Only an IShopLogin carries a shop type, so any other login leaves ShopType at
            // whatever the base class sets.
            if (Instance is IShopLogin)
                ShopType = (Instance as IShopLogin).ShopType;
        }

        // Properties
        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
                // The field is stored before the notification, so a listener reading UserName in
                // its handler already sees the new value.
                base.OnPropertyChanged("UserName");
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
                base.OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// If both fields are blank, the two messages are joined with CRLF; if only Password is
        /// blank, just its message is returned; if both are filled, the result is string.Empty.
        /// </summary>
        public override string Error
        {
            get
            {
                List<string> list = new List<string>();
                list.Add(this["UserName"]);
                list.Add(this["Password"]);
                // The indexer returns string.Empty for valid fields, and these entries are removed
                // so they do not become blank lines in the joined text.
                list.RemoveAll(str => string.IsNullOrWhiteSpace(str));
                if (list.Count > 0)
                {
                    return String.Join("\r\n", list);
                }
                return string.Empty;
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // A value of only spaces counts as empty here, and any other column name yields
                // string.Empty.
                switch (columnName)
                {
                    case "UserName":
                        if (string.IsNullOrWhiteSpace(UserName))
                        {
                            return ErrorMessage.LoginNameNotEmptyErrorMessage;
                        }
                        break;
                    case "Password":
                        if (string.IsNullOrWhiteSpace(Password))
                        {
                            return ErrorMessage.PasswordNotEmptyErrorMessage;
                        }
                        break;
                    default:
                        break;
                }
                return string.Empty;
            }
        }

        // Fields
        private string userName;
        private string password;
    }
}
