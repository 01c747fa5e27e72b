/*
 * Dialog for creating or editing one custom message filter: a title, a list of content strings, a
 * condition kind, case and whole-word switches, optional length bounds and the message states it
 * applies to. The private ViewModel copies the incoming filter into bindable properties, and the
 * window's handlers change Contents and the state selection. OK_Click writes the selection back,
 * then asks the view model to build a fresh MsgCustomFilter and save it through
 * MsgCustomFilterBLL. The dialog closes with true only when that save reports success.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MsgCustomCategory.xaml 的交互逻辑
    /// </summary>
    public partial class MsgCustomCategory : BaseWindow
    {
        private ViewModel _viewModel;

        #region Constructions

        /// <summary>
        /// A null filter opens the dialog for a new category.
        /// </summary>
        public MsgCustomCategory(MsgCustomFilter filter)
        {
            InitializeComponent();
            DataContext = _viewModel = new ViewModel(filter);
            // The list box selection is not bound, so the saved states are pushed into
            // SelectedItems here and read back in OK_Click. MsgStatus is null for a new filter, so
            // nothing is preselected.
            if (_viewModel.MsgStatus != null)
            {
                foreach (var state in _viewModel.MsgStatus)
                {
                    listBox.SelectedItems.Add(state);
                }
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var text = string.Empty;
            if (InputDialog.ShowInputDialog("请输入内容信息(每个单独一行)", true, ref text))
            {
                // Each non-empty line becomes one entry. For example, input "Foo\r\n\r\nbar" gives
                // "Foo" and "bar", because RemoveEmptyEntries drops the blank pieces between CR
                // and LF.
                var datas = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in datas)
                {
                    // Entries are stored lower-cased whatever IgnoreCase is set to. A line whose
                    // lower-cased form is already in Contents is skipped, so pasting "Foo" twice
                    // adds "foo" once.
                    var newItem = item.ToLower();
                    if (!_viewModel.Contents.Contains(newItem))
                    {
                        _viewModel.Contents.Add(newItem);
                    }
                }
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Must run before the save, since SaveOrEditorFilterFile copies MsgStatus into the new
            // filter.
            _viewModel.MsgStatus = listBox.SelectedItems.Cast<MsgCategoryState>().ToList();
            
            // When the save returns false, DialogResult is left unset and the dialog stays open.
            if (_viewModel.SaveOrEditorFilterFile())
            {
                DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            // Shared by item lists in the window. The button's CommandTarget names the
            // ItemsControl and its CommandParameter names the entry to remove, so that list's
            // ItemsSource must be a mutable IList such as Contents.
            var items = (button.CommandTarget as ItemsControl).ItemsSource as IList;
            items.Remove(button.CommandParameter);
        }

        private void RemoveAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有内容匹配项？"))
            {
                _viewModel.Contents.Clear();
            }
        }

        #endregion

        #region ViewModel

        /// <summary>
        /// Holds an editable copy of a filter's values. Nothing reaches the stored filter until
        /// SaveOrEditorFilterFile runs.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            public MsgCustomFilterBLL _msgCustomFilterBLL;
            private Guid _id;
            private string _title;
            private ObservableCollection<string> _contents = new ObservableCollection<string>();
            /// <summary>
            /// Backing delegate for the explicit PropertyChanged accessors. The NonSerialized
            /// attribute makes binary serialization skip the subscribers.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private List<MsgCategoryState> _msgStatus;
            private bool _ignoreCase;
            private bool _fullWord;
            private int? _minLength;
            private int? _maxLength;
            private FilterConditionKinds _selectContentFCKinds;

            /// <summary>  
            /// 构造函数
            /// </summary>
            /// <param name="filter">过滤器</param>
            public ViewModel(MsgCustomFilter filter)
            {
                _msgCustomFilterBLL = MsgCustomFilterBLL.Current();
                // With a null filter every field keeps its default: Id is Guid.Empty, Contents is
                // empty, MsgStatus is null and both lengths are null.
                if (filter != null)
                {
                    Id = filter.Id;
                    Title = filter.Title;
                    // Contents is copied into a new collection, so adding or removing entries does
                    // not alter the filter passed in. A null list becomes an empty one.
                    Contents = filter.Contents == null ? new ObservableCollection<string>()
                                                       : new ObservableCollection<string>(filter.Contents);
                    SelectContentFCKinds = filter.IsConditionKinds;
                    IgnoreCase = filter.IgnoreCase;
                    FullWord = filter.FullWord;
                    MsgStatus = filter.Status;
                    MinLength = filter.MinLength;
                    MaxLength = filter.MaxLength;
                }
            }

            /// <summary>  
            /// Id
            /// </summary>  
            public Guid Id
            {
                get { return _id; }
                set
                {
                    // Each setter raises PropertyChanged only when the value differs. For Contents
                    // and MsgStatus that is a reference comparison, so changing their items raises
                    // nothing through these setters.
                    if (_id != value)
                    {
                        _id = value;
                        OnPropertyChanged("Id");
                    }
                }
            }

            /// <summary>  
            /// Title
            /// </summary>  
            public string Title
            {
                get { return _title; }
                set
                {
                    if (_title != value)
                    {
                        _title = value;
                        OnPropertyChanged("Title");
                    }
                }
            }

            #region INotifyPropertyChanged
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value); }
                remove { _propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value); }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            internal bool SaveOrEditorFilterFile()
            {
                // A new filter object is built on each save. It carries the view model's Id, so
                // the BLL receives the same Id the dialog was opened with, or Guid.Empty for a new
                // one.
                var filter = new MsgCustomFilter();
                filter.Id = Id;
                filter.Title = Title;
                // ToList takes a snapshot of Contents, so later edits in the dialog do not change
                // the saved list.
                filter.Contents = Contents.ToList();
                filter.IsConditionKinds = SelectContentFCKinds;
                filter.IgnoreCase = IgnoreCase;
                filter.FullWord = FullWord;
                filter.Status = MsgStatus;
                // An empty length (null) is stored as 0. For example, MinLength null and MaxLength
                // 20 are saved as 0 and 20.
                filter.MinLength = MinLength.HasValue ? MinLength.Value : 0;
                filter.MaxLength = MaxLength.HasValue ? MaxLength.Value : 0;

                // Returns whatever the BLL reports, and OK_Click uses that result to decide
                // whether to close.
                return _msgCustomFilterBLL.SaveOrEditorFilterFile(filter);
            }

            /// <summary>  
            /// 内容
            /// </summary>  
            public ObservableCollection<string> Contents
            {
                get { return _contents; }
                set
                {
                    if (_contents != value)
                    {
                        _contents = value;
                        OnPropertyChanged("Contents");
                    }
                }
            }

            /// <summary>  
            /// 消息状态
            /// </summary>  
            public List<MsgCategoryState> MsgStatus
            {
                get { return _msgStatus; }
                set
                {
                    if (_msgStatus != value)
                    {
                        _msgStatus = value;
                        OnPropertyChanged("MsgStatus");
                    }
                }
            }

            /// <summary> 
            /// 忽略大小写
            /// </summary> 
            public bool IgnoreCase
            {
                get { return _ignoreCase; }
                set
                {
                    if (_ignoreCase != value)
                    {
                        _ignoreCase = value;
                        OnPropertyChanged("IgnoreCase");
                    }
                }
            }
            /// <summary> 
            /// 全词匹配
            /// </summary> 
            public bool FullWord
            {
                get { return _fullWord; }
                set
                {
                    if (_fullWord != value)
                    {
                        _fullWord = value;
                        OnPropertyChanged("FullWord");
                    }
                }
            }

            /// <summary>  
            /// 最小长度
            /// </summary>  
            public int? MinLength
            {
                get { return _minLength; }
                set
                {
                    if (_minLength != value)
                    {
                        _minLength = value;
                        OnPropertyChanged("MinLength");
                    }
                }
            }

            /// <summary>  
            /// 最大长度
            /// </summary>  
            public int? MaxLength
            {
                get { return _maxLength; }
                set
                {
                    if (_maxLength != value)
                    {
                        _maxLength = value;
                        OnPropertyChanged("MaxLength");
                    }
                }
            }

            /// <summary>
            /// Condition kind for the content entries. It is read from and written back to the
            /// filter's IsConditionKinds.
            /// </summary>
            public FilterConditionKinds SelectContentFCKinds
            {
                get { return _selectContentFCKinds; }
                set
                {
                    if (_selectContentFCKinds != value)
                    {
                        _selectContentFCKinds = value;
                        OnPropertyChanged("SelectContentFCKinds");
                    }
                }
            }
        }

        #endregion
    }
}
