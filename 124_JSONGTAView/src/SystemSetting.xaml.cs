/*
 * Runs the system settings dialog. The window creates one nested ViewModel as its DataContext, and
 * the ViewModel loads shop model, login model, USD rate, browser choice, background color,
 * translation configuration, auto-login and sharing state when it is constructed. Save_Click asks
 * the ViewModel to persist everything and closes the dialog with DialogResult true only if that
 * succeeds, passing the shop-model-changed flag out to the caller. Recharge queries modules on a
 * background thread through ThreadProxy and opens the purchase window from QueryCallback. The
 * share checkbox first verifies the phone or secondary password, then calls the server and reverts
 * the toggle on failure.
 */
using GTA.AliTranslate.Models;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace JSON.GTA.View
{
    /// <summary>
    /// SystemSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetting : BaseWindow
    {
        /// <summary>
        /// The view model created in the constructor; XAML bindings and the click handlers below
        /// all work on this same instance.
        /// </summary>
        ViewModel _viewModel;

        /// <summary>
        /// Set only from the view model after a successful save, so the caller can read it once
        /// ShowDialog has returned true.
        /// </summary>
        private bool isUpdateShopmModel;
        public bool IsUpdateShopmModel
        {
            get { return isUpdateShopmModel; }
            set { isUpdateShopmModel = value; }
        }

        public SystemSetting()
        {
            InitializeComponent();
            // Only these two shop models are offered; the view model's AliShopModel, loaded from
            // GTASetting, selects among them.
            cbxShopModel.ItemsSource = new AliShopModelType[] { AliShopModelType.Ibox, AliShopModelType.OpenApp };
            // All loading runs synchronously inside the ViewModel constructor, so bindings see
            // loaded values as soon as DataContext is assigned.
            DataContext = _viewModel = new ViewModel(this);
            // Sub accounts cannot change sharing, so the label and checkbox are collapsed and keep
            // no layout space.
            if (!AppContext.IsMainAccount)
            {
                this.txtShare.Visibility = Visibility.Collapsed;
                this.chkShare.Visibility = Visibility.Collapsed;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // SaveDatas shows its own success or failure message; on false the dialog stays open
            // so the user can correct and retry.
            if (_viewModel.SaveDatas())
            {
                // Copied before DialogResult is set, because setting DialogResult closes the modal
                // window and the caller reads this property afterwards.
                this.IsUpdateShopmModel = _viewModel.IsUpdateShopmModel;
                this.DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with false persists nothing; edits made in the view model are simply
            // dropped.
            this.DialogResult = false;
        }

        private void TestBrowser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Yields the empty value of the default entry, a Value from Browser.xml, or the
                // executable path chosen under "other".
                string browser = _viewModel.GetCurrentBrowser();
                string url = "http://www.browsertest.example";
                if (string.IsNullOrWhiteSpace(browser))
                {
                    try
                    {
                        // Passing only the URL lets the shell open it with the system's registered
                        // handler; if that throws, Internet Explorer is tried instead.
                        System.Diagnostics.Process.Start(url);
                    }
                    catch
                    {
                        System.Diagnostics.Process.Start("iexplore.exe", url);
                    }
                }
                else
                    System.Diagnostics.Process.Start(browser, url);
            }
            catch (Win32Exception)
            {
                // Process.Start throws Win32Exception when the executable cannot be found or
                // started, which is why this case gets its own message.
                MessageBoxHelper.ShowMessage("无法找到当前浏览器，请确认是否已安装当前选中的浏览器。");
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void SelectBrowser_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "浏览器程序|*.exe";
            // ShowDialog returns a nullable bool and only true means a file was picked;
            // OtherBrowser is used only while SelectedBrowser is "other".
            if (dialog.ShowDialog() == true)
            {
                _viewModel.OtherBrowser = dialog.FileName;
            }
        }

        /// <summary>
        /// Bindable state of the dialog; every setter compares before raising PropertyChanged, so
        /// assigning an equal value sends no notification.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            SystemSetting SystemSetting;
            private readonly AccountBLL _accountBLL;
            /// <summary>
            /// The background color is stored as plain text in this file, read by ReadBackground
            /// and written by SaveDatas.
            /// </summary>
            public string WindowBackgroundColorPath = System.IO.Path.Combine(AppUtility.SettingsPath, "WindowBackgroundColor.txt");
            bool _automaticLogin, _isWaiting;
            string _waitMessage;
            int _msPageCount;
            TranslationConfiguration[] _configurations;
            TranslationConfiguration _configuration;
            bool _isEnableShare;

            /// <summary>
            /// Overwritten by ReadData with the last deposit response it deserialized.
            /// </summary>
            public UserDepositModel userDepositModelShow;

            /// <summary>
            /// 可使用字数
            /// </summary>
            private double _deposiotCharacter = 0d;

            public ViewModel(SystemSetting systemSetting)
            {
                _accountBLL = new AccountBLL();
                // IsWaiting brackets the synchronous loading below and is cleared at the end of
                // the constructor.
                IsWaiting = true;
                WaitMessage = "正在加载";
                this.SystemSetting = systemSetting;
                TranslationToolTip = @"阿里翻译引擎，快速翻译、无需等待、稳定可靠
翻译更精准，贴合跨境买家阅读习惯
电商领域多种场悬进行优化，提升产品成交率";

                LoadDatas();
                // Offers every value of the enum, in the order Enum.GetValues returns them, sorted
                // by underlying value.
                Configurations = Enum.GetValues(typeof(TranslationConfiguration)).OfType<TranslationConfiguration>().ToArray();
                // The saved setting text is turned into the enum with FreeOfCharge supplied as the
                // default.
                Configuration = SettingBLL.CreateInstance().GetSetting(SettingKeys.TranslationConfiguration).ToEmun(TranslationConfiguration.FreeOfCharge);
                // AppContext is refreshed first so that CharactersRemaining read next reflects
                // that refresh.
                AppContext.ReadData();
                DeposiotCharacter = AppContext.CharactersRemaining;

                // The same ExistsAutomaticLogin call is repeated in SaveDatas so that the setting
                // is written only when it changed.
                AutomaticLogin = SettingBLL.ExistsAutomaticLogin(AppContext.AccountName);
                IsEnableShare = AppContext.OnlineAccount.IsEnableShare;
                IsWaiting = false;
            }

            /// <summary>
            /// Queries the deposit endpoint for the given user id, joins the response lines with
            /// CRLF, deserializes it and converts the amount; GetResponse throws on error status
            /// codes, so any network, HTTP or JSON failure returns 0.
            /// </summary>
            private double ReadData(string url, int Id)
            {
                try
                {
                    HttpWebRequest req = (HttpWebRequest)System.Net.WebRequest.Create(url + "/api/Recharge/SelectDeposit?UserId=" + Id.ToString());
                    req.Method = "Get";
                    req.ContentType = "application/json;charset=UTF-8";
                    HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                    Stream stream = response.GetResponseStream();
                    string temp = "";
                    string result = "";
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    while ((temp = reader.ReadLine()) != null)
                    {
                        result += (temp + "\r\n");
                    }
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    UserDepositModel userDepositModel = serializer.Deserialize<UserDepositModel>(result);
                    userDepositModelShow = userDepositModel;
                    double deposit = 0d;
                    // Deposit is converted to int, divided by 10000, formatted to four decimals
                    // and parsed back; for example 123456 becomes 12.3456.
                    double.TryParse((System.Convert.ToInt32(userDepositModel.Deposit) * 1d / 10000d).ToString("0.0000"), out deposit);
                    return deposit;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            #region Propertys

            /// <summary>自动登录</summary>
            public bool AutomaticLogin
            {
                get { return _automaticLogin; }
                set
                {
                    if (_automaticLogin != value)
                    {
                        _automaticLogin = value;
                        OnPropertyChanged("AutomaticLogin");
                    }
                }
            }

            /// <summary>等待状态</summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>等待说明</summary>
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            /// <summary>翻译订单页大小</summary>
            public int MsPageSize
            {
                get { return _msPageCount; }
                set
                {
                    if (_msPageCount != value)
                    {
                        _msPageCount = value;
                        OnPropertyChanged("MsPageSize");
                    }
                }
            }

            /// <summary>
            /// 配置
            /// </summary>
            public TranslationConfiguration[] Configurations
            {
                get { return _configurations; }
                set
                {
                    if (_configurations != value)
                    {
                        _configurations = value;
                        OnPropertyChanged("Configurations");
                    }
                }
            }

            /// <summary>
            /// 配置
            /// </summary>
            public TranslationConfiguration Configuration
            {
                get { return _configuration; }
                set
                {
                    if (_configuration != value)
                    {
                        _configuration = value;
                        OnPropertyChanged("Configuration");
                    }
                }
            }

            #endregion

            /// <summary>
            /// 是否允许分享给子帐户(下属员工)使用
            /// </summary>
            public bool IsEnableShare
            {
                get { return _isEnableShare; }
                set
                {
                    if (_isEnableShare != value)
                    {
                        _isEnableShare = value;
                        OnPropertyChanged("IsEnableShare");
                    }
                }
            }

            /// <summary>
            /// 可使用字数
            /// </summary>
            public double DeposiotCharacter
            {
                get { return _deposiotCharacter; }
                set
                {
                    if (_deposiotCharacter != value)
                    {
                        _deposiotCharacter = value;
                        OnPropertyChanged("DeposiotCharacter");
                    }
                }
            }

            public string TranslationToolTip
            {
                get;
                set;
            }


            /// <summary>
            /// Fills shop model and login model from GTASetting, the USD rate, the browser list and
            /// selection, and the background color.
            /// </summary>
            public void LoadDatas()
            {
                var id = AppContext.AccountName;

                AliShopModel = GTASetting.Current.AliShopModel;
                LoginModel = GTASetting.Current.LoginModel;
                // Only the USD rate is loaded here; MoreInfo_Click later refreshes it from
                // RateHelper after the rate window closes.
                Rate = (double)RateHelper.Current.GetRate("USD").Value;
                LoadDataForBrowser();

                Background = ReadBackground();
            }

            private void LoadDataForBrowser()
            {
                // The default entry's value is empty, which GetCurrentBrowser returns and
                // TestBrowser_Click handles by opening the URL through the shell.
                List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
                items.Add(new KeyValuePair<string, string>("默认浏览器", string.Empty));
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, Load does not fetch external DTDs or entities referenced
                    // by the file.
                    doc.XmlResolver = null;
                    doc.Load(System.IO.Path.Combine(AppUtility.DataPath, "Browser.xml"));
                    // Expects Item elements under an Items root, each carrying Key and Value
                    // attributes; entries with either attribute blank are skipped.
                    foreach (XmlNode item in doc.SelectNodes("Items/Item"))
                    {
                        string key = item.GetAttributeValue("Key");
                        string value = item.GetAttributeValue("Value");
                        if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(value))
                            items.Add(new KeyValuePair<string, string>(key, value));
                    }
                }
                catch
                {
                }
                // If Browser.xml is missing or malformed, the empty catch leaves this array
                // holding only the default entry.
                Browser = items.ToArray();
                string currentBrowser = AppUtility.ReadForSetting("DefaultBrowser.txt");
                // The saved value is compared case-insensitively with each entry's Value; a match
                // is stored lowercased as the selection, otherwise it is treated as a custom
                // executable path.
                if (Browser.Contains(o => string.Compare(o.Value, currentBrowser, true) == 0))
                {
                    SelectedBrowser = currentBrowser.ToLower();
                }
                else
                {
                    // "other" is the value IsOtherBrowser checks for, which switches
                    // GetCurrentBrowser to OtherBrowser.
                    SelectedBrowser = "other";
                    OtherBrowser = currentBrowser;
                }
            }

            /// <summary>
            /// 保存数据
            /// </summary>
            public bool SaveDatas()
            {
                // The steps run in order and nothing is rolled back: if a later step throws,
                // earlier ones stay saved, the failure message is shown and false is returned.
                try
                {
                    SaveData();
                    SettingBLL.CreateInstance().SaveSetting(SettingKeys.TranslationConfiguration, Configuration.ToString());
                    SaveDataForBrowser();
                    File.WriteAllText(WindowBackgroundColorPath, Background);

                    // Written only when the checkbox differs from what is stored for this account
                    // name.
                    if (AutomaticLogin != SettingBLL.ExistsAutomaticLogin(AppContext.AccountName))
                    {
                        SettingBLL.SaveAutomaticLoginSetting(AutomaticLogin, AppContext.AccountName);
                    }

                    MessageBoxHelper.ShowMessage(Lang.SystemSettingSaveSucceed);
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(string.Format(Lang.SystemSettingSaveFailFormat, ex.Message));
                    return false;
                }
            }

            private string background;

            public string Background
            {
                get { return background; }
                set
                {
                    if (background != value)
                    {
                        background = value;
                        OnPropertyChanged("Background");
                    }
                }
            }

            /// <summary>
            /// Returns the file text when the file exists; a missing file or a read error gives the
            /// same default color that Rest_Click applies.
            /// </summary>
            public string ReadBackground()
            {
                try
                {
                    if (File.Exists(WindowBackgroundColorPath))
                    {

                        return File.ReadAllText(WindowBackgroundColorPath);
                    }
                }
                catch
                {
                    return "#2C3E5B";
                }
                return "#2C3E5B";
            }

            /// <summary>
            /// Writes MsPageSize as text to MsPageCount.txt, the file GetMsOrderPageSize reads.
            /// </summary>
            private void SaveMsOrderPageSize()
            {
                AppUtility.SaveForSetting("MsPageCount.txt", MsPageSize.ToString());
            }

            /// <summary>
            /// Parses the saved text as int; anything unparsable, including a missing value, gives
            /// 100, so "50" gives 50 and "abc" gives 100.
            /// </summary>
            private int GetMsOrderPageSize()
            {
                string pageCountStr = AppUtility.ReadForSetting("MsPageCount.txt");
                int pageCount = 0;
                if (int.TryParse(pageCountStr, out pageCount))
                    return pageCount;
                return 100;
            }

            private bool _isShow;
            public bool IsShow
            {
                get { return _isShow; }
                set
                {
                    if (_isShow != value)
                    {
                        _isShow = value;
                        OnPropertyChanged("IsShow");
                    }
                }
            }




            private AliShopModelType _aliShopModel;
            public AliShopModelType AliShopModel
            {
                get { return _aliShopModel; }
                set
                {
                    if (_aliShopModel != value)
                    {
                        _aliShopModel = value;
                        OnPropertyChanged("AliShopModel");
                    }
                }

            }

            private LoginSetter _loginModel;
            public LoginSetter LoginModel
            {
                get { return _loginModel; }
                set
                {
                    if (_loginModel != value)
                    {
                        _loginModel = value;
                        OnPropertyChanged("LoginModel");
                    }
                }

            }
            private double _rate;
            public double Rate
            {
                get { return _rate; }
                set
                {
                    if (_rate != value)
                    {
                        _rate = value;
                        OnPropertyChanged("Rate");
                    }
                }
            }

            /// <summary>
            /// Starts false for each view model and is set true only by SaveData; no shown code
            /// resets it.
            /// </summary>
            public bool IsUpdateShopmModel { get; set; }

            /// <summary>
            /// Stores whatever GetCurrentBrowser returns, so the next LoadDataForBrowser can match
            /// and reselect it.
            /// </summary>
            private void SaveDataForBrowser()
            {
                //拿到的下拉框的值
                AppUtility.SaveForSetting("DefaultBrowser.txt", GetCurrentBrowser());
            }

            private void SaveData()
            {
                // The flag is raised only when the chosen model differs from both stored values;
                // for example, stored Ibox with OpenApp chosen raises it unless AliShopModelValue
                // is already OpenApp.
                if (GTASetting.Current.AliShopModel != AliShopModel && GTASetting.Current.AliShopModelValue != AliShopModel)
                    IsUpdateShopmModel = true;
                GTASetting.Current.LoginModel = LoginModel;
                GTASetting.Current.AliShopModel = AliShopModel;
                // Both values are assigned before one Save call, so they are persisted together.
                GTASetting.Current.Save();
            }

            #region INotifyPropertyChanged 成员
            /// <summary>属性改变时引发。</summary>
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Notifies any bound listener; with no subscriber the call does nothing.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

            }
            #endregion



            /// <summary>
            /// Pairs of display name and value; assigned only by LoadDataForBrowser.
            /// </summary>
            public KeyValuePair<string, string>[] Browser { get; private set; }

            private string _selectedBrowser;
            public string SelectedBrowser
            {
                get
                {
                    return _selectedBrowser;
                }
                set
                {
                    if (_selectedBrowser != value)
                    {
                        _selectedBrowser = value;
                        OnPropertyChanged("SelectedBrowser");
                        // IsOtherBrowser is computed from SelectedBrowser, so its notification is
                        // raised together with it.
                        OnPropertyChanged("IsOtherBrowser");
                    }
                }
            }

            public bool IsOtherBrowser
            {
                get { return SelectedBrowser == "other"; }
            }

            private string _otherBrowser;
            public string OtherBrowser
            {
                get { return _otherBrowser; }
                set
                {
                    if (_otherBrowser != value)
                    {
                        _otherBrowser = value;
                        OnPropertyChanged("OtherBrowser");
                    }
                }
            }

            /// <summary>
            /// Picks the custom path when "other" is selected, otherwise the selected entry's
            /// value.
            /// </summary>
            public string GetCurrentBrowser()
            {
                if (IsOtherBrowser)
                    return OtherBrowser;
                return SelectedBrowser;
            }
        }

        private void Rest_Click(object sender, RoutedEventArgs e)
        {
            // Resets the color in memory only; it reaches the file when Save succeeds.
            _viewModel.Background = "#2C3E5B";
        }


        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.Utilities.WebUtility.OpenUrl("https://www.alifanyi.com/ai/index.html");
        }

        private void MoreInfo_Click(object sender, RoutedEventArgs e)
        {
            ExchangeRate rate = new ExchangeRate();
            // The exchange rate window is modal, so the rate is re-read only after it closes; a
            // null result keeps the displayed rate.
            rate.ShowDialog();

           Nullable<double> rate1= RateHelper.Current.ReadRate();
           if (rate1 != null)
           {
               _viewModel.Rate = (double)rate1;
           }
           
        }



        private void TranslateSet_Selected(object sender, RoutedEventArgs e)
        {
            // Index 1 shows the extra panel; Hidden keeps its layout space reserved, unlike
            // Collapsed.
            if (translateSet.SelectedIndex == 1)
                hiddenData.Visibility = System.Windows.Visibility.Visible;
            else
                hiddenData.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Receives the module query result from ThreadProxy, first hiding the progress bar that
        /// Recharge_MouseDown showed.
        /// </summary>
        private void QueryCallback(ThreadProxyCallbackResult obj)
        {
            try
            {
                this.IsShowProgressBar = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    // On a query error the whole settings window closes and any unsaved edits are
                    // dropped.
                    this.Close();
                }
                else
                {
                    // The module to buy is found by its title; any other module list without that
                    // title leads to the update message.
                    ModuleInfo module = ((obj.Result as ModuleInfo[]).ToList()).FirstOrDefault(x => x.Title == "高级翻译");
                    if (module != null)
                    {
                        // ModuleByPay is modal and owned by this window, so the lines after it run
                        // only once it has closed.
                        new ModuleByPay(module.Id, false) { Owner = this }.ShowDialog();
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("当前版本没开通高级翻译服务,请您更新版本再尝试。");
                    }
                    // Remaining characters are re-read after the purchase window closes so that a
                    // new recharge shows immediately.
                    AppContext.ReadData();
                    _viewModel.DeposiotCharacter = AppContext.CharactersRemaining;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// 充值：查询模块，QueryCallback 打开“高级翻译”的购买窗口
        /// </summary>
        private void Recharge_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The progress bar stays visible until QueryCallback runs with the result of Query.
            this.IsShowProgressBar = true;
            ThreadProxy.Execute(() => ApiClient.GetModuleClient().Query(), QueryCallback);
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            // Passing null event args works because Recharge_MouseDown never reads them.
            Recharge_MouseDown(sender, null);
        }

        private void UserDetails_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens usage details with the remaining count and deposit model held in AppContext;
            // Hyperlink_Click_1 opens the same window.
            new UsageDetails(AppContext.CharactersRemaining, AppContext.staticDepositModelShow) { Owner = this }.ShowDialog();
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            new UsageDetails(AppContext.CharactersRemaining, AppContext.staticDepositModelShow) { Owner = this }.ShowDialog();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            setShare();
        }

        /// <summary>
        /// Confirms the user's identity before sending the share setting to the server, and
        /// reverses the checkbox value whenever that does not go through.
        /// </summary>
        private void setShare()
        {

            bool IsBoundingPhoneNumber = false;
            bool isSuccess = false;
            // A missing or unparsable setting leaves IsBoundingPhoneNumber false, so phone
            // verification is shown instead of the secondary password check.
            bool.TryParse(SettingBLL.CreateInstance().GetSetting(SettingKeys.IsBoundingPhoneNumber), out IsBoundingPhoneNumber);
            if (!IsBoundingPhoneNumber)
            {
                isSuccess = new VerifyPhone().ShowDialog() == true;
            }
            else
                isSuccess = VerifySecondaryPassword.Verify(this, true);
            if (isSuccess)
            {
                _viewModel.IsWaiting = true;
                ThreadProxy.Execute(() =>
                {
                    // AppContext is updated only when the server call returns true.
                    if (ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).SetIsEnableShare(_viewModel.IsEnableShare))
                    {
                        AppContext.OnlineAccount.IsEnableShare = _viewModel.IsEnableShare;
                    }
                }, result =>
                {
                    _viewModel.IsWaiting = false;
                    if (result.HasError)
                    {
                        // On an error the toggle is reversed so the checkbox matches the unchanged
                        // server state, and the error is shown.
                        _viewModel.IsEnableShare = !_viewModel.IsEnableShare;
                        MessageBoxHelper.ShowMessage(result.Error);
                    }
                });
            }
            else
            {
                // Verification failed or was cancelled, so the value the checkbox set is flipped
                // back.
                _viewModel.IsEnableShare = !_viewModel.IsEnableShare;
            }

        }


    }
}
