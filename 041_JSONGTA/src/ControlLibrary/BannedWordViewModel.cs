/*
 * Loads, adds, deletes and recovers prohibited words through the prohibited-words API client, and
 * lists the white-list words of each associated shop. Every operation goes through Run. Run raises
 * the wait state, hands the work to ThreadProxy.Execute, then clears the wait state, shows any
 * error, and for changes reloads the current group with GetWords. GetWords fills Words for
 * ordinary groups and WhiteWords for the white list, so only one of the two is refreshed by each
 * load.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 违禁词管理（BannedWordManager）：按分组列出违禁词、隐形违禁词、回收站中的词和各店铺的白名单，
    /// 并加入、删除、恢复违禁词
    /// </summary>
    public class BannedWordViewModel : ProcessViewModelBase
    {
        private ProhibitedWordsType _selectGroup;
        private string _search;
        private List<ProhibitedWords> _words;
        private List<ShopWhiteWords> _whiteWords;

        public BannedWordViewModel()
        {
            // Loads the group held by SelectGroup's default value at construction.
            GetWords();
        }

        public ProhibitedWordsType SelectGroup
        {
            get { return _selectGroup; }
            set
            {
                if (_selectGroup != value)
                {
                    _selectGroup = value;
                    OnPropertyChanged("SelectGroup");
                    // Changing the group reloads at once. Changing Search does not, so a new
                    // search takes effect on the next GetWords.
                    GetWords();
                }
            }
        }

        public string Search
        {
            get { return _search; }
            set
            {
                if (_search != value)
                {
                    _search = value;
                    OnPropertyChanged("Search");
                }
            }
        }

        /// <summary>
        /// 当前分组（白名单除外）的词
        /// </summary>
        public List<ProhibitedWords> Words
        {
            get { return _words; }
            private set
            {
                _words = value;
                OnPropertyChanged("Words");
            }
        }

        /// <summary>
        /// 有白名单的店铺，每店一项
        /// </summary>
        public List<ShopWhiteWords> WhiteWords
        {
            get { return _whiteWords; }
            private set
            {
                _whiteWords = value;
                OnPropertyChanged("WhiteWords");
            }
        }

        /// <summary>
        /// 重新读取当前分组
        /// </summary>
        public void GetWords()
        {
            // Group and search are read before the work starts, so the load uses the values of
            // this call even if they change while it runs.
            var group = SelectGroup;
            var search = Search;
            Run("正在加载数据，请稍后...", () =>
            {
                var client = ApiClient.GetProhibitedClient();
                if (group == ProhibitedWordsType.whiteList)
                {
                    // Makes one white-list call per associated shop, over a snapshot of the shop
                    // list. Shops with no words are dropped, and Search is not applied.
                    WhiteWords = AppContext.AssociatedShops.ToArray()
                        .Select(shop => new ShopWhiteWords { ShopId = shop.ShopId, Words = client.GetWhiteWordsByShop(shop.ShopId).Select(w => w.Word).ToArray() })
                        .Where(w => w.Words.Length > 0).ToList();
                }
                else
                {
                    Words = client.GetProhibitedWords(group, search);
                }
            });
        }

        /// <summary>
        /// 全部违禁词（导出）
        /// </summary>
        public string[] GetAllWord()
        {
            // Reads the record group with no search filter directly from the client, without the
            // wait state and on the calling thread.
            return ApiClient.GetProhibitedClient().GetProhibitedWords(ProhibitedWordsType.record, null).Select(w => w.ProhibitedWord).ToArray();
        }

        public void DeleteWord(ProhibitedWords[] words)
        {
            Run("正在删除，请稍后...", () => ApiClient.GetProhibitedClient().DeleteProhibitedWords(words.Select(w => w.ProhibitedWord).ToArray()), true);
        }

        public void RecoverWords(ProhibitedWords[] words)
        {
            Run("正在恢复，请稍后...", () => ApiClient.GetProhibitedClient().RecoverProhibitedWords(words.Select(w => w.ProhibitedWord).ToArray()), true);
        }

        /// <summary>
        /// 加入违禁词；refresh 为真时随后重新读取当前分组
        /// </summary>
        public void BatchAdd(bool refresh, string[] words)
        {
            // Null or empty input returns before any call is made or the wait state is set.
            if (words == null || words.Length == 0)
            {
                return;
            }
            // With refresh false, Words keeps its old list after a successful add.
            Run("正在保存，请稍后...", () => ApiClient.GetProhibitedClient().AddProhibitedWords(words), refresh);
        }

        public void DeleteWhite(ShopWhiteWords whiteWords)
        {
            // Deletes the shop's whole white list, not single words.
            Run("正在删除，请稍后...", () => ApiClient.GetProhibitedClient().DeleteWhiteWordsByShop(whiteWords.ShopId), true);
        }

        private void Run(string message, System.Action work, bool reload = false)
        {
            // The wait state is set before the work is started and cleared in the callback,
            // whether or not the work failed.
            IsWaiting = true;
            WaitMessage = message;
            ThreadProxy.Execute(work, result =>
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                // A failure shows the message and skips the reload, so the lists keep what they
                // showed.
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else if (reload)
                {
                    GetWords();
                }
            });
        }
    }
}
