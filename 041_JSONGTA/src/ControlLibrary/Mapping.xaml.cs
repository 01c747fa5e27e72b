/*
 * Shows a modal window that pairs each key from one list with a value chosen from another, and
 * returns the chosen pairs as a dictionary. ShowDialog builds the window and a ViewModel, and
 * moves the call onto the application dispatcher when it starts off the UI thread. The result is
 * read from GetMap only when OK has set DialogResult to true. OK checks logistics-way rows for a
 * missing tracking website and then checks the view model's IDataErrorInfo.Error. A text file in
 * the settings folder stores whether the window is shown by default, and a search box filters the
 * value list through a CollectionViewSource.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Mapping.xaml 的交互逻辑
    /// </summary>
    public partial class Mapping
    {
        /// <summary>
        /// Holds the latest search box text, which CollectionViewSource_Filter reads on each view
        /// refresh; null or whitespace accepts every item.
        /// </summary>
        private string searchText;

        // 【新增】构造函数增加isDefaultShow参数
        public Mapping(bool canCancel, bool isDefaultShow)
        {
            InitializeComponent();
            // OnClosing also reads the cancel button's visibility to decide whether closing with
            // the title-bar button may go ahead without saving.
            if (canCancel)
            {
                cancel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                cancel.Visibility = System.Windows.Visibility.Collapsed;
            }

            // When isDefaultShow is true, the checkbox starts from the stored preference;
            // otherwise the checkbox is hidden.
            if (isDefaultShow)
            {
                IsShow.IsChecked = GetConfigDatas();
            }
            else
            {
                IsShow.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Creates the settings folder when it is absent, so callers can read or write the returned
        /// path without checking first; ("InitializeMapping", "txt") yields InitializeMapping.txt
        /// inside that folder.
        /// </summary>
        private string GetDatasFile(string fileName, string format)
        {
            string settingsPath = AppUtility.SettingsPath;
            if (!Directory.Exists(settingsPath))
                Directory.CreateDirectory(settingsPath);

            return Path.Combine(settingsPath, $"{fileName}.{format}");
        }

        /// <summary>
        /// A missing file counts as "show". When the file exists but its text does not parse as a
        /// boolean, TryParse leaves isShow false.
        /// </summary>
        public bool GetConfigDatas()
        {
            bool isShow = false;
            if (File.Exists(GetDatasFile("InitializeMapping", "txt")))
            {
                bool.TryParse(File.ReadAllText(GetDatasFile("InitializeMapping", "txt"), Encoding.UTF8), out isShow);
            }
            else
            {
                isShow = true;
            }
            return isShow;
        }

        /// <summary>
        /// Replaces the file's content with the flag's text. Any exception from creating or writing
        /// the file is swallowed, so the preference can go unstored without notice.
        /// </summary>
        public void SaveInitializeMapping(bool isShow)
        {
            try
            {
                using (var writer = new StreamWriter(GetDatasFile("InitializeMapping", "txt"), false, Encoding.UTF8)) //true表示追加
                {
                    writer.WriteLine(isShow);
                    writer.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 弹出Mapping界面，使用时确保取返回值时进行Null值判断
        /// 此方法需要异步执行
        /// </summary>
        public static Dictionary<TKey, TValue> ShowDialog<TKey, TValue>(string title, TKey[] keys, TValue[] values,
                Dictionary<TKey, TValue> sourceMapping, Func<TKey, string> getKeyDisplayName,
                Func<TValue, string> getValueDisplayName, bool canCancel, bool isShow = false)
                where TValue : IComparable
        {
            // Off the UI thread, the method invokes itself synchronously through the dispatcher
            // with the same arguments, so the window is built on the dispatcher's thread and the
            // caller waits for the result.
            if (ApplicationExt.IsUIThread(System.Windows.Application.Current))
            {
                var w = new Mapping(canCancel, isShow)
                {
                    Title = title
                };
                var viewModel = new ViewModel<TKey, TValue>(keys, values, sourceMapping, getKeyDisplayName, getValueDisplayName);
                w.DataContext = viewModel;
                // Both false (Cancel) and null (closed with nothing chosen) lead to a null result.
                if (w.ShowDialog() == true)
                {
                    return viewModel.GetMap();
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return (Dictionary<TKey, TValue>)System.Windows.Application.Current.Dispatcher.Invoke(
                    new Func<string, TKey[], TValue[], Dictionary<TKey, TValue>, Func<TKey, string>,
                    Func<TValue, string>, bool, bool, Dictionary<TKey, TValue>>(ShowDialog<TKey, TValue>), title, keys, values, sourceMapping, getKeyDisplayName,
                    getValueDisplayName, canCancel, isShow);
            }
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OK();
        }

        /// <summary>
        /// Runs the checks in order and sets DialogResult to true only when all of them pass, which
        /// closes the dialog. On the first failure it shows a message and returns false, so the
        /// window stays open. OnClosing also uses the return value.
        /// </summary>
        private bool OK()
        {
            // 【物流方式】映射界面，若选择 需要追踪物流 但 末填写追踪网址，弹窗提示 并 保存失败
            var viewModel = DataContext as ViewModel<string, MemberAliLogisticsWay>;
            // The cast succeeds only for a string-to-MemberAliLogisticsWay view model; for other
            // type arguments this check is skipped.
            if (viewModel != null)
            {
                var sourceItem = viewModel.Maps
                    .Select(o => o.Value?.Data);

                bool containsEmptyTrackingWebSite = false;
                if (sourceItem.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in sourceItem)
                    {
                        // A row is flagged only if it is a system way that needs tracking and has
                        // a blank website; rows with no value are skipped here and reported by the
                        // Error check below.
                        if (item != null
                            && string.IsNullOrWhiteSpace(item?.TrackingWebSite)
                            && item.IsTrackingWebsite
                            && item.IsSystem)
                        {
                            containsEmptyTrackingWebSite = true;
                        }
                    }

                    if (containsEmptyTrackingWebSite)
                    {
                        MessageBoxHelper.ShowMessage("请填写好追踪网址...");
                        return false;
                    }
                }
            }

            // Error joins one line for each key still lacking a value, so any non-blank text means
            // at least one key is unmapped.
            if (DataContext is IDataErrorInfo dataError)
            {
                string msg = dataError.Error;
                if (string.IsNullOrWhiteSpace(msg) == false)
                {
                    MessageBoxHelper.ShowDialogMessage(msg, null);
                    return false;
                }
            }

            DialogResult = true;
            return true;
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // If the user confirms saving, a failed OK keeps the window open. If the user declines
            // and the cancel button is hidden, closing is refused, so a dialog opened without
            // canCancel cannot be dismissed without a valid mapping.
            if (DialogResult == null)//如果是通过X的方式关闭
            {
                if (MessageBoxHelper.Confirm(lang.ConfirmIsSave))
                {
                    if (OK() == false)
                    {
                        e.Cancel = true;
                    }
                }
                else if (!cancel.IsVisible)
                {
                    e.Cancel = true;
                }
            }
        }

        // 【新增】用户配置是否显示当前界面
        private void CheckBox_DefaultShow(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stores true so the mapping window is shown by default next time.
            SaveInitializeMapping(true);
        }

        // 【新增】用户配置默认不显示当前界面
        private void CheckBox_DefaultHide(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stores false so the mapping window is not shown by default next time.
            SaveInitializeMapping(false);
        }

        // 【新增】TextBox的文本修改后，把值修改到对应的数据模型中
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The box's Tag carries the logistics way of its row; the typed text goes straight
            // into TrackingWebSite, which OK later checks for blanks.
            var currentTextBox = sender as TextBox;

            if (currentTextBox.Tag is MemberAliLogisticsWay)
            {
                (currentTextBox.Tag as MemberAliLogisticsWay).TrackingWebSite = currentTextBox.Text;
            }
        }

        // 【新增】创建聚合搜索属性筛选条件
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // The view model's type arguments decide the item type: logistics-way rows for the
            // logistics view model, string rows otherwise. A match is a case-insensitive substring
            // test on DisplayName; for example, "ems" accepts "EMS Express".
            if (DataContext is ViewModel<string, MemberAliLogisticsWay>)
            {
                var dataItem = e.Item as ViewModel<string, MemberAliLogisticsWay>.DataInfo<MemberAliLogisticsWay>;

                if (string.IsNullOrWhiteSpace(searchText))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = dataItem.DisplayName?.ToUpper()?.Contains(searchText.ToUpper()) == true || dataItem.DisplayName?.ToUpper()?.Contains(searchText.ToUpper()) == true;
                }
            }
            else
            {
                var dataItem = e.Item as ViewModel<string, string>.DataInfo<string>;

                if (string.IsNullOrWhiteSpace(searchText))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = dataItem.DisplayName?.ToUpper()?.Contains(searchText.ToUpper()) == true || dataItem.DisplayName?.ToUpper()?.Contains(searchText.ToUpper()) == true;
                }
            }
        }

        // 【新增】用户输入查询搜索内容
        private void logisticsCarrier_SearchEvent(object sender, TextChangedEventArgs e)
        {
            var filterText = (TextBox)sender;

            searchText = filterText.Text;

            // FindResource throws when the key cannot be found. Refresh re-runs
            // CollectionViewSource_Filter with the new searchText.
            CollectionViewSource viewSource = (CollectionViewSource)FindResource("AliLogisticsWaysCollection");

            viewSource?.View?.Refresh();
        }

        #region ViewModel
        /// <summary>
        /// 数据映射关系的ViewModel
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        private class ViewModel<TKey, TValue> : IDataErrorInfo
            where TValue : IComparable
        {
            /// <summary>
            /// GetMap starts from a copy of this dictionary, so entries for keys outside the keys
            /// array pass through unchanged.
            /// </summary>
            readonly Dictionary<TKey, TValue> _sourceMaps;

            /// <summary>
            /// Null arrays become empty arrays. Each key gets a MappingItem, which is preselected
            /// when sourceMaps already maps that key. For example, with keys [A, B], values [x, y]
            /// and sourceMaps {A: x}, A starts at x and B starts empty, which Error then reports.
            /// </summary>
            public ViewModel(
                TKey[] keys, TValue[] values, Dictionary<TKey, TValue> sourceMaps,
                Func<TKey, string> getKeyDisplayName, Func<TValue, string> getValueDisplayName)
            {
                if (keys == null)
                {
                    keys = new TKey[0];
                }
                if (values == null)
                {
                    values = new TValue[0];
                }
                Values = DataInfo<TValue>.CreateInstances(values, getValueDisplayName);
                _sourceMaps = sourceMaps;

                var maps = new MappingItem[keys.Length];
                for (int index = 0; index < maps.Length; index++)
                {
                    maps[index] = new MappingItem(new DataInfo<TKey>(keys[index], getKeyDisplayName));
                    TValue value;
                    if (sourceMaps != null && sourceMaps.TryGetValue(keys[index], out value))
                    {
                        // The first entry whose Data compares equal is chosen; with no match,
                        // Value stays null.
                        maps[index].Value = Values.FirstOrDefault(v => v.Data.CompareTo(value) == 0);//设置默认匹配值
                    }
                }
                Maps = maps;
            }

            public DataInfo<TValue>[] Values { get; private set; }
            public MappingItem[] Maps { get; private set; }

            /// <summary>
            /// Each key's chosen value overwrites its copied entry. This reads item.Value.Data, so
            /// every item must have a value, which OK ensures through Error before it sets
            /// DialogResult to true.
            /// </summary>
            public Dictionary<TKey, TValue> GetMap()
            {
                Dictionary<TKey, TValue> result;
                if (_sourceMaps != null)
                {
                    result = new Dictionary<TKey, TValue>(_sourceMaps);
                }
                else
                {
                    result = new Dictionary<TKey, TValue>();
                }
                foreach (var item in Maps)
                {
                    result[item.Key.Data] = item.Value.Data;
                }
                return result;
            }

            public string Error
            {
                get { return this["Maps"]; }
            }

            /// <summary>
            /// For "Maps", the result has one line per unmapped key, made of the key's display name
            /// followed by the empty-value message. Any other column name returns an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Maps":
                            {
                                StringBuilder builder = new StringBuilder();
                                for (int index = 0; index < Maps.Length; index++)
                                {
                                    string msg = Maps[index].Error;
                                    if (string.IsNullOrEmpty(msg) == false)
                                    {
                                        builder.AppendLine(string.Format("{0}{1}", Maps[index].Key.DisplayName, msg));
                                    }
                                }
                                return builder.ToString();
                            }
                        default:
                            return string.Empty;
                    }
                }
            }

            /// <summary>
            /// View显示的item
            /// </summary>
            public class MappingItem : INotifyPropertyChanged, IDataErrorInfo
            {
                /// <summary>
                /// The event uses an explicit backing delegate marked NonSerialized, so serializing
                /// an item leaves out its subscribers.
                /// </summary>
                [NonSerialized]
                private PropertyChangedEventHandler _propertyChanged;
                private DataInfo<TValue> _value;
                public event PropertyChangedEventHandler PropertyChanged
                {
                    add { _propertyChanged += value; }
                    remove { _propertyChanged -= value; }
                }

                protected void OnPropertyChanged(string propertyName)
                {
                    if (_propertyChanged != null)
                    {
                        _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    }
                }

                public DataInfo<TKey> Key { get; private set; }
                public DataInfo<TValue> Value
                {
                    get { return _value; }
                    // The setter raises PropertyChanged on every assignment, even when the value
                    // is unchanged, so bindings and validation refresh.
                    set
                    {
                        _value = value;
                        OnPropertyChanged("Value");
                    }
                }

                public MappingItem(DataInfo<TKey> key)
                {
                    Key = key;
                }

                public string Error
                {
                    get { return this["Value"]; }
                }

                public string this[string columnName]
                {
                    get
                    {
                        // Only "Value" is checked, and only for null.
                        if (columnName == "Value")
                        {
                            if (Value == null)
                            {
                                return lang.EmptyValueMessage;
                            }
                        }
                        return string.Empty;
                    }
                }
            }

            public class DataInfo<TData> : Entity.IFilter
            {
                readonly Func<TData, string> _getDisplayName;

                public DataInfo(TData data, Func<TData, string> getDisplayName)
                {
                    Data = data;
                    _getDisplayName = getDisplayName;
                }

                public TData Data { get; private set; }

                public string DisplayName
                {
                    get
                    {
                        // Without a display function, Data.ToString() supplies the text shown and
                        // searched.
                        if (_getDisplayName != null)
                        {
                            return _getDisplayName(Data);
                        }
                        else
                        {
                            return Data.ToString();
                        }
                    }
                }

                public static DataInfo<TData>[] CreateInstances(TData[] datas, Func<TData, string> getDisplayName)
                {
                    var viewList = new DataInfo<TData>[datas.Length];
                    for (int index = 0; index < viewList.Length; index++)
                    {
                        viewList[index] = new DataInfo<TData>(datas[index], getDisplayName);
                    }
                    return viewList;
                }

                /// <summary>
                /// Uses a current-culture, case-insensitive substring test; "ex" matches "Express".
                /// </summary>
                public bool IsMatch(string searchText)
                {
                    return DisplayName.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
                }
            }
        }
        #endregion
    }
}
