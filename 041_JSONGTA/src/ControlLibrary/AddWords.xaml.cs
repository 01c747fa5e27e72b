/*
 * A dialog that saves a list of words in one of two modes. When given a ShopWhiteWords it replaces
 * that shop's white words with the edited list. Otherwise it adds the list as prohibited words,
 * first dropping any that already exist on the server, ignoring case. The window owns a private
 * ViewModel that holds the word array and the waiting state. Save_Click runs ViewModel.Save
 * through ThreadProxy.Execute and closes the dialog with true unless the result reports an error.
 */
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// AddWords.xaml 的交互逻辑
    /// </summary>
    public partial class AddWords : BaseWindow
    {
        private ViewModel viewModel;
        /// <summary>
        /// A null argument selects the prohibited-words mode; a non-null one selects shop
        /// white-word editing.
        /// </summary>
        public AddWords(ShopWhiteWords whiteWords = null)
        {
            this.InitializeComponent();
            this.DataContext = viewModel = new ViewModel(whiteWords);
        }

        private void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The attached handler is invoked before Datas is checked, so whatever it does happens
            // before the emptiness test and the save.
            viewModel.DelegatedEvents.Property?.Invoke();
            // Datas starts as an empty array, so an untouched dialog takes the else branch and
            // shows the prompt.
            if (viewModel.Datas?.Any() == true)
            {
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在保存，请稍后...";
                // The first delegate does the save. The second gets a result whose HasError and
                // Error decide between showing the message and closing the dialog.
                JSON.GTA.Utilities.ThreadProxy.Execute(() =>
                {
                    viewModel.Save();
                },
                result =>
                {
                    viewModel.IsWaiting = false;
                    viewModel.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    // This is reached even when Save added nothing, for example when every word
                    // was filtered out as a duplicate.
                    this.DialogResult = true;
                }, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage("请至少输入一个违禁词保存！");
            }
            
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Backs the window's bindings. Each setter raises PropertyChanged only when the new value
        /// differs, and for Datas that comparison is by array reference.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private bool _isWaiting = false;
            private string _waitMessage;
            private string[] _datas = new string[] { };
            private DelegatedEvents _delegatedEvents = new DelegatedEvents();

            /// <summary>
            /// In edit mode the list starts as the shop's existing words. Otherwise it stays the
            /// empty array.
            /// </summary>
            public ViewModel(ShopWhiteWords whiteWords)
            {
                WhiteWords = whiteWords;
                if (whiteWords != null)
                {
                    Datas = whiteWords.Words;
                }
            }

            public ShopWhiteWords WhiteWords { get; private set; }
            public string[] Datas
            {
                get
                {
                    return _datas;
                }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged(nameof(Datas));
                    }
                }
            }
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged(nameof(IsWaiting));
                    }
                }
            }
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged(nameof(WaitMessage));
                    }
                }
            }
            public DelegatedEvents DelegatedEvents
            {
                get
                {
                    return _delegatedEvents;
                }
                set
                {
                    if (_delegatedEvents != value)
                    {
                        _delegatedEvents = value;
                        OnPropertyChanged(nameof(DelegatedEvents));
                    }
                }
            }

            /// <summary>
            /// The mode is fixed by whether WhiteWords was passed to the constructor.
            /// </summary>
            public void Save()
            {
                var prohibitedBLL = ApiClient.GetProhibitedClient();
                if (WhiteWords != null)
                {
                    // The new list is written only if the delete call returns true. Otherwise
                    // nothing is added and no message is shown.
                    if (prohibitedBLL.DeleteWhiteWordsByShop(WhiteWords.ShopId))
                    {
                        prohibitedBLL.AddWhiteWord(new List<ShopWhiteWords>()
                        {
                            new ShopWhiteWords()
                            {
                                ShopId=WhiteWords.ShopId,
                                Words=Datas
                            }
                        });
                        MessageBoxHelper.ShowMessage("保存成功");
                    }
                }
                else
                {
                    // The existing prohibited words are fetched so that repeats can be filtered
                    // out. A null reply is treated as an empty list.
                    var oldWords = ApiClient.GetMemberClient().AInfrinGementOfWordcquireData();
                    if (oldWords == null)
                    {
                        oldWords = new List<string>();
                    }
                    var listWords = Datas.ToList();
                    // Intersect yields the distinct matching entries from oldWords, in oldWords'
                    // spelling. For example, old ["abc"] and new ["ABC","x"] give ["abc"].
                    var repeatWords = oldWords.Intersect(listWords, StringComparer.OrdinalIgnoreCase);
                    if (repeatWords != null && repeatWords.Any())
                    {
                        MessageBoxHelper.ShowMessage("包含重复的违禁词(" + string.Join(",", repeatWords) + "),已过滤！");
                        List<string> repeatOldWords = new List<string>();
                        // Each match is mapped back to every spelling of it in the new list.
                        // Continuing the example, "abc" collects "ABC". If "ABC" appeared twice,
                        // it would be collected twice.
                        foreach (var repeatWord in repeatWords)
                        {
                            foreach (var word in listWords)
                            {
                                if (word.ToUpper() == repeatWord.ToUpper())
                                {
                                    repeatOldWords.Add(word);
                                }
                            }
                        }
                        // List.Remove drops only the first occurrence, so each collected copy
                        // removes one entry. The example list ends as ["x"].
                        foreach (var repeatOldWord in repeatOldWords)
                        {
                            listWords.Remove(repeatOldWord);
                        }
                    }
                    // If every word was a repeat, nothing is sent and no success message is shown.
                    if (listWords.Any())
                    {
                        prohibitedBLL.AddProhibitedWords(listWords.ToArray());
                        // This runs only after words were actually sent to AddProhibitedWords.
                        SettingBLL.CreateInstance().ClearWords();
                        MessageBoxHelper.ShowMessage("保存成功");
                    }
                }
            }
        }
    }
}
