/*
 * Shows the current account's child accounts in a list and lets the user add, edit, delete or
 * reload them. The window loads the list on Loaded, on Refresh and after every confirmed add or
 * edit dialog through SetViewModel, which fetches members through ThreadProxy and refills the
 * PermissionsViewModel collection in the vd callback. The view model's EditCommand and
 * DeleteCommand take the clicked ListViewItem, recover its MemberInfoPRE and raise NofityEdit or
 * NofityDelete, which the window handles. MemberInfoPRE holds one child account with its own
 * selectable modules and shops, and validates itself through IDataErrorInfo.
 */
using JSON.GTA.BLL;
using JSON.GTA.Commands;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Permissions.xaml 的交互逻辑
    /// </summary>
    public partial class Permissions : BaseWindow
    {
        /// <summary>
        /// Created once per window and reused across reloads; only its collection contents are
        /// replaced, so the event subscriptions made in the constructor stay attached.
        /// </summary>
        readonly PermissionsViewModel _permissionsViewModel;
        public Permissions()
        {
            InitializeComponent();
            _permissionsViewModel = new PermissionsViewModel();
            // The window, not the view model, runs the edit dialog and the server-side delete, so
            // both handlers are attached before any data is loaded.
            _permissionsViewModel.NofityEdit += _permissionsViewModel_NofityEdit;
            _permissionsViewModel.NofityDelete += _permissionsViewModel_NofityDelete;
            // The first fetch starts after the window has loaded rather than inside the
            // constructor.
            Loaded += Permissions_Loaded;
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Reserves 330 pixels of the new width and splits the rest 2:3 between Menus and Shop;
            // for a width of 830 the remainder is 500, giving Menus 200 and Shop 300.
            double oldwidth = sizeInfo.NewSize.Width - 330;
            Menus.Width = oldwidth / 5 * 2;
            Shop.Width = oldwidth / 5 * 3;
        }
        void Permissions_Loaded(object sender, RoutedEventArgs e)
        {
            SetViewModel();
        }

        void _permissionsViewModel_NofityDelete(MemberInfoPRE memberInfoPRE)
        {
            // The progress bar stays on until the completion callback below clears it, whether or
            // not the delete succeeded.
            IsShowProgressBar = true;
            // The row leaves the bound collection, through RemoveForThread, only when the server
            // reports success; a false result leaves the list unchanged with no message, and an
            // exception is shown with its full text.
            Action action = ()=>
            {
                try
                {
                    if(ApiClient.GetMemberClient().DeleteChildMember(memberInfoPRE.Id))
                    {
                        _permissionsViewModel.MemberInfoPREs.RemoveForThread(memberInfoPRE);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString());
                }
            };
            // The completion callback runs on a worker thread, so EndInvoke and the progress bar
            // reset are sent to the window's Dispatcher.
            action.BeginInvoke(result =>
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke((Action)(() => 
                    {
                        action.EndInvoke(result);
                        IsShowProgressBar = false;
                    }));
                }
            }, null);
        }

        void _permissionsViewModel_NofityEdit(MemberInfoPRE memberInfoPRE)
        {
            // Passing the member Id opens the dialog for that existing account; setting Owner
            // keeps the dialog tied to this window.
            var addsubset = new AddSubset(memberInfoPRE.Id) { Owner = this };
            // Only a confirmed dialog triggers a full reload from the server; cancelling keeps the
            // current list as it is.
            if (addsubset.ShowDialog() == true)
            {
                SetViewModel();
            }
        }
        //点击增加按钮
        private void Insert_Click(object sender, RoutedEventArgs e)
        {
            // The parameterless constructor opens the dialog for a new child account; a true
            // result reloads the list so the new account appears.
            AddSubset subset = new AddSubset() { Owner = this };
            if (subset.ShowDialog() == true)
            {
                SetViewModel();
            }

        }
        //点击取消按钮
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        //点击刷新
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            SetViewModel();
        }
        /// <summary>
        /// 加载子账号列表
        /// </summary>
        private void SetViewModel()
        {
            // Shows the progress bar, then fetches the child members through ThreadProxy with vd
            // as the callback that receives the result or the error.
            IsShowProgressBar = true;
            ThreadProxy.Execute(() => ApiClient.GetMemberClient().GetChildMembers(), vd);
        }

        private void vd(ThreadProxyCallbackResult result)
        {
            
            // Cleared first so the progress bar is off on both the error and the success path.
            IsShowProgressBar = false;
            if (result.HasError)
            {
                // A load failure shows only the error message and then closes the whole window.
                MessageBoxHelper.ShowDialogMessage(result.Error.Message);
                this.Close();
                return;
            }
            var memberInfos = result.Result as List<API.Contract.MemberInfo>;
            // Clearing keeps the same ObservableCollection instance, so bindings see removals and
            // additions instead of a new collection; DataContext is assigned only here, so nothing
            // is bound to the view model before the first successful load.
            _permissionsViewModel.MemberInfoPREs.Clear();
            this.DataContext = _permissionsViewModel;
            memberInfos.ToMemberInfoPREs().ForEach(p => _permissionsViewModel.MemberInfoPREs.Add(p));
        }
    }
    /// <summary>
    /// Permissions的视图控制器
    /// </summary>
    public class PermissionsViewModel
    {
        /// <summary>
        /// 存储显示子账号集合
        /// </summary>
        public ObservableCollection<MemberInfoPRE> MemberInfoPREs { get; private set; }  = new ObservableCollection<MemberInfoPRE>();


        /// <summary>
        /// Created lazily on first read and cached, so every binding shares one RelayCommand
        /// instance.
        /// </summary>
        private ICommand _editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    // The parameter must be the row's ListViewItem; any other parameter, a row
                    // whose DataContext is not a MemberInfoPRE, or no NofityEdit subscriber makes
                    // the command do nothing.
                    _editCommand = new RelayCommand(x => {
                        try
                        {
                            var listView = x as ListViewItem;
                            if (listView != null)
                            {
                                var item = listView.DataContext as MemberInfoPRE;
                                if (item != null && NofityEdit != null)
                                    NofityEdit(item);
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBoxHelper.ShowDialogMessage(e.ToString());
                        }
                    });
                }
                return _editCommand;
            }
        }

        private ICommand _deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    // Asks for confirmation first and stops if the user declines; the delete
                    // itself happens in the NofityDelete subscriber, and exceptions it throws
                    // synchronously are shown here with their full text.
                    _deleteCommand = new RelayCommand(x => {
                        #region UI Logic
                        try
                        {
                            //弹框提示是否删除
                            if (MessageBoxHelper.ConfirmYesNo("是否删除该子账号？"))
                            {
                                var listView = x as ListViewItem;
                                if (listView != null)
                                {
                                    var item = listView.DataContext as MemberInfoPRE;
                                    if (item != null && NofityDelete != null)
                                        NofityDelete(item);
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            //提示异常
                            MessageBoxHelper.ShowDialogMessage(e.ToString());
                        }
                        #endregion
                    });
                }
                return _deleteCommand;
            }
        }

        /// <summary>
        /// Raised by EditCommand with the clicked row's member; Permissions subscribes to open the
        /// edit dialog.
        /// </summary>
        public event Action<MemberInfoPRE> NofityEdit;

        /// <summary>
        /// Raised by DeleteCommand only after the user confirms; Permissions subscribes to delete
        /// the member on the server.
        /// </summary>
        public event Action<MemberInfoPRE> NofityDelete;
    }
    /// <summary>
    /// 子账号数据实体
    /// </summary>
    public class MemberInfoPRE : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 主键
        /// </summary>        
        private int _id;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 主键
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                // Setters in this class raise PropertyChanged only when the value actually
                // changes, so assigning the same value is silent.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private int _index;
        /// <summary>
        /// 列表位置
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }
        /// <summary>
        /// 账号
        /// </summary>        
        private string _account;

        /// <summary>
        /// 账号
        /// </summary>
        public string Account
        {
            get { return _account; }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    OnPropertyChanged("Account");
                }
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        private string _password;

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// 父级ID
        /// </summary>        
        private int _parentId;

        /// <summary>
        /// 父级ID
        /// </summary>
        public int ParentId
        {
            get { return _parentId; }
            set
            {
                if (_parentId != value)
                {
                    _parentId = value;
                    OnPropertyChanged("ParentId");
                }
            }
        }

        /// <summary>
        /// 是否启用
        /// </summary>        
        private bool _isEnabled;

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public bool IsEmail(string Subsetname)
        {
            Regex re = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");
            if (re.IsMatch(Subsetname))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the four field checks of the indexer and joins the failing messages with newlines;
        /// it is empty only when all four pass.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new List<string>();
                errors.Add(this["Account"]);
                errors.Add(this["Password"]);
                errors.Add(this["NavigationMenusItem"]);
                errors.Add(this["ShopItem"]);
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the message for the named field, or an empty string when it is valid or the name
        /// is none of the four handled keys.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Account":
                        {
                            if (string.IsNullOrWhiteSpace(Account))
                            {
                                return "账号不能为空";
                            }
                        }
                        break;
                    case "Password":
                        {
                            // Id keeps the constructor's -1 until a value is assigned, so a blank
                            // password is rejected only for a new account; an existing account may
                            // leave it blank, but any non-blank value needs at least 6 characters,
                            // so "abc12" fails and "abc123" passes.
                            if (string.IsNullOrWhiteSpace(Password) && _id == -1)
                            {
                                return "密码不能为空"; 
                            }
                            else if (!string.IsNullOrWhiteSpace(Password) && Password.Length < 6)
                            {
                                return "密码不能小于6位数"; 
                            }
                        }
                        break;
                    case "NavigationMenusItem":
                        {
                            // The NavigationMenusItem and ShopItem keys check the item
                            // collections, not the like-named properties: at least one module and
                            // one shop must be selected.
                            if (!NavigationMenusItems.Any(p=>p.IsSelected))
                            {
                                return "模块不能为空";
                            }
                        }
                        break;
                    case "ShopItem":
                        {
                            if (!ShopItems.Any(p => p.IsSelected))
                            {
                                return "网店不能为空";
                            }
                        }
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Static template of the ten menu modules offered to each child account; members receive
        /// copies built from it, never these instances.
        /// </summary>
        private static List<NavigationMenusItem> NavigationMenus = new List<NavigationMenusItem>
        {
            new NavigationMenusItem(API.Contract.NavigationMenus.账户统计功能),
            new NavigationMenusItem(API.Contract.NavigationMenus.订单批量打印),
            new NavigationMenusItem(API.Contract.NavigationMenus.智能沟通),
            new NavigationMenusItem(API.Contract.NavigationMenus.商品批量铺货),
            new NavigationMenusItem(API.Contract.NavigationMenus.批量上下架),
            new NavigationMenusItem(API.Contract.NavigationMenus.批量修改价格),
            new NavigationMenusItem(API.Contract.NavigationMenus.图片编辑器),
            new NavigationMenusItem(API.Contract.NavigationMenus.批量修改标记),
            new NavigationMenusItem(API.Contract.NavigationMenus.商品搬家),
            new NavigationMenusItem(API.Contract.NavigationMenus.批量修改分类),
        };

        public ObservableCollection<NavigationMenusItem> NavigationMenusItems { get; private set; } = new ObservableCollection<NavigationMenusItem>();

        public ObservableCollection<ShopItem> ShopItems { get; private set; } = new ObservableCollection<ShopItem>();

        public MemberInfoPRE()
        {
            // Set on the field to -1, the value the password rule in the indexer treats as a new
            // account.
            _id = -1;
            IsEnabled = true;
            // Each member gets its own fresh module and shop items, so selecting one on a member
            // does not change another member or the static template.
            GetNavigationMenusItem().ForEach(p => NavigationMenusItems.Add(p));
            GetShopItem().ForEach(p => ShopItems.Add(p));
        }

        /// <summary>
        /// Builds new NavigationMenusItem objects from each template entry's NavigationMenus value
        /// instead of reusing the template instances.
        /// </summary>
        static List<NavigationMenusItem> GetNavigationMenusItem()
        {
            var list = new List<NavigationMenusItem>();
            foreach (var item in NavigationMenus)
            {
                NavigationMenusItem m = new NavigationMenusItem(item.NavigationMenus);
                list.Add(m);
            }
            return list;
        }

        static List<ShopItem> GetShopItem()
        {
            var list = new List<ShopItem>();
            // Reads AppContext.AssociatedShops at construction time, so a member lists the shops
            // associated when it was created.
            foreach (var shop in AppContext.AssociatedShops)
            {
                ShopItem m = new ShopItem(shop);
                list.Add(m);
            }
            return list;
        }

        /// <summary>
        /// Its name matches the "ShopItem" key of the indexer, which validates the ShopItems
        /// selections rather than this value.
        /// </summary>
        string _shopItem;
        public string ShopItem
        {
            get { return _shopItem; }
            set
            {
                if (_shopItem != value)
                {
                    _shopItem = value;
                    OnPropertyChanged("ShopItem");
                }
            }
        }


        /// <summary>
        /// Its name matches the "NavigationMenusItem" key of the indexer, which validates the
        /// NavigationMenusItems selections rather than this value.
        /// </summary>
        NavigationMenusItem _navigationMenusItem;
        public NavigationMenusItem NavigationMenusItem
        {
            get { return _navigationMenusItem; }
            set
            {
                if (_navigationMenusItem != value)
                {
                    _navigationMenusItem = value;
                    OnPropertyChanged("NavigationMenusItem");
                }
            }
        }

    }
}
