/*
 * Dialog for adding or editing a child member. The parameterless constructor binds a fresh
 * MemberInfoPRE for a new member, while the id constructor fetches an existing child once the
 * window loads and rebinds the DataContext on the UI thread. OK sends the bound model to
 * AddChildMember or UpdateChildMember the same way and closes with DialogResult true on success.
 * The shop list can be filtered, fully selected or inverted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
namespace JSON.GTA.ControlLibrary
{
    public partial class AddSubset : BaseWindow
    {
        /// <summary>
        /// Bound as the DataContext, and read by the OK, Inverse and search handlers.
        /// </summary>
        private  MemberInfoPRE _memberInfoPRE;
        private int _id;


        /// <summary>
        /// 对象构造
        /// </summary>
        /// <param name="id"></param>
        public AddSubset(int id)
        {
            InitializeComponent();
            _id = id;
            // Passwordenable is shown when editing an existing member and hidden for a new one.
            Passwordenable.Visibility = Visibility.Visible;
            this.Loaded += new RoutedEventHandler(AddSubset_Loaded);
        }

        public AddSubset()
        {
            InitializeComponent();
            _memberInfoPRE = new MemberInfoPRE();
            Passwordenable.Visibility = Visibility.Hidden;
            this.DataContext = _memberInfoPRE;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void AddSubset_Loaded(object sender, RoutedEventArgs e)
        {
            this.IsShowProgressBar = true;
            // Runs on a thread-pool thread through BeginInvoke. On any exception it shows a dialog
            // and returns null, so the callback keeps the old DataContext but still hides the
            // progress bar.
            Func<MemberInfoPRE> AddMemberPRE = delegate()
            {
                try
                {
                    return ExtensionMemberInfo.ToMemberInfoPRE(ApiClient.GetMemberClient().FindChildMember(_id), 0);
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString(), null);
                }
                return null;
            };
            AddMemberPRE.BeginInvoke(t =>
                {
                    MemberInfoPRE memberInfo = AddMemberPRE.EndInvoke(t);
                    // The callback runs on the pool thread, so UI updates are marshalled through
                    // the Dispatcher.
                    if (!Dispatcher.CheckAccess())
                    {
                        Dispatcher.Invoke(new Action(delegate()
                        {
                            if (memberInfo != null)
                            {
                                _memberInfoPRE = memberInfo;
                                this.DataContext = _memberInfoPRE;
                               
                            }
                            this.IsShowProgressBar = false;
                        }));
                    }

                }, null);	
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Any validation text collected by the model blocks the save and is shown instead.
            if (_memberInfoPRE.Error.Length > 0)
            {
                MessageBoxHelper.ShowMessage(_memberInfoPRE.Error.ToString());
                return;
            }
            this.IsShowProgressBar = true;
            Func<bool> OKFun = delegate()
            {
                try
                {
                    // An Id of -1 marks a member that is not yet stored, so it is added; any other
                    // Id updates the existing child.
                    if (_memberInfoPRE.Id == -1)
                    {
                        ApiClient.GetMemberClient().AddChildMember(_memberInfoPRE.ToMemberInfoAPI());
                    }
                    else
                    {
                        ApiClient.GetMemberClient().UpdateChildMember(_memberInfoPRE.ToMemberInfoAPI());
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message.ToString());                  
                    return false;
                }
            };

            // On success the dialog closes with DialogResult true. On failure the message has
            // already been shown, and only the progress bar is hidden so the user can retry.
            OKFun.BeginInvoke(t =>
            {
                bool isok = OKFun.EndInvoke(t);
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(delegate()
                    {
                        if (isok)
                        {
                            this.DialogResult = true;
                            return;
                        }
                        this.IsShowProgressBar = false;
                    }));
                }
            }, null); 
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectAll();
        }

        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            // Flips IsSelected on every shop item, including items hidden by the current search
            // filter.
            foreach (ShopItem obj in _memberInfoPRE.ShopItems.ToArray())
            {
                obj.IsSelected = !obj.IsSelected;
            }
        }


        private void SertchKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_memberInfoPRE.ShopItems != null)
            {
                List<ShopItem> items = new List<ShopItem>();
                foreach (ShopItem item in _memberInfoPRE.ShopItems)
                {
                    // Keeps items whose Titles contain the trimmed search text, plus any selected
                    // item so it stays visible. An empty search matches everything because IndexOf
                    // returns 0. For example, "ab" keeps "cab" and a selected "xyz" but drops an
                    // unselected "xyz".
                    if (item.Titles.IndexOf(textBack.Text.Trim()) != -1 || item.IsSelected)
                    {
                        items.Add(item);
                    }
                }
                // The new collection holds the same ShopItem objects, so selection changes still
                // reach the model.
                listBox.ItemsSource = new ObservableCollection<ShopItem>(items);
            }
        }
    }
}
