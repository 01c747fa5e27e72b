/*
 * Window that lists the stored custom message filters and lets the user add, edit or delete them.
 * Its ViewModel reads the filter collection from the MsgCustomFilterBLL.Current() instance when it
 * is constructed and again through LoadDatas. Add and Edit open the MsgCustomCategory dialog and
 * reload only when it closes with true. The edit and delete hyperlinks carry their filter in the
 * Tag.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using Documents = System.Windows.Documents;

namespace JSON.GTA.Ali.CustomControls
{
    public partial class MsgCustomCategoryManage : BaseWindow
    {
        private readonly ViewModel _viewModel;

        /// <summary>
        /// The view model loads the filter list in its own constructor, so the window has data as
        /// soon as DataContext is set.
        /// </summary>
        public MsgCustomCategoryManage()
        {
            this.InitializeComponent();
            this.DataContext = _viewModel = new ViewModel();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var categoryConfig = new MsgCustomCategory(null);
            if (categoryConfig.ShowDialog() == true)
            {
                _viewModel.LoadDatas();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // A Tag that is not a MsgCustomFilter makes the click do nothing. The filter's title
            // appears in the yes/no confirmation.
            var filter = ((Documents.Hyperlink)sender).Tag as MsgCustomFilter;
            if (filter != null && MessageBoxHelper.ConfirmYesNo("是否删除" + filter.Title + "?"))
            {
                _viewModel.Delete(filter);
            }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var filter = ((Documents.Hyperlink)sender).Tag as MsgCustomFilter;
            if (filter != null)
            {
                // The dialog edits a copy of this filter's values, so a cancelled edit leaves the
                // listed entry as it was.
                var categoryConfig = new MsgCustomCategory(filter);
                if (categoryConfig.ShowDialog() == true)
                {
                    _viewModel.LoadDatas();
                }
            }
        }

        #region ViewModel
        /// <summary>
        /// Public view model holding the filter collection the window binds to, plus busy-state
        /// properties. Change notification goes through an explicitly stored delegate.
        /// </summary>
        public class ViewModel : INotifyPropertyChanged
        {
            public MsgCustomFilterBLL _msgCustomFilterBLL;
            private ObservableCollection<MsgCustomFilter> _datas;
            private bool _isWaiting;
            private string _waitMessage;
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public ViewModel()
            {
                _msgCustomFilterBLL = MsgCustomFilterBLL.Current();
                LoadDatas();
            }

            /// <summary>
            /// Assigns the BLL's current CustomFilter collection. The setter compares references,
            /// so if the same collection instance comes back, no Datas change is raised and the
            /// binding keeps the collection it already has.
            /// </summary>
            public void LoadDatas()
            {
                Datas = _msgCustomFilterBLL.CustomFilter;
            }

            #region Properties

            /// <summary>  
            /// 数据源
            /// </summary>  
            public ObservableCollection<MsgCustomFilter> Datas
            {
                get { return _datas; }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            /// <summary>  
            /// 正忙中...
            /// </summary>  
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>  
            /// 等待信息
            /// </summary>  
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            #endregion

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

            /// <summary>
            /// Only the filter's Id goes to the BLL, and its bool result is returned to the caller.
            /// Datas is not changed here.
            /// </summary>
            internal bool Delete(MsgCustomFilter filter)
            {
                return _msgCustomFilterBLL.DeleteFilterFile(filter.Id);
            }
        }

        #endregion
    }
}
