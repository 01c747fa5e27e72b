/*
 * Adapts an account-and-password login to the ILogin interface, with validation that WPF bindings
 * can read through IDataErrorInfo. Assigning AccountList can pre-fill the first stored account.
 * Typing an account name looks up the matching stored entry and loads its saved password.
 * RememberPassword and AutomaticLogin keep each other consistent. Login validates the fields,
 * collects machine details, calls the login API, trims the member's shop list to the handled shop
 * types, and attaches the member's marks and logistics ways before returning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Microsoft.VisualBasic.Devices;

namespace JSON.GTA.View
{
	/// <summary>
	/// Exposes change notification and per-field errors so a dialog can bind to it directly while
	/// it also serves as one ILogin choice.
	/// </summary>
	class BasicLogin : ILogin, INotifyPropertyChanged, IDataErrorInfo
	{
		public Uri Icon
		{
			get { return null; }
		}
		public string Title
		{
			get { return "JSON登陆"; }
		}

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged only when a handler is attached; the setters below call it only
		/// when a value actually changes.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		private ObservableCollection<LocalAccount> _accountList;
		public ObservableCollection<LocalAccount> AccountList
		{
			get { return this._accountList; }
			set
			{
				if (this._accountList != value)
				{
					this._accountList = value;
					this.OnPropertyChanged("AccountList");

					// Pre-fills the form from the new list, but only while no account name has
					// been entered yet.
					this.AutoSelectAccount();
				}
			}
		}

		/// <summary>
		/// With a non-empty list and an empty AccountName, loads the first entry. An empty or null
		/// list clears SelectedAccount. A list with a name already typed leaves everything as it
		/// is.
		/// </summary>
		private void AutoSelectAccount()
		{
			if (this._accountList != null && this._accountList.Count > 0)
			{
                if(string.IsNullOrEmpty(this.AccountName))
                {
                    this.SelectedAccount = this._accountList[0];
                    // The AccountName setter also re-looks-up SelectedAccount by name and sets
                    // Password and RememberPassword, so the next two lines repeat that work with
                    // the same entry.
                    this.AccountName = this.SelectedAccount.AccountName;
                    this.Password = this.SelectedAccount.AccountPassword;
                    this.RememberPassword = !string.IsNullOrWhiteSpace(this.Password);
                    // Runs last because turning AutomaticLogin on also forces RememberPassword on.
                    this.AutomaticLogin = SettingBLL.ExistsAutomaticLogin(this.AccountName);
                }
     
            }
			else
				this.SelectedAccount = null;
		}

		/// <summary>
		/// Set only by name lookup or by AutoSelectAccount; Login uses it to decide whether the
		/// password still needs hashing.
		/// </summary>
		public LocalAccount SelectedAccount { get; private set; }

		private string _accountName;
		public string AccountName
		{
			get { return this._accountName; }
			set
			{
				if (this._accountName != value)
				{
					// The change check uses the untrimmed input but the stored value is trimmed,
					// so " bob " is stored as "bob".
					this._accountName = value == null ? value : value.Trim();
					this.OnPropertyChanged("AccountName");

					// Takes the first stored account whose name matches exactly under
					// string.Compare; no match or no list gives null.
					this.SelectedAccount = this.AccountList == null ? null : this.AccountList.FirstOrDefault(a => string.Compare(this.AccountName, a.AccountName) == 0);
					this.OnPropertyChanged("SelectedAccount");

					// A typed name with no stored entry clears the password and the remember flag,
					// so the last account's saved password never carries over.
					if (this.SelectedAccount == null)
					{
						this.Password = string.Empty;
						this.RememberPassword = false;
					}
					else
					{
						this.Password = this.SelectedAccount.AccountPassword;
						this.RememberPassword = !string.IsNullOrWhiteSpace(this.Password);
					}
				}
			}
		}

		private string _password;
		public string Password
		{
			get { return this._password; }
			set
			{
				if (this._password != value)
				{
					this._password = value;
					this.OnPropertyChanged("Password");
				}
			}
		}

		private bool _rememberPassword;
		public bool RememberPassword
		{
			get { return this._rememberPassword; }
			set
			{
				if (this._rememberPassword != value)
				{
					this._rememberPassword = value;
					this.OnPropertyChanged("RememberPassword");

					// Automatic login needs a saved password, so unticking RememberPassword also
					// turns AutomaticLogin off. The AutomaticLogin setter does the reverse, and
					// the change guards stop the two setters from calling each other forever.
					if (!this._rememberPassword)
						this.AutomaticLogin = false;

				}
			}
		}

		private bool _automaticLogin;
		public bool AutomaticLogin
		{
			get { return this._automaticLogin; }
			set
			{
				if (this._automaticLogin != value)
				{
					this._automaticLogin = value;
					this.OnPropertyChanged("AutomaticLogin");

					if (this._automaticLogin)
						this.RememberPassword = true;
				}
			}
		}

        /// <summary>
        /// Removes the entry from the bound list only, then re-runs AutoSelectAccount so the form
        /// falls back to the first remaining entry or to no selection.
        /// </summary>
        public void RemoveAccount(int localId)
		{
			var entity = this.AccountList.FirstOrDefault(a => a.LocalId == localId);
			if (entity != null)
			{
				this.AccountList.Remove(entity);
				this.AutoSelectAccount();
			}
		}

		/// <summary>
		/// Validates first but collects machine details before checking the result; an invalid form
		/// ends in an exception carrying the joined error text.
		/// </summary>
		public MemberInfo Login()
		{
			var strErr = this.Error;

			string osFullName = string.Empty;
			string version = string.Empty;
            string macAddress = string.Empty;
            // Failures while reading OS, runtime or MAC details are swallowed, and each unread
            // value stays an empty string in the request.
            try
			{
				var computer = new ComputerInfo();
				osFullName = computer.OSFullName;
				version = Environment.Version.ToString();
				macAddress = AppUtility.GetMacAddress();
			}
			catch
			{
			}

			if (string.IsNullOrWhiteSpace(strErr))
			{
				var gtaLoginClient = ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo());
				// When the password equals the selected account's stored password, that stored
				// value is sent unchanged. Any other typed password, or any password with no
				// stored account, goes through StringToMD5Hash.
				var member = gtaLoginClient.Login(new GtaLoginReq()
				{
					Account = this.AccountName,
					Mac = macAddress,
					NetVersion = version,
					Password = this.SelectedAccount == null ? StringUtility.StringToMD5Hash(this.Password) : (this.Password == this.SelectedAccount.AccountPassword ? this.Password : StringUtility.StringToMD5Hash(this.Password)),
					SystemVersion = osFullName,
					Version = AppContext.Version,
                    InstallPath = AppUtility.ExecPath
				});

                // Keeps only shops of the listed ShopType values. The list is replaced only when
                // the filtered set passes IsEmptyAndGreaterThanZero and its count differs from the
                // original.
                if (member.Shops.IsEmptyAndGreaterThanZero())
                {
                    var allowActions = member.Shops.Where(s => s.ShopType == ShopType.TaoBao
                                                            || s.ShopType == ShopType.Paipai
                                                            || s.ShopType == ShopType.GTA
                                                            || s.ShopType == ShopType.CNAlibaba
                                                            || s.ShopType == ShopType.Amazon
                                                            || s.ShopType == ShopType.Ebay
                                                            || s.ShopType == ShopType.Jindong
                                                            || s.ShopType == ShopType.Dangdang
                                                            || s.ShopType == ShopType.CNXP

                                                            || s.ShopType == ShopType.AmazonIndia
                                                            || s.ShopType == ShopType.AmazonSingapore
                                                            || s.ShopType == ShopType.AmazonCN
                                                            || s.ShopType == ShopType.AmazonCA);
                    if (allowActions.IsEmptyAndGreaterThanZero() && member.Shops.Count != allowActions.Count())
                    {
                        member.Shops = new ReadOnlyCollection<ShopInfo>((from s in allowActions
                                                                         select s).ToArray());
                    }
                }

                // Makes two further API calls with the logged-in member, so a failure here also
                // fails the login.
                var memberClient = new MemberClient(WebUtility.GetApiUri(), member);
				member.Marks = new ReadOnlyCollection<MemberMark>(memberClient.GetAllMarks());
				member.AliLogisticsWays = new ReadOnlyCollection<MemberAliLogisticsWay>(memberClient.GetAllLogisticsWays());

				return member;
			}

			throw new Exception(strErr);
		}

		/// <summary>
		/// Joins the non-blank messages from both fields with new lines and gives an empty string
		/// when both are valid.
		/// </summary>
		public string Error
		{
			get
			{
				string[] arrErr = { this["AccountName"], this["Password"] };
				return string.Join(Environment.NewLine, from e in arrErr where !string.IsNullOrWhiteSpace(e) select e);
			}
		}

		/// <summary>
		/// Only "AccountName" and "Password" are checked; any other column name returns an empty
		/// string.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				var strErr = string.Empty;
				switch (columnName)
				{
					case "AccountName":
						if (string.IsNullOrWhiteSpace(this.AccountName))
							strErr = "请输入登录账号";
						break;
					case "Password":
						if (string.IsNullOrWhiteSpace(this.Password))
							strErr = "请输入登录密码";
						break;
				}
				return strErr;
			}
		}
	}
}
