/*
 * A dialog to add, edit or delete a stored China Post account, which is a customer id and a key.
 * Opening it with an existing account puts it in edit mode, and opening it with null puts it in
 * add mode. OK and Delete rewrite the account file through Helper.Save. They then reload the list
 * with Helper.GetAccounts into the view model and choose the selected account, so the view model
 * must be supplied through ShowWindow before either button is used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;


namespace JSON.GTA.Logistics.ChinaPostInformation
{
    /// <summary>
    /// 中速—登录界面
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        /// <summary>
        /// Holds the name the account had when the dialog opened. Edit mode finds the stored entry
        /// by this name, even if the user has changed the text.
        /// </summary>
        public string displayName;
        private ViewModels v;
        /// <summary>
        /// True for a new account. The constructor sets it to false when an existing account is
        /// passed in.
        /// </summary>
        public bool isAdd = true;
        /// <summary>
        /// 中速—登录界面
        /// </summary>
        /// <param name="Accounts"></param>
        public LoginWindow(MyTypes Accounts)
        {
            InitializeComponent();
            if (Accounts != null)
            {
                this.Account.Text = Accounts.Name;
                this.key.Text = Accounts.Value;
                displayName = Accounts.Name;
                isAdd = false;
            }
        }
        /// <summary>
        /// Returns true only when the dialog closes with DialogResult true, which happens after OK
        /// succeeds. From another thread it calls itself synchronously through the Dispatcher and
        /// passes the result back.
        /// </summary>
        internal static bool ShowWindow(MyTypes accounts, ViewModels viewModel)
        {
            if (Application.Current.IsUIThread())
            {
                return new LoginWindow(accounts) { v = viewModel }.ShowDialog() == true;
            }
            else
            {
                return (bool)Application.Current.Dispatcher.Invoke((Func<MyTypes, ViewModels, bool>)ShowWindow, accounts, viewModel);
            }
        }
        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.Account.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.BigCusstomNotNull);
                return;
            }

            if (string.IsNullOrWhiteSpace(this.key.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }

            // Edit mode: every stored account is rewritten. The entry named displayName is
            // replaced by the typed values and marked default, and all others lose the default
            // flag. Save with isAdd false overwrites the file.
            if (!isAdd)
            {
                List<MyTypes> myTypes = Helper.GetAccounts();
                List<string> nowDatas = new List<string>();
                foreach (var item in myTypes)
                {
                    if (item.Name == displayName)
                    {
                        nowDatas.Add(Account.Text);
                        nowDatas.Add(key.Text);
                        nowDatas.Add("true");
                    }
                    else
                    {
                        nowDatas.Add(item.Name);
                        nowDatas.Add(item.Value);
                        nowDatas.Add("false");
                    }
                }
                Helper.Save(isAdd, LogisticsCompany.ChinaPost, nowDatas.ToArray());
                v.Accounts = new ObservableCollection<MyTypes>(Helper.GetAccounts());
                v.Account = v.Accounts.FirstOrDefault(t => t.Name == Account.Text && t.Value == key.Text && t.IsDefault);
                this.DialogResult = true;
                return;
            }

            // Add mode: an existing entry with the same trimmed name and key is dropped, so it is
            // not stored twice. The others are marked non-default, and the new account is appended
            // as the default.
            List<MyTypes> myTypesNow = Helper.GetAccounts();
            List<string> nowDatas1 = new List<string>();
            if (myTypesNow != null && myTypesNow.Count > 0)
            {
                foreach (var item in myTypesNow)
                {
                    if (item.Name == Account.Text.Trim() && item.Value == key.Text.Trim())
                    {
                        continue;
                    }
                    nowDatas1.Add(item.Name);
                    nowDatas1.Add(item.Value);
                    nowDatas1.Add("false");
                }
            }
            nowDatas1.Add(Account.Text.Trim());
            nowDatas1.Add(key.Text.Trim());
            nowDatas1.Add("true");

            // On this path !isAdd is false, so the whole file is rewritten. Appending would
            // duplicate the accounts that are already in the list.
            Helper.Save(!isAdd, LogisticsCompany.ChinaPost, nowDatas1.ToArray());
            v.Accounts = new ObservableCollection<MyTypes>(Helper.GetAccounts());
            v.Account = v.Accounts.FirstOrDefault(t => t.Name == Account.Text && t.Value == key.Text && t.IsDefault);
            this.DialogResult = true;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            List<MyTypes> myTypes = Helper.GetAccounts();
            // Deleting the only remaining account is refused, so the file always keeps at least
            // one entry.
            if (myTypes != null && myTypes.Count == 1)
            {
                MessageBoxHelper.ShowMessage("必须保留至少一个账号信息,不允许删除!");
                return;
            }

            List<string> nowDatas = new List<string>();
            if (myTypes != null && myTypes.Count() > 0)
            {
                foreach (var item in myTypes)
                {
                    // The entry to delete is matched on the untrimmed text in both boxes. Every
                    // account that remains is saved with the default flag set to false.
                    if (item.Name == Account.Text && item.Value == key.Text)
                    {
                        continue;
                    }
                    nowDatas.Add(item.Name);
                    nowDatas.Add(item.Value);
                    nowDatas.Add("false");
                }
                Helper.Save(false, LogisticsCompany.ChinaPost, nowDatas.ToArray());
                List<MyTypes> newDatas = Helper.GetAccounts();
                if (newDatas != null && newDatas.Count > 0)
                {
                    v.Accounts = new ObservableCollection<MyTypes>(newDatas);
                    if (v.Accounts == null || v.Accounts.Count == 0)
                    {
                        return;
                    }
                    // Because every remaining flag was saved as false, normally no default is
                    // found and the first account is selected. For example, deleting B from A, B,
                    // C selects A.
                    var defaultItem = v.Accounts.FirstOrDefault(t => t.IsDefault);
                    if (defaultItem == null)
                    {
                        v.Account = v.Accounts[0];
                    }
                    else
                    {
                        v.Account = defaultItem;
                    }
                }
                this.Close();
            }
        }
    }
    /// <summary>
    /// One stored account: Name is the customer id, Value is the key, and IsDefault is the flag.
    /// These map to the three lines each account takes in the config file.
    /// </summary>
    public class MyTypes
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string CountryCode { get; set; }
        public bool IsDefault { get; set; }

    }
}
