/*
 * Code-behind for a WPF window that manages banned words across the four groups of
 * ProhibitedWordsType, which are listed in the left-hand list. Choosing a group rebuilds the grid
 * columns and switches which buttons, pagers and lists are shown. Actions on checked rows or on
 * row hyperlinks are passed to the view model, which holds the selected group, the search text and
 * the word data. Deleting words, editing white-list entries and deleting white-list entries first
 * require a secondary-password check. When a dialog returns true, the view model reloads its
 * words, while the white list is filtered locally through a collection-view filter.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 违禁词管理
    /// </summary>
    public partial class BannedWordManager : BaseWindow
    {
        /// <summary>
        /// Created in the constructor and also set as the DataContext; every handler reads or calls
        /// it, so it must exist before any column or filter logic runs.
        /// </summary>
        private BannedWordViewModel _viewModel;
        private OnlineShop _shop;
        /// <summary>
        /// Callback run by the Settings button; it may be null, in which case the button does
        /// nothing.
        /// </summary>
        private TortActionSetting _setting;

        public BannedWordManager(OnlineShop shop, TortActionSetting setting)
            : base()
        {
            InitializeComponent();

            _setting = setting;
            _shop = shop;
            // The left list shows every value of ProhibitedWordsType, so adding an enum value adds
            // a group, but it gets no visibility case below.
            lbGroups.ItemsSource = Enum.GetValues(typeof(ProhibitedWordsType));
            cmbPageSize2.ItemsSource = new int[] { 30, 50, 100, 150, 200 };
            // The view model is assigned before UpdateVeiwColumns because GetDisplayColumns reads
            // its SelectGroup.
            DataContext = _viewModel = new BannedWordViewModel();
            // Only the columns are built here; button and list visibility for the starting group
            // is not set by code until the group selection changes.
            UpdateVeiwColumns(true);
        }

        private void lbGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads _viewModel.SelectGroup rather than the list's selected item, so it relies on
            // that value already holding the new group when this handler runs.
            UpdateVeiwColumns(true);

            // Each case sets every toggled control, so nothing shown by the previous group stays
            // visible: record shows add, import, export, delete and settings; stealth shows only
            // batch add; recycle bin shows only batch recover; white list hides the word list and
            // pagers and shows the white-list view with its hint. A value outside these four cases
            // leaves visibility unchanged.
            switch (_viewModel.SelectGroup)
            {
                case ProhibitedWordsType.record:
                    btnAdd.Visibility = Visibility.Visible;
                    btnImport.Visibility = Visibility.Visible;
                    btnExport.Visibility = Visibility.Visible;
                    btnDel.Visibility = Visibility.Visible;
                    btnSetting.Visibility = Visibility.Visible;
                    btnBatchAdd.Visibility = Visibility.Collapsed;
                    btnBatchRecover.Visibility = Visibility.Collapsed;
                    btnAddWhiteList.Visibility = Visibility.Collapsed;
                    txtHint.Visibility = Visibility.Collapsed;
                    txtButton.Visibility = Visibility.Visible;
                    page1.Visibility = Visibility.Visible;
                    page2.Visibility = Visibility.Visible;
                    listView.Visibility = Visibility.Visible;
                    whiteList.Visibility = Visibility.Collapsed;
                    break;
                case ProhibitedWordsType.stealth:
                    btnAdd.Visibility = Visibility.Collapsed;
                    btnImport.Visibility = Visibility.Collapsed;
                    btnExport.Visibility = Visibility.Collapsed;
                    btnDel.Visibility = Visibility.Collapsed;
                    btnSetting.Visibility = Visibility.Collapsed;
                    btnBatchAdd.Visibility = Visibility.Visible;
                    btnBatchRecover.Visibility = Visibility.Collapsed;
                    btnAddWhiteList.Visibility = Visibility.Collapsed;
                    txtHint.Visibility = Visibility.Collapsed;
                    txtButton.Visibility = Visibility.Collapsed;
                    page1.Visibility = Visibility.Visible;
                    page2.Visibility = Visibility.Visible;
                    listView.Visibility = Visibility.Visible;
                    whiteList.Visibility = Visibility.Collapsed;
                    break;
                case ProhibitedWordsType.whiteList:
                    btnAdd.Visibility = Visibility.Collapsed;
                    btnImport.Visibility = Visibility.Collapsed;
                    btnExport.Visibility = Visibility.Collapsed;
                    btnDel.Visibility = Visibility.Collapsed;
                    btnSetting.Visibility = Visibility.Collapsed;
                    btnBatchAdd.Visibility = Visibility.Collapsed;
                    btnBatchRecover.Visibility = Visibility.Collapsed;
                    btnAddWhiteList.Visibility = Visibility.Visible;
                    txtHint.Visibility = Visibility.Visible;
                    txtButton.Visibility = Visibility.Collapsed;
                    page1.Visibility = Visibility.Collapsed;
                    page2.Visibility = Visibility.Collapsed;
                    listView.Visibility = Visibility.Collapsed;
                    whiteList.Visibility = Visibility.Visible;
                    break;
                case ProhibitedWordsType.recycleBin:
                    btnAdd.Visibility = Visibility.Collapsed;
                    btnImport.Visibility = Visibility.Collapsed;
                    btnExport.Visibility = Visibility.Collapsed;
                    btnDel.Visibility = Visibility.Collapsed;
                    btnSetting.Visibility = Visibility.Collapsed;
                    btnBatchAdd.Visibility = Visibility.Collapsed;
                    btnBatchRecover.Visibility = Visibility.Visible;
                    btnAddWhiteList.Visibility = Visibility.Collapsed;
                    txtHint.Visibility = Visibility.Collapsed;
                    txtButton.Visibility = Visibility.Collapsed;
                    page1.Visibility = Visibility.Visible;
                    page2.Visibility = Visibility.Visible;
                    listView.Visibility = Visibility.Visible;
                    whiteList.Visibility = Visibility.Collapsed;
                    break;
            }
        }


        /// <summary>
        /// 根据左边栏进行列生成
        /// </summary>
        /// <param name="isRefresh"></param>
        private void UpdateVeiwColumns(bool isRefresh)
        {
            // With false nothing happens; every call in this window passes true.
            if (isRefresh)
            {
                // The columns are cleared and the selection column is added first, so the checkbox
                // column is always leftmost whatever the group.
                gridView.Columns.Clear();
                gridView.Columns.Add(SelectColumn);

                foreach (var item in GetDisplayColumns())
                {
                    gridView.Columns.Add(item);
                }
            }
        }

        private List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            List<MultiFonctionGridViewColumn> result = new List<MultiFonctionGridViewColumn>();

            if (result.Count == 0)
            {
                // Column order is word first, then the column specific to the group, then the
                // operation column last; for stealth the grid becomes Select, Word, Count, Oper,
                // and for white list, which matches no branch, it is Select, Word, Oper.
                result.Add(WordColumn);
                if (_viewModel.SelectGroup == ProhibitedWordsType.stealth)
                {
                    result.Add(CountColumn);
                }
                if (_viewModel.SelectGroup == ProhibitedWordsType.record)
                {
                    result.Add(TimeColumn);
                }
                if (_viewModel.SelectGroup == ProhibitedWordsType.recycleBin)
                {
                    result.Add(DeleteColumn);
                }

                result.Add(OperColumn);
            }

            return result;
        }


        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so only an explicit true selects all; false or the
            // indeterminate null clears the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        public ProhibitedWords[] Prohibiteds
        {
            get
            {
                // Returns the rows selected at the time of the call as a new array, so later
                // changes to the selection do not alter an array already handed to the view model.
                return listView.SelectedItems.Cast<ProhibitedWords>().ToArray();
            }
        }

        /// <summary>
        /// 检查是否选择了项目，未选择时提示
        /// </summary>
        /// <returns></returns>
        private bool CheckSelect()
        {
            // With nothing selected the user is told to pick data, and the caller stops.
            if (listView.SelectedItems.Count > 0)
            {
                return true;
            }

            MessageBoxHelper.ShowMessage("请选择数据！");
            return false;
        }
        #region 列表按钮事件
        private void BatchDelete_Click(object sender, RoutedEventArgs e)
        {
            if (CheckSelect())
            {
                // Deletion runs only after the secondary password is accepted; cancelling or
                // failing the check leaves the data untouched.
                if (VerifySecondaryPassword.Verify(this, false))
                {
                    _viewModel.DeleteWord(Prohibiteds);
                }
            }
        }



        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Row hyperlinks carry their row item in Tag; a Tag that is not a ProhibitedWords is
            // ignored silently.
            var itm = ((Hyperlink)sender).Tag as ProhibitedWords;
            if (itm != null)
            {
                if (VerifySecondaryPassword.Verify(this, false))
                {
                    _viewModel.DeleteWord(new ProhibitedWords[] { itm });
                }
            }
        }
        #endregion
        #region 最上层按钮操作事件

        private void AddWord_Click(object sender, RoutedEventArgs e)
        {
            // No existing entry is passed to AddWords here, unlike EditWhite_Click; the list
            // reloads only when the dialog returns true.
            var result = new AddWords(null).ShowDialog();
            if (result == true)
            {
                _viewModel.GetWords();
            }
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            if (_setting != null)
                _setting.Invoke();
        }

        private void BatchAdd_Click(object sender, RoutedEventArgs e)
        {
            if (CheckSelect())
            {
                // Rows whose IsDelete is already true are dropped and only the word text is sent;
                // selecting a (IsDelete false) and b (IsDelete true) sends just ["a"]. If every
                // selected row is flagged, an empty array is passed.
                _viewModel.BatchAdd(true, Prohibiteds.Where(s => s.IsDelete == false).Select(s => s.ProhibitedWord).ToArray());
            }
        }

        private void WhiteList_Click(object sender, RoutedEventArgs e)
        {
            var result = new EditWhiteWords().ShowDialog();
            if (result == true)
            {
                _viewModel.GetWords();
            }
        }

        private void BatchRecover_Click(object sender, RoutedEventArgs e)
        {
            if (CheckSelect())
            {
                _viewModel.RecoverWords(Prohibiteds);
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var itm = ((Hyperlink)sender).Tag as ProhibitedWords;
            if (itm != null)
            {
                // The row is flagged before the call, so a later batch add that includes this row
                // skips it through the IsDelete filter in BatchAdd_Click. Unlike that handler,
                // this one passes false as the first argument.
                itm.IsDelete = true;
                _viewModel.BatchAdd(false, new string[] { itm.ProhibitedWord });
            }
        }

        private void Recover_Click(object sender, RoutedEventArgs e)
        {
            var itm = ((Hyperlink)sender).Tag as ProhibitedWords;
            if (itm != null)
            {
                _viewModel.RecoverWords(new ProhibitedWords[] { itm });
            }
        }
        #endregion

        #region 白名单操作事件
        private void Use_Click(object sender, RoutedEventArgs e)
        {
            // White-list rows hold ShopWhiteWords rather than ProhibitedWords; applying an entry
            // needs no password, unlike edit and delete.
            var item = ((Hyperlink)sender).Tag as ShopWhiteWords;
            if (item != null)
            {
                var reuslt = new UseShopWords(item).ShowDialog();
                if (reuslt == true)
                {
                    _viewModel.GetWords();
                }
            }
        }

        private void EditWhite_Click(object sender, RoutedEventArgs e)
        {
            var item = ((Hyperlink)sender).Tag as ShopWhiteWords;
            if (item != null)
            {
                if (VerifySecondaryPassword.Verify(this, false))
                {
                    // The existing entry is passed to the same AddWords dialog that AddWord_Click
                    // opens with null.
                    var reuslt = new AddWords(item).ShowDialog();
                    if (reuslt == true)
                    {
                        _viewModel.GetWords();
                    }
                }
            }
        }

        private void DeleteWhite_Click(object sender, RoutedEventArgs e)
        {
            var item = ((Hyperlink)sender).Tag as ShopWhiteWords;
            if (item != null)
            {
                if (VerifySecondaryPassword.Verify(this, false))
                {
                    _viewModel.DeleteWhite(item);
                }
            }
        }
        #endregion
        #region 查询
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Only Enter triggers a search; ordinary typing does not query until Enter or the
                // search button.
                search();
            }
        }

        private void search()
        {
            // The white list is filtered in memory by calling Refresh, which reruns
            // whiteList_Filter on every entry; the other groups reload from the view model.
            if (_viewModel.SelectGroup == ProhibitedWordsType.whiteList)
            {
                whiteList.Refresh();
            }
            else
            {
                _viewModel.GetWords();
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box, including leaving only spaces, restores the unfiltered list at
            // once, without waiting for Enter.
            if (string.IsNullOrWhiteSpace(((TextBox)sender).Text))
            {
                if (_viewModel.SelectGroup == ProhibitedWordsType.whiteList)
                {
                    whiteList.Refresh();
                }
                else
                {
                    _viewModel.GetWords();
                }
            }
        }

        private void whiteList_Filter(object sender, FilterEventArgs e)
        {
            var item = e.Item as ShopWhiteWords;

            // An empty or blank search accepts every entry, and so does any item that is not a
            // ShopWhiteWords.
            if (item != null && !string.IsNullOrWhiteSpace(_viewModel.Search))
            {
                // The entry's shop is looked up among the associated shops by ShopId; if no shop
                // matches, Accepted is not assigned here.
                var shop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == item.ShopId);
                if (shop != null)
                {
                    // An entry passes when the shop nickname or any of its words contains the
                    // search text as a case-sensitive substring; searching "ab" accepts an entry
                    // whose words include "xaby".
                    e.Accepted = shop.Nickname.Contains(_viewModel.Search) || item.Words.Contains(s => s.Contains(_viewModel.Search));
                }
            }
            else
            {
                e.Accepted = true;
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            search();
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            var ofd = new OpenFileDialog();
            ofd.DefaultExt = "*.txt";
            ofd.Filter = "文本 (*.txt)|*.txt";
            ofd.Multiselect = false;
            var result = ofd.ShowDialog();
            if (result.HasValue && result.Value == true)
            {
                // Each line of the chosen text file becomes one word, and blank or whitespace-only
                // lines are dropped; the file is read on the UI thread before BatchAdd is called.
                var words = File.ReadAllLines(ofd.FileName).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
                _viewModel.BatchAdd(true, words);
            }

        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            string saveFile;
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "*.txt|*.txt", out saveFile))
            {
                // The waiting flag and message are set before the export starts and cleared only
                // in the second delegate, so the wait state lasts until that delegate runs.
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "请在导出数据，请稍后...";

                // The first delegate fetches every word from the view model and writes one word
                // per line to the chosen file, replacing any existing content; the second delegate
                // receives the result and clears the wait state.
                ThreadProxy.Execute(() =>
                {
                    var list = _viewModel.GetAllWord();
                    File.WriteAllLines(saveFile, list);
                }, (result) =>
                {
                    _viewModel.IsWaiting = false;
                    _viewModel.WaitMessage = string.Empty;
                });
            }

        }
        #endregion
    }
}
