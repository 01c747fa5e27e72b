/*
 * A window that applies one set of white-list words to chosen online shops. The private ViewModel
 * holds the words, the shop list, the selected shops, the use mode (append by default), an entered
 * verification code and a waiting flag, and assigning Shops selects every shop. OK needs at least
 * one selected shop. When the account has a secondary password, the entered code's MD5 hash must
 * also match it. Save then runs through ThreadProxy with IsWaiting set until the completion
 * callback, which either shows the error or closes the window with DialogResult true.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// UseShopWords.xaml 的交互逻辑
    /// </summary>
    public partial class UseShopWords : BaseWindow
    {
        #region Data
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// The event uses explicit accessors, so the attribute can be placed on the backing
            /// delegate field.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            private bool _isWaiting;
            private OnlineShop[] _selectShops;
            private IEnumerable _shops;
            private WordUseType _selectType = WordUseType.append;
            private string _validataCode;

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

            /// <summary>
            /// SelectShops starts as an empty array rather than null. Words refers to the same
            /// array as words.Words.
            /// </summary>
            public ViewModel(ShopWhiteWords words)
            {
                this.SelectShops = new OnlineShop[0];
                this.Words = words.Words;
            }


            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            public OnlineShop[] SelectShops
            {
                get { return _selectShops; }
                set
                {
                    if (_selectShops != value)
                    {
                        _selectShops = value;
                        this.OnPropertyChanged("SelectShops");
                    }
                }
            }

            public IEnumerable Shops
            {
                get { return _shops; }
                set
                {
                    // This is a reference comparison, so assigning the same collection again does
                    // not reset the selection.
                    if (_shops != value)
                    {
                        _shops = value;
                        this.OnPropertyChanged("Shops");
                        // A new shop list selects every shop in it; an item that is not an
                        // OnlineShop makes Cast throw. A null list leaves SelectShops null, which
                        // Ok_Click treats as no selection.
                        if (value != null)
                        {
                            this.SelectShops = value.Cast<OnlineShop>().ToArray();
                        }
                        else
                            this.SelectShops = null;
                    }
                }
            }

            public WordUseType SelectType
            {
                get { return _selectType; }
                set
                {
                    if (_selectType != value)
                    {
                        _selectType = value;
                        this.OnPropertyChanged("SelectType");
                    }
                }
            }

            public string ValidataCode
            {
                get { return _validataCode; }
                set
                {
                    if (_validataCode != value)
                    {
                        _validataCode = value;
                        this.OnPropertyChanged("ValidataCode");
                    }
                }
            }

            public string[] Words { get; set; }

            /// <summary>
            /// Works shop by shop, in either replace or append mode. It returns only true, so
            /// failures show up only as exceptions from the client calls. A null SelectShops would
            /// throw here; Ok_Click checks for that first.
            /// </summary>
            public bool Save()
            {
                foreach (OnlineShop shop in SelectShops)
                {
                    if (SelectType == WordUseType.replace)//全部替换
                    {
                        // New words are added only when the delete reports success. Otherwise that
                        // shop keeps its old words and the loop moves on.
                        if (ApiClient.GetProhibitedClient().DeleteWhiteWordsByShop(shop.ShopId))
                        {
                            ApiClient.GetProhibitedClient().AddWhiteWord(new List<ShopWhiteWords>()
                            {
                                new ShopWhiteWords()
                                {
                                    ShopId = shop.ShopId,
                                    Words = Words
                                }
                            });
                        }
                    }
                    else //仅补充词库
                    {
                        // In append mode every word is taken when shopWords fails
                        // IsEmptyAndGreaterThanZero. Otherwise only words with no existing entry
                        // whose Word matches are taken. Example: existing {a, b} and Words {b, c}
                        // give {c}. Repeats inside Words are not removed, so {c, c} adds c twice.
                        var shopWords = ApiClient.GetProhibitedClient().GetWhiteWordsByShop(shop.ShopId);
                        List<string> newWords = new List<string>();
                        foreach (var item in Words)
                        {
                            if (!shopWords.IsEmptyAndGreaterThanZero() || !shopWords.Contains(i => i.Word == item))
                            {
                                newWords.Add(item);
                            }
                        }
                        // AddWhiteWord is called only when newWords passes
                        // IsEmptyAndGreaterThanZero.
                        if (newWords.IsEmptyAndGreaterThanZero())
                        {
                            ApiClient.GetProhibitedClient().AddWhiteWord(new List<ShopWhiteWords>()
                            {
                                new ShopWhiteWords()
                                {
                                    ShopId = shop.ShopId,
                                    Words = newWords.ToArray()
                                }
                            });
                        }
                    }
                }
                return true;
            }
        }
        #endregion
        private ViewModel viewModel;
        public UseShopWords(ShopWhiteWords words)
        {
            InitializeComponent();
            // The combo box lists every WordUseType value.
            this.cmbUseType.ItemsSource = Enum.GetValues(typeof(WordUseType));
            // The view model is kept in a field because Ok_Click reads and updates it.
            this.DataContext = viewModel = new UseShopWords.ViewModel(words);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty selection goes to the "choose a shop" message.
            if (viewModel.SelectShops?.Any() == true)
            {
                // An empty code is compared as an empty string instead of being hashed. The MD5
                // hex string is compared ignoring case.
                var password = string.IsNullOrEmpty(viewModel.ValidataCode) ? string.Empty : FormsAuthentication.HashPasswordForStoringInConfigFile(viewModel.ValidataCode, "MD5");
                // If the account has no secondary password, the code check is skipped entirely.
                if (string.IsNullOrEmpty(AppContext.AccountSecondaryPassword) || string.Compare(password, AppContext.AccountSecondaryPassword, true) == 0)
                {
                    // IsWaiting is cleared in the completion callback, whether or not Save failed.
                    viewModel.IsWaiting = true;
                    ThreadProxy.Execute(() =>
                    {
                        viewModel.Save();
                    }, (result) =>
                    {
                        viewModel.IsWaiting = false;
                        // On an error the message is shown and the window stays open for another
                        // try.
                        if (result.HasError)
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        else
                            this.DialogResult = true;
                    }, null);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("二次密码输入错误！");
                    return;
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要导入的店铺");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window with a false result and saves nothing.
            this.DialogResult = false;
        }
    }
}
