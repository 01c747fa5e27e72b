/*
 * A WPF dialog that lists the marks of one MarkType from the shared MarkBLL instance and lets the
 * user add, edit, delete, hide or show, and refresh them. Add and edit place a new or cloned
 * MemberMark into the content panel. Save checks that mark's Error, then runs SaveAndUpdate
 * through ThreadProxy. The callback hides the panel and calls InitLoad to rebuild the filtered
 * list. IsWaiting and WaitMessage are raised around each background call and reset in its
 * callback. For exception marks, a checkbox shows the inverse of the OrderExceptionPrefixMark
 * setting.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// MarkView.xaml 的交互逻辑
    /// </summary>
    public partial class MarkView : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// The mark being edited, assigned by BeginEidt and read by Save_Click.
        /// </summary>
        MemberMark _item;
        public MarkBLL _bll;
        /// <summary>
        /// Fixed at construction; it decides the title, the list filter and the MType given to new
        /// marks.
        /// </summary>
        MarkType _markType;
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        bool _isWaiting;
        string _waitMessage;

        public MarkView(MarkType markType)
        {
            InitializeComponent();
            _bll = MarkBLL.Instance;
            _markType = markType;
            // InitLoad reads _bll and _markType, so both must be assigned before this call.
            InitLoad();
        }

        //初始化
        void InitLoad()
        {
            // Each branch filters the same _bll.Items; any other MarkType leaves the title and
            // list unchanged.
            if (_markType == MarkType.ProductMark)
            {
                this.Title = "配置产品标记";
                // The product mark whose SeqId is 8 is left out of the list.
                listView.ItemsSource = this._bll.Items.Where(m => m.MType == MarkType.ProductMark && m.SeqId != 8);
            }
            else if (_markType == MarkType.Exception)
            {
                this.Title = "配置订单异常标记";
                listView.ItemsSource = this._bll.Items.Where(m => m.MType == MarkType.Exception);
                this.MarkException.Visibility = System.Windows.Visibility.Visible;
                SettingBLL.CreateInstance().GetSetting(SettingKeys.OrderExceptionPrefixMark);
                // The checkbox is checked when the stored setting is false or, per the false
                // fallback passed to ToBoolean, when it cannot be read as a boolean.
                this.MarkException.IsChecked = !SettingBLL.CreateInstance().GetSetting(SettingKeys.OrderExceptionPrefixMark).ToBoolean(false);
            }
            else if (_markType == MarkType.Normal)
            {
                this.Title = "配置订单标记";
                // Only Normal marks whose IsCancel is true are listed.
                listView.ItemsSource = this._bll.Items.Where(m => m.MType == MarkType.Normal && m.IsCancel == true);
            }
        }

        /// <summary>
        /// 属性变化事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check keeps raising the event from failing when nothing has subscribed.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// 是否正在等待
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // The equality guard raises a notification only on a real change.
                if (this._isWaiting != value)
                {
                    _isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// 等待讯息提示
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }
        /// <summary>
        /// 添加按钮单击事件
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            BeginEidt(null);
        }

        /// <summary>
        /// A null item means a new mark of the current type with IsShow true. Otherwise the object
        /// from Clone(false) is edited instead of the listed row, and IsShow is copied over
        /// separately.
        /// </summary>
        void BeginEidt(MemberMark item)
        {
            if (item == null)
            {
                _item = new MemberMark();
                _item.MType = _markType;
                _item.IsShow = true;

            }
            else
            {
                _item = item.Clone(false);
                _item.IsShow = item.IsShow;
            }
            this.content.Content = _item;
            this.content.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the panel; _item stays as it is until the next BeginEidt replaces it.
            this.content.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 保存按钮单击事件
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // A non-blank Error blocks the save and is shown to the user instead.
            var error = _item.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                try
                {
                    this.IsWaiting = true;
                    this.WaitMessage = "正在操作...";
                    // Failures inside SaveAndUpdate reach DefaultCallBack through result.HasError;
                    // the catch blocks handle exceptions thrown by this call itself.
                    ThreadProxy.Execute(this._bll.SaveAndUpdate, _item, DefaultCallBack);
                }
                catch (UniqueException ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        /// <summary>
        /// 保存按钮默认回调方法
        /// </summary>
        void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // The waiting state is cleared before branching, so it resets on both the error and
            // success paths.
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // On success the panel closes and the list is rebuilt. On error the panel stays open,
            // so the user can correct the mark and save again.
            this.content.Visibility = System.Windows.Visibility.Hidden;
            InitLoad();
        }



        /// <summary>
        /// 项编辑
        /// </summary>
        private void EditItem_Click(object sender, RoutedEventArgs e)
        {
            // The clicked Hyperlink's Tag carries the row's MemberMark; system marks cannot be
            // edited.
            MemberMark item = (MemberMark)((Hyperlink)sender).Tag;
            if (!item.IsSystem)
                this.BeginEidt(item);
            else
                MessageBoxHelper.ShowMessage(lang.SystemMarkNotEdit);
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            MemberMark item = (MemberMark)((Hyperlink)sender).Tag;
            if (!item.IsSystem)
            {
                // The delete runs only when Confirm returns true; a false or null answer cancels
                // it.
                if (MessageBoxHelper.Confirm(lang.ConfirmDeleteMark) == true)
                {
                    this.IsWaiting = true;
                    this.WaitMessage = "请稍后...";
                    ThreadProxy.Execute(this._bll.Delete, item, DeleteDefaultCallBack);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.SystemMarkNotDelete);
            }
        }

        void DeleteDefaultCallBack(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // Success requires the result to be exactly true. For example, a null, false or
            // non-bool result shows the failure message and leaves the list unchanged.
            bool? ret = result.Result as bool?;
            if (ret != true)
            {
                MessageBoxHelper.ShowMessage("删除失败");
                return;
            }
            this.InitLoad();
        }

        /// <summary>
        /// The order marks' manager (the tracking windows' mark menu names no type).
        /// </summary>
        public static bool ShowDialog(Window owner)
        {
            return ShowDialog(owner, MarkType.Normal);
        }

        /// <summary>
        /// Comparing with true maps a null or false dialog result to false.
        /// </summary>
        public static bool ShowDialog(Window owner, MarkType markType)
        {
            MarkView frm = new MarkView(markType);
            frm.Owner = owner;
            bool? ret = frm.ShowDialog();
            return ret == true;
        }

        //刷新
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            IsWaiting = true;
            this.WaitMessage = "正在刷新数据...";
            // RefreshMark's result is expected to be a List<MemberMark>, which the callback casts.
            ThreadProxy.Execute(_bll.RefreshMark, RefreshCallbackMethod);
        }
        private void RefreshCallbackMethod(ThreadProxyCallbackResult e)
        {
            this.IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }
            var list = e.Result as List<MemberMark>;

            // The shared Items collection is replaced, and InitLoad then filters the new
            // collection for this window's type.
            this._bll.Items = new ObservableCollection<MemberMark>(list);
            this.InitLoad();
        }

        private void IsShow_Click(object sender, RoutedEventArgs e)
        {
            // This handler reads the mark from CommandParameter, not Tag, and calls SetIsShow
            // directly on the UI thread.
            MemberMark mm = ((Hyperlink)sender).CommandParameter as MemberMark;
            this._bll.SetIsShow(mm);
        }
  

        private void MarkException_Checked(object sender, RoutedEventArgs e)
        {
            // Stores the negation of the checkbox, matching the inversion InitLoad applies when it
            // reads the setting back.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.OrderExceptionPrefixMark, (!this.MarkException.IsChecked).ToString());
        }
    }
}
