/*
 * Lets a user bind a new online shop: a platform list filtered to usable platforms supplies a
 * login controller, the user enters a nickname, and clicking add validates the input, checks the
 * remaining bind quota and saves the shop. The control owns a private view model that holds the
 * counts, the selected platform, a platform-specific template and the wait state, and raises
 * property changes for the XAML bindings. Count loading, authorization and adding are passed to
 * Utilities.ThreadProxy.Execute. AddShopCallback turns the outcome of adding into a message, a
 * purchase prompt or the Added event, while authorization starts from a routed command that
 * carries the controller as its parameter.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    public partial class AddShop : UserControl
    {
        /// <summary>
        /// Stays null in the designer, because the constructor creates the view model only outside
        /// design mode.
        /// </summary>
        private ViewModel _viewModel;

        public AddShop()
        {
            // Skipping the view model at design time keeps the designer from running Initialize,
            // which reads shop counts and calls the shop service.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Assigned before InitializeComponent, so that _viewModel is already in place if
                // the collection view filter below runs while the XAML is being built, and the
                // bindings start against the real view model.
                DataContext = _viewModel = new ViewModel();
            }

            InitializeComponent();
        }

        /// <summary>
        /// Filter for the platform collection view: an item is shown only when it is a PlatformInfo
        /// whose CanUse is true. While nothing is selected yet, an accepted platform with
        /// PlatformID 1 becomes the initial selection, which also builds its data template through
        /// the SelectedPlatform setter.
        /// </summary>
        private void platformCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            PlatformInfo platform = null;

            if (e.Item is PlatformInfo)
            {
                platform = e.Item as PlatformInfo;

                e.Accepted = platform.CanUse;

                // The null check keeps a later choice from being replaced when the view refreshes
                // and the filter runs again.
                if (e.Accepted && platform.PlatformID == 1 && _viewModel.SelectedPlatform == null)
                {
                    _viewModel.SelectedPlatform = platform;
                }
            }
            else
            {
                // Items of any other type are hidden.
                e.Accepted = false;
            }
        }

        #region ViewModel
        /// <summary>
        /// Private view model used as the control's DataContext; it raises change notifications for
        /// the UI and supplies nickname validation through IDataErrorInfo.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            ///     初始化<see cref="ViewModel" />类的新实例。
            /// </summary>
            public ViewModel()
            {
                Utilities.ThreadProxy.Execute(Initialize);
            }

            /// <summary>
            ///     初始化。
            /// </summary>
            private void Initialize()
            {
                // The message is set before IsWaiting, so the wait display has its text from the
                // start. The finally resets IsWaiting, which also clears the message, even when
                // loading the counts throws.
                WaitMessage = Lang.InitializingMessage;
                IsWaiting = true;

                try
                {
                    GetShopCount();
                }
                finally
                {
                    IsWaiting = false;
                }
            }

            /// <summary>
            ///     获取已绑定的网店数量。
            /// </summary>
            public void GetShopCount()
            {
                // BindShopCount comes from the locally associated shops and CanBindShopCount from
                // the shop service's AccountShopNum. Their difference is SurplusBindShopCount. The
                // using block disposes the client after the call.
                BindShopCount = AppContext.AssociatedShops.Count;

                using (Service.ShopClient client = new Service.ShopClient())
                {
                    CanBindShopCount = client.AccountShopNum();
                }
            }

            #region Nickname
            private string _nickname;

            public string Nickname
            {
                get { return _nickname; }
                set
                {
                    if (_nickname != value)
                    {
                        // Stores trimmed text and turns null into an empty string. The comparison
                        // above uses the raw value, so setting " abc " stores "abc", and setting "
                        // abc " again still counts as a change and raises the notification again.
                        _nickname = (value == null) ? string.Empty : value.Trim();
                        OnPropertyChanged("Nickname");
                    }
                }
            }
            #endregion

            #region INotifyPropertyChanged
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #region BindShopCount
            /// <summary>
            /// Remaining quota, derived on each read: with CanBindShopCount 5 and BindShopCount 3
            /// it is 2. It has no field of its own, so both count setters raise its notification. A
            /// value of zero or less makes AddShop throw ExceedMaxShopCountException.
            /// </summary>
            public int SurplusBindShopCount
            {
                get { return CanBindShopCount - BindShopCount; }
            }

            private int _bindShopCount;

            /// <summary>
            ///     获取已绑定的网店数量。
            /// </summary>
            /// <remarks>
            ///     添加后，加1。
            /// </remarks>
            public int BindShopCount
            {
                get { return _bindShopCount; }
                // Private setter, so only GetShopCount changes the count.
                private set
                {
                    if (_bindShopCount != value)
                    {
                        _bindShopCount = value;
                        OnPropertyChanged("BindShopCount");
                        OnPropertyChanged("SurplusBindShopCount");
                    }
                }
            }

            private int _canBindShopCount;

            /// <summary>
            ///     获取可绑定的网店数量。
            /// </summary>
            public int CanBindShopCount
            {
                get { return _canBindShopCount; }
                private set
                {
                    if (_canBindShopCount != value)
                    {
                        _canBindShopCount = value;
                        OnPropertyChanged("CanBindShopCount");
                        OnPropertyChanged("SurplusBindShopCount");
                    }
                }
            }
            #endregion

            #region PlatformDataTemplate
            private DataTemplate _platformDataTemplate;

            /// <summary>
            /// Template for the platform-specific part of the form. It is rebuilt whenever
            /// SelectedPlatform changes and is null while no platform is selected.
            /// </summary>
            public DataTemplate PlatformDataTemplate
            {
                get { return _platformDataTemplate; }
                private set
                {
                    if (_platformDataTemplate != value)
                    {
                        _platformDataTemplate = value;
                        OnPropertyChanged("PlatformDataTemplate");
                    }
                }
            }
            #endregion

            #region SelectedPlatformIndex
            private PlatformInfo _selectedPlatform;

            public PlatformInfo SelectedPlatform
            {
                get { return _selectedPlatform; }
                set
                {
                    if (_selectedPlatform != value)
                    {
                        _selectedPlatform = value;
                        OnPropertyChanged("SelectedPlatform");

                        if (_selectedPlatform != null)
                        {
                            // The controller's result is cast with as, so any object that is not a
                            // DataTemplate leaves PlatformDataTemplate null.
                            PlatformDataTemplate = value.LoginController.CreateAddShopDataTemplate() as DataTemplate;
                        }
                        else
                        {
                            PlatformDataTemplate = null;
                        }
                    }
                }
            }
            #endregion

            #region IsWaiting
            private bool _isWaiting;

            /// <summary>
            ///     获取或设置是否等待。
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                private set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;

                        // Turning waiting off clears the message first. Authorize turns waiting on
                        // without setting a message, so it shows an empty one rather than an
                        // earlier text.
                        if (value == false)
                        {
                            WaitMessage = string.Empty;
                        }

                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
            #endregion

            #region WaitMessage
            private string _waitMessage;

            public string WaitMessage
            {
                get { return _waitMessage; }
                private set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }
            #endregion

            #region Authorize
            /// <summary>
            /// Runs the controller's authorization while IsWaiting is true. The finally ends the
            /// wait state even when Authorize throws, and the exception still propagates to the
            /// caller.
            /// </summary>
            public void Authorize(Security.ILoginController loginController)
            {
                try
                {
                    IsWaiting = true;

                    loginController.Authorize();
                }
                finally
                {
                    IsWaiting = false;
                }
            }
            #endregion

            #region AddShop
            /// <summary>
            /// Counts are refreshed first, so the quota check uses current numbers. With
            /// CanBindShopCount 5 and BindShopCount 5 the surplus is 0, and
            /// ExceedMaxShopCountException is thrown. When the controller's Add returns null,
            /// nothing is saved and null is returned. The counts are read again after the add. The
            /// finally ends the wait state on every path, including the throw.
            /// </summary>
            public Entity.ONLINE_SHOP AddShop(Security.ILoginController loginController)
            {
                IsWaiting = true;
                WaitMessage = Lang.ShopAddingMessage;

                try
                {
                    GetShopCount();

                    if (SurplusBindShopCount > 0)
                    {
                        BLL.Shop shopBll = new BLL.Shop();
                        Entity.ONLINE_SHOP shop = loginController.Add();

                        if (shop != null)
                        {
                            // The entered nickname replaces whatever SHOP_NAME the controller set
                            // before the shop is stored.
                            shop.SHOP_NAME = Nickname;
                            shopBll.AddShop(shop);
                        }

                        GetShopCount();

                        return shop;
                    }
                    else
                        throw new Exceptions.ExceedMaxShopCountException();
                }
                finally
                {
                    IsWaiting = false;
                }
            }
            #endregion

            #region IDataErrorInfo
            #region This
            /// <summary>
            /// The object-level error is only the nickname error. AddShop_Click reads it to decide
            /// whether adding may proceed.
            /// </summary>
            public string Error
            {
                get
                {
                    return this["Nickname"];
                }
            }

            /// <summary>
            /// Nickname rules are checked in order: empty or whitespace (including the initial
            /// null), more than 50 characters after trimming, then an existing display name found
            /// through BLL.Shop. This means each read for Nickname may query the business layer.
            /// Any other column name and any valid nickname give an empty string, which WPF treats
            /// as no error.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Nickname":
                            if (string.IsNullOrWhiteSpace(Nickname))
                            {
                                return lang.ShopNicknameNotEmpty;
                            }
                            else if (Nickname.Length > 50)
                            {
                                return string.Format(lang.ShopNameMaxCharactersMessageFormat, 50);
                            }
                            else
                            {
                                BLL.Shop shopBll = new BLL.Shop();
                                if (shopBll.ExistShopDisplayName(null, Nickname))
                                {
                                    return lang.RepeatShopNickName;
                                }
                            }
                            break;
                    }

                    return string.Empty;
                }
            }
            #endregion
            #endregion
        }
        #endregion

        #region Event
        /// <summary>
        /// Backing delegate of Added. The accessors replace it as a whole and never change it in
        /// place.
        /// </summary>
        private EventHandler<AddedShopUserEventArgs> _added;

        /// <summary>
        ///     网店添加成功。
        /// </summary>
        public event EventHandler<AddedShopUserEventArgs> Added
        {
            // Lock-free subscribe: the accessor builds a combined delegate from the value it read,
            // and CompareExchange installs it only if _added still holds that value. If another
            // thread changed the field in the meantime, the loop retries with the newer value, so
            // no subscription is lost.
            add
            {
                EventHandler<AddedShopUserEventArgs> preHandler = _added;
                EventHandler<AddedShopUserEventArgs> oldHandler;

                do
                {
                    oldHandler = preHandler;
                    EventHandler<AddedShopUserEventArgs> newHandler = oldHandler;
                    newHandler += value;
                    preHandler = Interlocked.CompareExchange(ref _added, newHandler, oldHandler);
                }
                while (preHandler != oldHandler);
            }
            // Uses the same retry loop for unsubscribing. Removing a handler that was never added
            // leaves the delegate as it was.
            remove
            {
                EventHandler<AddedShopUserEventArgs> preHandler = _added;
                EventHandler<AddedShopUserEventArgs> oldHandler;

                do
                {
                    oldHandler = preHandler;
                    EventHandler<AddedShopUserEventArgs> newHandler = oldHandler;
                    newHandler -= value;
                    preHandler = Interlocked.CompareExchange(ref _added, newHandler, oldHandler);
                }
                while (preHandler != oldHandler);
            }
        }

        private void OnAdded(AddedShopUserEventArgs e)
        {
            if (_added != null)
                _added(this, e);
        }
        #endregion

        #region Event Handle
        /// <summary>
        /// Checks run in order: the nickname error first, then the selected platform. Only when
        /// both pass is AddShop started through ThreadProxy, with AddShopCallback receiving its
        /// outcome.
        /// </summary>
        private void AddShop_Click(object sender, RoutedEventArgs e)
        {
            string message = _viewModel.Error;

            if (string.IsNullOrWhiteSpace(message) == false)
            {
                MessageBoxHelper.ShowMessage(message);
            }
            else if (_viewModel.SelectedPlatform == null)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectShopTypeMessage);
            }
            else
            {
                Utilities.ThreadProxy.Execute(_viewModel.AddShop, ((PlatformInfo)cbxPlatforms.SelectedItem).LoginController, AddShopCallback);
            }
        }

        /// <summary>
        /// Handles the outcome of AddShop. An ExceedMaxShopCountException offers a purchase dialog,
        /// and choosing Buy opens BuyShopUri. Any other error shows its message. A returned shop
        /// raises Added, and a null result shows the add-failure message.
        /// </summary>
        private void AddShopCallback(Utilities.ThreadProxyCallbackResult result)
        {
            if (result.Error != null)
            {
                if (result.Error is Exceptions.ExceedMaxShopCountException)
                {
                    if (MessageBoxHelper.ShowDialogWindow(LangForButton.Buy, "您可绑定网店账号的数量不够，如想继续绑定网店，请点击购买(<font color='red'>仅一次性费用</font>)？",
                        new string[] { LangForButton.Buy, LangForButton.Cancel }, LangForButton.Buy, LangForButton.Cancel) == LangForButton.Buy)
                    {
                        Utilities.WebUtility.OpenUrl(Utilities.WebUtility.BuyShopUri);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }
            else
            {
                Entity.ONLINE_SHOP shop = result.Result as Entity.ONLINE_SHOP;

                if (shop != null)
                {
                    OnAdded(new AddedShopUserEventArgs(shop));
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.AddShopFailMessage);
                }
            }
        }

        /// <summary>
        /// Setting DialogResult throws InvalidOperationException when the window was not opened
        /// with ShowDialog, so Close is used in that case.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);

            try
            {
                window.DialogResult = false;
            }
            catch (InvalidOperationException)
            {
                window.Close();
            }
        }

        private void Authorize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // e.Parameter is cast with as, so a parameter that is not an ILoginController reaches
            // Authorize as null.
            Utilities.ThreadProxy.Execute(_viewModel.Authorize, e.Parameter as Security.ILoginController);
        }
        #endregion
    }
}
