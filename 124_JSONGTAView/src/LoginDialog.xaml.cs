/*
 * Code-behind for the login window. It drives startup and login through a private view model that
 * holds the basic login plus Microsoft and Google third-party logins. On load it checks the number
 * format, picks a network route, upgrades the local User.db, optionally checks the system, loads
 * saved accounts, starts the software upgrade check, and then logs in automatically if the stored
 * settings ask for it. Background work runs through ThreadProxy.Execute, whose callbacks get
 * HasError, Error and Result. After a successful login, User.db is copied to User.bak, and if the
 * database fails later the user can restore it from that copy and restart.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DAL;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.View.Utility;
using Microsoft.VisualBasic.Devices;
using WebUtility = JSON.GTA.Utilities.WebUtility;

namespace JSON.GTA.View
{
	/// <summary>
	/// LoginDialog.xaml 的交互逻辑
	/// </summary>
	public partial class LoginDialog : BaseWindow
	{
		private readonly ViewModel _viewModel;

		public LoginDialog()
		{
			this.InitializeComponent();
			// The same ViewModel instance is the binding source and the object the handlers below
			// call.
			this.DataContext = this._viewModel = new ViewModel();
			this.Loaded += this.LoginDialog_Loaded;
		}

		private void LoginDialog_Loaded(object sender, RoutedEventArgs e)
		{
            // A decimal whose current-culture text differs from the invariant form means a
            // different decimal separator or digit grouping; the window closes before any other
            // startup work.
            if (123456789.12345678m.ToString() != "123456789.12345678")
            {
                MessageBoxHelper.ShowDialogMessage("您系统默认的数字格式有误，将会导致软件出现未知异常，为了保证软件正常使用，请先设置好后再使用软件。<a href='http://www.vendor.example/help/01010216-szjsonhelp.html'>查看设置教程</a>");
                Close();
                return;
            }

            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "自动选择最优线路……";
            // A route-selection error is shown but does not stop startup; the database and account
            // step runs in either case.
            ThreadProxy.Execute(WebUtility.OptimalRoute, result =>
            {
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);

                ThreadProxy.Execute(() =>
                {
                    _viewModel.WaitMessage = "升级本地数据……";
                    Maintainer.UserDBCreateOrUpgrade();
                    // The system check is skipped when the NotCheckSystem.txt marker exists in the
                    // data folder, and its exceptions are ignored.
                    if (!File.Exists(Path.Combine(AppUtility.DataPath, "NotCheckSystem.txt")))
                    {
                        try
                        {
                            new LocalConfigurationBLL().CheckSystem();
                        }
                        catch { }
                    }
                    _viewModel.WaitMessage = string.Empty;

                    var accountList = _viewModel.GetLocalAccounts();
                    int memberId = 0;
                    if (accountList != null && accountList.Any())
                    {
                        // Uses the member of the most recently logged-in account for the upgrade
                        // check; with no accounts, or no maximum login time, memberId stays 0.
                        var maxLastLoginTime = accountList.Max(x => x.LastLoginTime);
                        if (maxLastLoginTime != null)
                        {
                            var maxMemberId = accountList.Where(c => c.LastLoginTime == maxLastLoginTime)
                                .FirstOrDefault()?.MemberId;
                            memberId = maxMemberId == null ? 0 : maxMemberId.Value;
                        }
                    }
                    SoftwareUpgrade.Current.Start(memberId);
                    return accountList;
                }, obj =>
                {
                    _viewModel.IsWaiting = false;
                    if (obj.HasError)
                    {
                        // An error message that mentions System.Data.SQLite gets its own notice,
                        // with no restore offer.
                        if (obj.Error.Message.IndexOf("System.Data.SQLite") > -1)
                        {
                            MessageBoxHelper.ShowDialogMessage("升级“User.db”数据库出现未知异常，请联系交易助手QQ客服：800000000。\r\n出错的原因：当前软件缺少“System.Data.SQLite”文件");
                        }
                        else if (File.Exists(_viewModel.backupFile) && MessageBoxHelper.ConfirmYesNo("文件损坏，可能导致软件无法正常登陆，是否重启软件修改损坏文件？"))
                        {
                            // Restore path: copy the backup over User.db, log it, and restart the
                            // application.
                            _viewModel.IsWaiting = true;
                            _viewModel.WaitMessage = "正在修复...";
                            ThreadProxy.Execute(() =>
                            {

                                File.Copy(_viewModel.backupFile, Path.Combine(AppUtility.DataPath, "User.db"), true);
                                 _viewModel.Log("还原USER备份数据");
                                AppUtility.Restart();
                            }, objs =>
                            {
                                _viewModel.IsWaiting = false;
                            });
                        }
                        else
                        {
                            MessageBoxHelper.ShowDialogMessage(string.Format("升级“User.db”数据库出现未知异常，请联系交易助手QQ客服：800000000。\r\n出错的原因：{0}", obj.Error.Message));
                        }
                        // Every startup error closes the window unless a restart has already taken
                        // place.
                        Close();
                        return;
                    }

                    // Returns the loaded AutomaticLogin flag; when it is true, the same login
                    // routine as the button runs at once.
                    if (_viewModel.GetLocalAccountsCallbalk((LocalAccount[])obj.Result))
                    {
                        _viewModel.IsWaiting = true;
                        _viewModel.WaitMessage = "自动登录...";
                        ThreadProxy.Execute(_viewModel.Login, LoginCallback);
                    }
                });
            });
		}

		private void OpenOfficialSite_Click(object sender, RoutedEventArgs e)
		{
			WebUtility.OpenOfficialSite();
		}

		private void Login_Click(object sender, RoutedEventArgs e)
		{
			// With no login method selected, the first one is selected and the user must click
			// again.
			if (this._viewModel.SelectedItem == null)
			{
				this._viewModel.SelectedItem = this._viewModel.Items.FirstOrDefault();
				MessageBoxHelper.ShowMessage("请先选择登录方式");
				return;
			}

			this._viewModel.IsWaiting = true;
			// Removing the default-button state while waiting keeps Enter from starting a second
			// login; LoginCallback puts it back.
			this.btnLogin.IsDefault = false;
			ThreadProxy.Execute(this._viewModel.Login, LoginCallback);
		}

		private void LoginCallback(ThreadProxyCallbackResult obj)
		{
			this._viewModel.IsWaiting = false;
			this.btnLogin.IsDefault = true;

            if (obj.HasError)
            {
                // This exact text is thrown by ViewModel.Login when the user picks the close
                // option on the outdated-version prompt, so the window closes before the message
                // is shown.
                if (obj.Error.Message== "登录失败，需要更新到最新才能使用助手")
                {
                    Close();
                }

                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
			}

			// Result holds the bool from ViewModel.Login; false comes from a null member or from
			// an offered database restore.
			if ((bool)obj.Result)
			{
                LoginSucceeded();
                // The backup is taken only after a successful login, so User.bak holds a database
                // that has just worked.
                _viewModel.CopyUserFile();
                return;
			}

			MessageBoxHelper.ShowMessage("登录失败，请重新登录");
		}

        	/// <summary>
        	/// Hands off to the database upgrade window, closing this dialog before showing it.
        	/// </summary>
        	private void LoginSucceeded()
		{
			UpgradeDBProgress upgradeDBProgress = new UpgradeDBProgress(new Maintainer());
			Close();
			upgradeDBProgress.Show();
		}

		#region Command Event

		private void OpenThirdPartyLoginUrl_Click(object sender, ExecutedRoutedEventArgs e)
		{
			var login = this._viewModel.SelectedItem as ThirdPartyLogin;
			login?.OpenThirdPartyLoginUrl();
		}

		private void DeleteAccount_Click(object sender, ExecutedRoutedEventArgs e)
		{
			var entity = e.Parameter as LocalAccount;
			// The entry is removed from the list only when the database delete reports success.
			if (entity != null && MessageBoxHelper.Confirm(string.Format("确定删除“{0}”帐号信息？", entity.AccountName)))
				this._viewModel.DeleteLocalAccount(entity.LocalId);
		}

		private void NewAccount_Click(object sender, ExecutedRoutedEventArgs e)
		{
			// A registration that returns true goes straight to the post-login window.
			var isLoginSucceeded = new RegisterDialog { Owner = this }.ShowDialog();
			if (isLoginSucceeded == true)
				this.LoginSucceeded();
		}

		#endregion

		private void ResetPassword_Click(object sender, RoutedEventArgs e)
		{
			new ResetPasswordDialog { Owner = this }.ShowDialog();
		}

		/// <summary>
		/// Holds the login choices, the waiting state shown in the window, and the login and backup
		/// routines.
		/// </summary>
		private class ViewModel : INotifyPropertyChanged
		{
			private readonly BLL.AccountBLL _accountBLL;
			private readonly BasicLogin _basicLogin;
            /// <summary>
            /// User.bak in the data folder is written by CopyUserFile and read by both restore
            /// paths.
            /// </summary>
            public string backupFile = Path.Combine(AppUtility.DataPath, "User.bak");
			/// <summary>
			/// Once set, every later Login call throws straight away, so no login proceeds while an
			/// update is pending.
			/// </summary>
			bool IsUpdateVersion;

            public ViewModel()
			{
				this._accountBLL = new BLL.AccountBLL();
				this._basicLogin = new BasicLogin();

				// The basic login comes first, so it is the default selection and the one
				// Login_Click falls back to.
				this.Items = new System.Collections.ObjectModel.ReadOnlyCollection<ILogin>(new ILogin[] {
					this._basicLogin,
					new ThirdPartyLogin(ThirdPartyKinds.Microsoft),
					new ThirdPartyLogin(ThirdPartyKinds.Google)
				});

				this.SelectedItem = this.Items.FirstOrDefault();
			}

			public LocalAccount[] GetLocalAccounts()
			{
				return this._accountBLL.GetList();
			}

			public bool GetLocalAccountsCallbalk(LocalAccount[] accountList)
			{
				this._basicLogin.AccountList = new ObservableCollection<LocalAccount>(accountList);
				return this._basicLogin.AutomaticLogin;
			}

			#region INotifyPropertyChanged

			public event PropertyChangedEventHandler PropertyChanged;
			protected virtual void OnPropertyChanged(string propertyName)
			{
				if (this.PropertyChanged != null)
					this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}

			#endregion

			private bool _isWaiting;
			public bool IsWaiting
			{
				get { return this._isWaiting; }
				set
				{
					if (this._isWaiting != value)
					{
						this._isWaiting = value;
						this.OnPropertyChanged("IsWaiting");
					}
				}
			}

			private string _waitMessage;
			public string WaitMessage
			{
				get { return this._waitMessage; }
				set
				{
					if (this._waitMessage != value)
					{
						this._waitMessage = value;
						this.OnPropertyChanged("WaitMessage");
					}
				}
			}

			public ReadOnlyCollection<ILogin> Items { get; private set; }
			private ILogin _selectedItem;
			public ILogin SelectedItem
			{
				get { return this._selectedItem; }
				set
				{
					if (this._selectedItem != value)
					{
						this._selectedItem = value;
						this.OnPropertyChanged("SelectedItem");
					}
				}
			}

			public void DeleteLocalAccount(int localId)
			{
				if (this._accountBLL.Delete(localId))
					this._basicLogin.RemoveAccount(localId);
			}

			public bool Login()
			{
                // Compares the server's version number with the local AppContext.Version parsed as
                // an integer. The check applies only when both values are positive and the
                // server's is higher; an unparsable local version counts as 0, which skips it.
                if (IsUpdateVersion)  throw new Exception("正在更新版本....");

                var exe = ApiClient.GetLoginClient().IsDefaultVersion();

                int.TryParse(AppContext.Version, out var version);

                    if (exe>0&&version>0&& exe > version)
                    {
                       var a= MessageBoxHelper.ShowDialogWindow("提示", "您使用的全球交易助手版本太旧，为了保证您的数据安全，请升级到\r\n新版后再使用，如有其它问题，欢迎随时联系我们。给您带来不便\r\n非常抱歉！", new[] {"更新", "关闭软件"}, "更新", "关闭软件");

                    // The close choice throws the exact message LoginCallback matches to close the
                    // window. Any other choice marks an update as in progress and fails this
                    // login.
                    if (a == "关闭软件")
                    {
                        throw new Exception("登录失败，需要更新到最新才能使用助手");
                    }

                        IsUpdateVersion = true;
                        throw new Exception("正在更新版本....");
                    }

				
				var member = this.SelectedItem.Login();
				if (member != null)
				{
					// Unlike the account-name lookup in BasicLogin, this match ignores case; null
					// means the account is not stored yet.
					var dbAccount = this._basicLogin.AccountList == null ? null : this._basicLogin.AccountList.FirstOrDefault(a => string.Compare(a.AccountName, member.Account, true) == 0);
					try
					{
						#region 服务器时间校正

						// ServiceTime is read as DateTime ticks. The clock check applies only to
						// members with at least one GTA shop.
						var serviceTime = new DateTime(member.ServiceTime);
                        if (member.Shops?.Where(o => o.ShopType == ShopType.GTA).IsEmptyAndGreaterThanZero() == true)
                        {
                            // The TotalMinutes test alone already catches any gap over 5 minutes,
                            // for example a 6-minute difference.
                            if (Math.Abs((serviceTime - DateTime.Now).TotalMinutes) > 5
								|| Math.Abs((serviceTime - DateTime.Now).TotalHours) > 1
								|| Math.Abs((serviceTime - DateTime.Now).TotalDays) > 1
							)
							{
								MessageBoxHelper.ShowMessage(string.Format("您计算机的日期和时间（{0}）不正确，请调整为当前的北京时间，否则将影响部分功能使用。", DateTime.Now.ToString()));

								// Opens the Windows date and time control panel through a hidden
								// cmd.exe and waits for it to exit, so login blocks until that
								// panel is closed.
								Process p = new Process
								{
									StartInfo =
									{
										FileName = "cmd.exe",
										UseShellExecute = false,
										RedirectStandardInput = true,
										RedirectStandardOutput = true,
										RedirectStandardError = true,
										CreateNoWindow = true
									}
								};
								p.Start();
								p.StandardInput.WriteLine(@"rundll32.exe shell32.dll,Control_RunDLL timedate.cpl,,0 &exit");
								p.StandardInput.AutoFlush = true;
								p.StandardOutput.ReadToEnd();
								p.WaitForExit();
								p.Close();
							}
						}

						#endregion

						// The remember flag passed in is true only when the basic login is
						// selected and RememberPassword is ticked; third-party logins never pass
						// it.
						this._accountBLL.Update(member, dbAccount, (object)this._basicLogin == this.SelectedItem && this._basicLogin.RememberPassword);
						// Saves the basic login's AutomaticLogin flag and name whichever method
						// was used, and this is what startup reads next time.
						SettingBLL.SaveAutomaticLoginSetting(_basicLogin.AutomaticLogin, _basicLogin.AccountName);
					}
					catch (Exception)
					{
						// Any failure while saving the account offers the backup restore.
						// Accepting it returns false; declining rethrows the error to
						// LoginCallback.
						if (File.Exists(backupFile) && MessageBoxHelper.ConfirmYesNo("文件损坏，可能导致软件无法正常登陆，是否重启软件修改损坏文件？"))
						{
							IsWaiting = true;
							WaitMessage = "正在修复...";
							ThreadProxy.Execute(() =>
							{
								File.Copy(backupFile, Path.Combine(AppUtility.DataPath, "User.db"), true);
								 Log("还原USER备份数据");
								AppUtility.Restart();
							}, objs =>
							{
								IsWaiting = false;
							});
							return false;
						}
						throw;
					}
					// The hardware token is stored only after the account and settings save
					// without error.
					AppContext.HwToken = member.HwToken;
					return true;
				}
				return false;
			}
            /// <summary>
            /// 登录备份Users文件
            /// </summary>
            public void CopyUserFile()
            {
                // Overwrites any earlier backup.
                File.Copy(Path.Combine(AppUtility.DataPath, "User.db"), backupFile,true);
                Log("备份User文件");
            }
            public void Log(string content)
            {
                var dirPath = Path.Combine(AppUtility.DataPath, "Repair");
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                // Each entry goes to its own file in the Repair folder, named by the time to the
                // second, so two entries written in the same second share one file and the later
                // text replaces the earlier.
                File.WriteAllText(Path.Combine(dirPath, DateTime.Now.ToString("yyyyMMddHHmmss")), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+" "+ content+"！");

            }

        }
    }
    
}
