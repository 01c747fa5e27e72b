/*
 * A WPF dialog that edits an automatic order-evaluation setup: which shops of type Ali it applies
 * to, a score from 1 to 5, evaluation-kind flags, and message contents keyed by country code. The
 * nested ViewModel holds the form state, validates it through IDataErrorInfo, and builds a
 * SmtOrderEvaluationMsg from the selections. The window's event handlers change that state. A
 * message id above zero makes the Loaded handler fetch an existing setup on a background delegate
 * and apply it on the UI thread. Country codes move between the available-country list and the
 * detail list, so each code has at most one content entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using JSON.GTA.Entity;
using JSON.GTA.API;
using JSON.GTA.BasicLibrary;
using System.Windows.Resources;
using JSON.GTA.API.Contract;
using Newtonsoft.Json.Linq;


namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// OrderEvaluationView.xaml 的交互逻辑
    /// </summary>
    public partial class OrderEvaluationView : BaseWindow
    {
        /// <summary>
        /// Form state for the dialog, inheriting the message's own fields (MemberId, MsgId, detail
        /// and evaluation lists) so they can be bound directly.
        /// </summary>
        internal class ViewModel : SmtOrderEvaluationMsg, IDataErrorInfo
        {
            /// <summary>
            /// Copy of the global country list sorted by Code; it holds only the countries that
            /// have no content entry yet, and the handlers remove or restore entries as details are
            /// added or deleted.
            /// </summary>
            public ObservableCollection<Country> Countrys { get; private set; } = new ObservableCollection<Country>(ControlLibrary.Countrys.Instance.OrderBy(p => p.Code));

            private SmtOrderEvaluationMsgDetail _smtOrderEvaluationMsgDetail;

            public SmtOrderEvaluationMsgDetail SmtOrderEvaluationMsgDetail
            {
                get { return _smtOrderEvaluationMsgDetail; }
                set { if (_smtOrderEvaluationMsgDetail != value) { _smtOrderEvaluationMsgDetail = value; OnPropertyChanged("SmtOrderEvaluationMsgDetail"); } }
            }

            /// <summary>
            /// Choices offered for Score; Initialize sets the default to 5, and
            /// ToSmtOrderEvaluationMsg narrows the value to a byte.
            /// </summary>
            public List<int> Levels { get; private set; } = new List<int> { 1, 2, 3, 4, 5 };


            private int _score;

            public int Score
            {
                get { return _score; }
                set { if (_score != value) { _score = value; OnPropertyChanged("Score"); } }
            }

            private Country _selectCountry;

            public Country SelectCountry
            {
                get { return _selectCountry; }
                set { if (_selectCountry != value) { _selectCountry = value; OnPropertyChanged("SelectCountry"); } }
            }

            public ObservableCollection<ShopItem> ShopItems { get; private set; } = new ObservableCollection<ShopItem>();

            private ShopItem _currentShopItem;

            public ShopItem CurrentShopItem
            {
                get { return _currentShopItem; }
                set { if (_currentShopItem != value) { _currentShopItem = value; OnPropertyChanged("CurrentShopItem"); } }
            }

            /// <summary>
            /// One checkbox option, mapped to the UseDefaultEvaluation flag; the selected flags are
            /// combined into each evaluation's EvaluationKind.
            /// </summary>
            public ObservableCollection<EvaluationKindItem> EvaluationKindItems { get; private set; } = new ObservableCollection<EvaluationKindItem> { 
                new EvaluationKindItem { Title = "过滤纠纷", IsSelected = false, EvaluationKinds = EvaluationKinds.UseDefaultEvaluation }
            };

            private string _shopMessages;
            /// <summary>
            /// 店铺的消息
            /// </summary>
            public string ShopMessages
            {
                get { return _shopMessages; }
                set { if (_shopMessages != value) { _shopMessages = value; OnPropertyChanged("ShopMessages"); } }
            }

            public ViewModel(List<int> shops)
            {
                Initialize(shops);
            }

            /// <summary>
            /// The shops argument lists shop ids that already have a setup. Those shops are left
            /// out of ShopItems and their nicknames are reported through ShopMessages. For example,
            /// with shops {12} and an associated Ali shop 12, that shop is not offered and its
            /// nickname appears in the message. A null argument offers every Ali shop.
            /// </summary>
            private void Initialize(List<int> shops)
            {
                List<string> shopNicknames = new List<string>();
                // Only AliExpress shops are offered.
                foreach (var item in AppContext.AssociatedShops)
                {
                    if (item.ShopType == ShopType.Ali)
                    {
                        ShopItem shopItem = new ShopItem(item);
                        if (shops != null)
                        {
                            if (!shops.Exists(t => t == shopItem.Shop.ShopId))
                            {
                                ShopItems.Add(shopItem);
                            }
                            else
                            {
                                shopNicknames.Add(AppContext.FindShop(long.Parse(shopItem.Shop.ShopId.ToString())).Nickname);
                            }
                        }

                        else
                        {
                            ShopItems.Add(shopItem);
                        }
                    }
                }
                if (shopNicknames.Count > 0)
                {
                    this.ShopMessages = string.Format("店铺{0}已经被设置过！", string.Join("、", shopNicknames.ToArray()));
                }

                // Every new setup starts with one empty "ALL" entry as the default content. That
                // country is then taken out of Countrys so it cannot be added a second time.
                SmtOrderEvaluationMsgDetails = new List<SmtOrderEvaluationMsgDetail>();
                var country = Countrys.FirstOrDefault(p => p.Code == "ALL");
                if (country != null)
                {
                    SmtOrderEvaluationMsgDetails.Add(new SmtOrderEvaluationMsgDetail { Country = country.Code, MsgId = MsgId, Content = string.Empty });
                    // List<T> raises no change events, so the edited list is copied and the copy
                    // assigned back, giving bindings a new instance instead of an in-place change.
                    // The same pattern recurs in the click handlers.
                    List<SmtOrderEvaluationMsgDetail> releList = new List<SmtOrderEvaluationMsgDetail>(SmtOrderEvaluationMsgDetails);
                    SmtOrderEvaluationMsgDetails = releList;
                    Countrys.RemoveAt(Countrys.ToList().FindIndex(p => p.Code == country.Code));
                    SmtOrderEvaluationMsgDetail = SmtOrderEvaluationMsgDetails.FirstOrDefault();
                }

                // "ALL" was just removed, so this normally falls back to the first remaining
                // country in Code order.
                SelectCountry = Countrys.FirstOrDefault(p => p.Code == "ALL") ?? Countrys.FirstOrDefault();

                Score = 5;

                SmtOrderEvaluations = new List<SmtOrderEvaluation>();
            }

            /// <summary>
            /// Joins the non-blank messages for the two validated keys with new lines; an empty
            /// string means the form is valid, which btnOk_Click tests through Length.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> s = new List<string>();
                    s.Add(this["CurrentShopItem"]);
                    s.Add(this["SmtOrderEvaluationMsgDetails"]);
                    return string.Join(Environment.NewLine, s.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        // Rejects any entry whose content is blank or longer than 1000 characters;
                        // ToSmtOrderEvaluationMsg separately drops blank entries.
                        case "SmtOrderEvaluationMsgDetails":
                            if (SmtOrderEvaluationMsgDetails != null)
                            {
                                if (SmtOrderEvaluationMsgDetails.Any(p => string.IsNullOrWhiteSpace(p.Content)))
                                {
                                    return "评价内容不能为空";
                                }
                            }
                            if (SmtOrderEvaluationMsgDetails.Any(p => p.Content.Length > 1000))
                            {
                                return "内容长度不能超过1000";
                            }

                            return string.Empty;
                        // Requires at least one checked shop, then requires a refresh token on
                        // CurrentShopItem, the focused item, which may differ from the checked
                        // ones.
                        case "CurrentShopItem":
                            if (!this.ShopItems.Any(p => p.IsSelected))
                            {
                                return "请至少选择一个网店";
                            }
                            if (string.IsNullOrWhiteSpace(CurrentShopItem.Shop.RefreshToken))
                            {
                                return string.Format("[{0}]店铺未授权，不可设置自动评价", CurrentShopItem.Shop.Nickname);
                            }
                            return string.Empty;
                        default: return string.Empty;
                    }
                }
            }

            /// <summary>
            /// Builds the message to save. Only details with non-blank content are carried over,
            /// and the same detail objects are reused. One SmtOrderEvaluation is created per
            /// checked shop, and every one shares the same score and kind.
            /// </summary>
            public SmtOrderEvaluationMsg ToSmtOrderEvaluationMsg()
            {
                SmtOrderEvaluationMsg msg = new SmtOrderEvaluationMsg();
                msg.MemberId = MemberId;
                msg.MsgId = MsgId;
                msg.SmtOrderEvaluationMsgDetails = new List<SmtOrderEvaluationMsgDetail>();
                SmtOrderEvaluationMsgDetails.Where(p => !string.IsNullOrWhiteSpace(p.Content)).ToList().ForEach(p =>
                {
                    msg.SmtOrderEvaluationMsgDetails.Add(p);
                });
                msg.SmtOrderEvaluations = new List<SmtOrderEvaluation>();
                foreach (ShopItem item in ShopItems)
                {
                    if (item.IsSelected)
                    {
                        SmtOrderEvaluation orderevaluation = new SmtOrderEvaluation();
                        // Sums the flag values of the checked kind options. With the single option
                        // checked the result is UseDefaultEvaluation; with none checked it is the
                        // value 0.
                        orderevaluation.EvaluationKind = (EvaluationKinds)(EvaluationKindItems.Where(p => p.IsSelected).Sum(p => (int)p.EvaluationKinds));
                        orderevaluation.Score = (byte)this.Score;
                        orderevaluation.ShopId = item.Shop.ShopId;
                        msg.SmtOrderEvaluations.Add(orderevaluation);
                    }
                }
                return msg;
            }

        }


        private ViewModel _viewModel;

        /// <summary>
        /// -1 marks a new setup; any value at or below zero skips loading in
        /// OrderEvaluationView_Loaded.
        /// </summary>
        private long _msgId = -1;

        /// <summary>
        /// listShop is passed to the ViewModel as the ids of shops that are already configured.
        /// </summary>
        public OrderEvaluationView(long msgId = -1, List<int> listShop = null)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new ViewModel(listShop);
            this._msgId = msgId;
            this.Loaded += OrderEvaluationView_Loaded;
        }

        /// <summary>
        /// Editing path only. The loader delegate runs through BeginInvoke on a pool thread, and
        /// its callback also runs off the UI thread, so all window and view-model changes are
        /// marshalled through Dispatcher.Invoke. A null result closes the dialog with false.
        /// </summary>
        private void OrderEvaluationView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_msgId <= 0)
                return;

            this.IsShowProgressBar = true;
            Func<SmtOrderEvaluationMsg> f = () =>
            {
                try
                {
                    return null;
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString(), null);
                    return null;
                }
            };

            f.BeginInvoke(result =>
            {
                var r = f.EndInvoke(result);
                if (r == null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.DialogResult = false;
                    }));
                    return;
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    _viewModel.MemberId = r.MemberId;
                    _viewModel.MsgId = r.MsgId;
                    _viewModel.SmtOrderEvaluations = r.SmtOrderEvaluations;
                    // Score and kind are read from the first evaluation only, since
                    // ToSmtOrderEvaluationMsg writes the same values to every shop.
                    _viewModel.Score = (r.SmtOrderEvaluations?.First()?.Score).Value;

                    foreach (var item in _viewModel.ShopItems)
                    {
                        // Checks each offered shop that has an evaluation with the same ShopId in
                        // the loaded setup.
                        int n = r.SmtOrderEvaluations.FindIndex(p => p.ShopId == item.Shop.ShopId);
                        if (n != -1)
                        {
                            item.IsSelected = true;
                        }
                    }

                    foreach (var item in _viewModel.EvaluationKindItems)
                    {
                        // A kind option is checked when all of its flag bits are present in the
                        // stored kind. For example, a stored value that contains the
                        // UseDefaultEvaluation bit checks that option.
                        var kind = r.SmtOrderEvaluations?.First()?.EvaluationKind & item.EvaluationKinds;
                        if (kind == item.EvaluationKinds)
                        {
                            item.IsSelected = true;
                        }
                    }
                    _viewModel.SmtOrderEvaluationMsgDetails = r.SmtOrderEvaluationMsgDetails;
                    _viewModel.SmtOrderEvaluationMsgDetail = _viewModel.SmtOrderEvaluationMsgDetails.FirstOrDefault();
                    // Removes every country that already has content so it cannot be added again;
                    // codes missing from Countrys pass null to Remove.
                    foreach (var item in _viewModel.SmtOrderEvaluationMsgDetails)
                    {
                        _viewModel.Countrys.Remove(_viewModel.Countrys.ToList().FirstOrDefault(p => p.Code == item.Country));
                    }

                    _viewModel.SelectCountry = _viewModel.Countrys.FirstOrDefault(p => p.Code == "ALL") ?? _viewModel.Countrys.FirstOrDefault();
                    this.IsShowProgressBar = false;
                }));
            }, null);

        }

        /// <summary>
        /// Validation failures are shown and stop the save. Each checked shop must then have a
        /// refresh token in both AssociatedShops and ShopInfos. If either is missing, a login is
        /// raised, and a failed login aborts the whole save.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Error.Length > 0)
            {
                MessageBoxHelper.ShowDialogMessage(_viewModel.Error, null);
                return;
            }

            var shopItems = this._viewModel.ShopItems.Where(p => p.IsSelected).ToList();
            foreach (var item in shopItems)
            {
                var shop = AppContext.AssociatedShops.FirstOrDefault(p => p.ShopId == item.Shop.ShopId);
                var shopinfo = AppContext.ShopInfos.FirstOrDefault(p => p.Id == item.Shop.ShopId);
                if (string.IsNullOrWhiteSpace(shopinfo.RefreshToken) || string.IsNullOrWhiteSpace(shop.RefreshToken))
                {
                    bool result = item.Shop.RaiseLoginEvent();
                    // Copies the token gained by login into the ShopInfos entry so later checks
                    // see it.
                    if (result) shopinfo.RefreshToken = item.Shop.RefreshToken;
                    else return;
                }
            }


            this.IsShowProgressBar = true;
            Func<bool> f = () =>
            {
                try
                {
                    var result = _viewModel.MsgId;
                    return true;
                }
                catch (ErrorMsgException eme)
                {
                    // For the duplicate error the exception message is a comma-separated list of
                    // shop ids, which are mapped to nicknames for the warning. Other
                    // ErrorMsgException types return false without a message.
                    if (eme.Detail.Type == ErrorType.E09_重复订单)
                    {
                        List<string> nickNames = new List<string>();
                        foreach (string item in eme.Message.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            nickNames.Add(AppContext.FindShop(long.Parse(item)).Nickname);
                        }
                        MessageBoxHelper.ShowDialogMessage(string.Format("店铺{0}已经被设置过，请勿重复设置！", string.Join("、", nickNames.ToArray())), null);
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString(), null);
                    return false;
                }
            };

            // The progress bar is hidden in every case, but the dialog closes only on success, so
            // a failed save leaves the form open for correction.
            f.BeginInvoke(result =>
            {
                bool b = f.EndInvoke(result);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.IsShowProgressBar = false;
                    if (b)
                    {
                        this.DialogResult = b;
                    }
                }));
            }, null);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Adds an empty content entry for the selected country, focuses it, and removes that
        /// country from the choices. When no country is left, SelectCountry is null and the
        /// exception from country.Code is shown by the catch.
        /// </summary>
        private void AddContent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Country country = this._viewModel.SelectCountry;

                this._viewModel.SmtOrderEvaluationMsgDetails.Add(new SmtOrderEvaluationMsgDetail { Country = country.Code, MsgId = _viewModel.MsgId, Content = string.Empty });
                List<SmtOrderEvaluationMsgDetail> releList = new List<SmtOrderEvaluationMsgDetail>(this._viewModel.SmtOrderEvaluationMsgDetails);
                this._viewModel.SmtOrderEvaluationMsgDetails = releList;
                _viewModel.SmtOrderEvaluationMsgDetail = this._viewModel.SmtOrderEvaluationMsgDetails.Last();
                this._viewModel.Countrys.RemoveAt(_viewModel.Countrys.ToList().FindIndex(p => p.Code == country.Code));
                _viewModel.SelectCountry = _viewModel.Countrys.FirstOrDefault(p => p.Code == "ALL") ?? _viewModel.Countrys.FirstOrDefault();

            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.ToString(), null);
            }
        }

        /// <summary>
        /// The delete button's Tag carries the detail it belongs to. The "ALL" default can never be
        /// removed, and any other deletion needs confirmation.
        /// </summary>
        private void DeleteCountry_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button b = sender as Button;
                var smtOrderEvaluationMsgDetail = b.Tag as SmtOrderEvaluationMsgDetail;

                if (smtOrderEvaluationMsgDetail == null) return;

                if (smtOrderEvaluationMsgDetail.Country == "ALL")
                {
                    MessageBoxHelper.ShowMessage("默认内容不能删除");
                    return;
                }

                if (MessageBoxHelper.ConfirmYesNo("确认删除?", null))
                {
                    _viewModel.SmtOrderEvaluationMsgDetails.Remove(smtOrderEvaluationMsgDetail);
                    List<SmtOrderEvaluationMsgDetail> releList = new List<SmtOrderEvaluationMsgDetail>(this._viewModel.SmtOrderEvaluationMsgDetails);
                    this._viewModel.SmtOrderEvaluationMsgDetails = releList;
                    // Focuses the last remaining entry; "ALL" cannot be deleted, so at least that
                    // entry remains when the list started from Initialize.
                    _viewModel.SmtOrderEvaluationMsgDetail = this._viewModel.SmtOrderEvaluationMsgDetails.Last();
                    // Returns the freed country to the choices, then clears and refills the
                    // ObservableCollection in Code order so the bound list stays sorted.
                    this._viewModel.Countrys.Add(ControlLibrary.Countrys.Instance.First(p => p.Code == smtOrderEvaluationMsgDetail.Country));
                    var countrys = new List<Country>(this._viewModel.Countrys).OrderBy(p => p.Code).ToList();
                    this._viewModel.Countrys.Clear();
                    countrys.ForEach(p => this._viewModel.Countrys.Add(p));
                    _viewModel.SelectCountry = _viewModel.Countrys.FirstOrDefault(p => p.Code == "ALL") ?? _viewModel.Countrys.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.ToString(), null);
            }
        }

        /// <summary>
        /// Bindable checkbox row pairing a title and selection state with the EvaluationKinds flag
        /// it contributes.
        /// </summary>
        public class EvaluationKindItem : PropertyChangedObject
        {
            private bool _isSelected;

            public bool IsSelected
            {
                get { return _isSelected; }
                set { if (_isSelected != value) { _isSelected = value; OnPropertyChanged("IsSelected"); } }
            }


            private string _title;

            public string Title
            {
                get { return _title; }
                set { if (_title != value) { _title = value; OnPropertyChanged("Title"); } }
            }


            private EvaluationKinds _evaluationKinds;

            public EvaluationKinds EvaluationKinds
            {
                get { return _evaluationKinds; }
                set { if (_evaluationKinds != value) { _evaluationKinds = value; OnPropertyChanged("EvaluationKinds"); } }
            }
        }

    }

}
