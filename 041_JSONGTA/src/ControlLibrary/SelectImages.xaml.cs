/*
 * Code-behind for a dialog where the user gathers image URIs for a shop, marks which ones get a
 * watermark, and hands the list back. Routed-command handlers read the ListBox selection through
 * GetSelectedItems and change the nested Item objects held in the nested ViewModel's Items
 * collection, which is also the window's DataContext. ShowSelectImages is the entry point: it
 * shows the window modally and then projects every Item into a URI and watermark-flag pair. New
 * items take their starting watermark flag from the shop's AutoWatermark setting, which is read
 * once when the view model is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SelectImages.xaml 的交互逻辑
    /// </summary>
    public partial class SelectImages : BaseWindow
    {
        /// <summary>
        /// The same object as the DataContext; the handlers use this field so they do not have to
        /// cast DataContext.
        /// </summary>
        SelectImages.ViewModel _viewModel;
        public SelectImages(OnlineShop currentShop)
        {
            InitializeComponent();

            this.DataContext = _viewModel = new ViewModel(currentShop);
        }

        private void AddImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IEnumerable<Uri> paths;
            bool executed;
            // A command parameter whose text is exactly "Online" opens the online picker. Any
            // other parameter, or none, opens local file selection.
            if (e.Parameter != null && e.Parameter.ToString() == "Online")
            {
                executed = SelectImageHelper.SelectOnlineImages(out paths, false);
            }
            else
            {
                executed = SelectImageHelper.SelectLocalImages(out paths, false, true, true);
            }
            // Items are added only when the picker reports that the user confirmed; otherwise
            // paths is ignored.
            if (executed)
            {
                _viewModel.AddItems(paths);
            }
        }

        private void AddWatermark_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WatermarkSetting.CheckIsSetting(this._viewModel.CurrentShop, this);

            // sign makes the online-image message appear at most once per command, however many
            // non-file items are selected, and those items keep their flag.
            bool sign = true;
            foreach (var item in GetSelectedItems().ToArray())
            {
                if (item.IsFile)
                    item.AddWatermark = true;
                else if (sign)
                {
                    sign = false;
                    MessageBoxHelper.ShowMessage(lang.OnlineImageNotAddWatermark);
                }
            }
        }

        private void AddWatermark_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when at least one selected item is not yet marked, online items included, so
            // the command can run only to show the online-image message.
            e.CanExecute = this.GetSelectedItems().FirstOrDefault(item => !item.AddWatermark) != null;
        }

        private void RemoveWatermark_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var item in GetSelectedItems().ToArray())
            {
                // Only file items are cleared; an online item keeps whatever flag it was added
                // with.
                if (item.IsFile)
                {
                    item.AddWatermark = false;
                }
            }
        }

        private void RemoveWatermark_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.GetSelectedItems().FirstOrDefault(item => item.AddWatermark) != null;
        }

        private void RemoveImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied first because removing an item from Items also drops it from
            // listBox.SelectedItems, which would change the collection during the loop.
            foreach (var item in GetSelectedItems().ToArray())
            {
                _viewModel.Items.Remove(item);
            }
        }

        private void RemoveImage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HasSelectedItems();
        }

        private void UploadImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ThreadProxy.Execute(this._viewModel.UpLoadImage, null, null);
        }
        private void UploadImage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled as soon as any image is in the list, whether or not it is selected.
            e.CanExecute = this._viewModel != null && this._viewModel.Items.Count > 0;
        }

        #region Public

        public static bool ShowSelectImages(
            DependencyObject owner,
            OnlineShop currentShop,
            out IEnumerable<KeyValuePair<Uri, bool>> items)
        {
            SelectImages uploadImages = new SelectImages(currentShop);
            uploadImages.Owner = Window.GetWindow(owner);
            // ShowDialog returns a nullable bool, so closing the window without setting
            // DialogResult counts as false.
            var executed = uploadImages.ShowDialog() == true;

            // items is built whatever the dialog result. Select is lazy, so the pairs are produced
            // from Items only when the caller enumerates them.
            items = uploadImages._viewModel.Items.Select(item => new KeyValuePair<Uri, bool>(item.UriSource, item.AddWatermark));
            uploadImages = null;
            return executed;
        }

        #endregion

        #region Private

        #region 方法

        private bool HasSelectedItems()
        {
            return listBox != null && listBox.SelectedItems.Count > 0;
        }
        private IEnumerable<Item> GetSelectedItems()
        {
            // Inside this class, Item means the nested SelectImages.Item, so OfType skips any
            // other objects in the selection. An empty sequence is returned when listBox is not
            // set.
            if (listBox != null)
                return listBox.SelectedItems.OfType<Item>();
            return new Item[0];
        }

        #endregion

        #endregion

        /// <summary>
        /// 视图模型
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            #region Field

            /// <summary>
            /// Copied once from the shop's watermark settings in the constructor; later changes to
            /// those settings do not reach this view model.
            /// </summary>
            bool _autoWatermark;

            #endregion

            #region 属性

            public OnlineShop CurrentShop { get; private set; }

            #region 等待操作

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            bool _isWaiting = false;
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    // Raises PropertyChanged only when the value actually changes.
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            string _waitMessage;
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

            public System.Collections.ObjectModel.ObservableCollection<Item> Items { get; private set; }

            #endregion

            #region 构造函数

            public ViewModel(OnlineShop currentShop)
            {
                this.CurrentShop = currentShop;
                _autoWatermark = ImageWaterMark.EnsureInstance(this.CurrentShop).AutoWatermark;
                this.Items = new System.Collections.ObjectModel.ObservableCollection<Item>();
            }

            #endregion

            #region 方法

            internal void AddItems(IEnumerable<Uri> imgs)
            {
                foreach (var img in imgs)
                {
                    // Every new item starts with the shop's auto-watermark flag, whether it is a
                    // file or online.
                    this.Items.Add(new Item(img, _autoWatermark));
                }
            }

            internal void UpLoadImage()
            {
                this.IsWaiting = true;
                this.WaitMessage = "sdfsfs";

                System.Threading.Thread.Sleep(10000);
                this.WaitMessage = string.Empty;
                this.IsWaiting = false;
            }

            #endregion
        }

        /// <summary>
        /// One listed image: its URI, display name, whether it is a local file, and a watermark
        /// flag that raises PropertyChanged when it changes.
        /// </summary>
        public class Item : INotifyPropertyChanged
        {
            bool _addWatermark;

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            public Uri UriSource { get; private set; }

            public bool AddWatermark
            {
                get { return _addWatermark; }
                set
                {
                    if (_addWatermark != value)
                    {
                        _addWatermark = value;
                        this.OnPropertyChanged("AddWatermark");
                    }
                }
            }

            public string Name { get; private set; }

            public bool IsFile { get; private set; }

            public Item(Uri uriSource, bool addWatermark)
            {
                this.UriSource = uriSource;
                // IsFile is the flag the watermark commands test; it is true for file: URIs such
                // as a local path.
                this.IsFile = this.UriSource.IsFile;
                if (uriSource.Segments.Length != 0)
                    this.Name = uriSource.Segments.Last();

                // Assigned through the property, but nothing can have subscribed yet, so no
                // listener sees this first change.
                this.AddWatermark = addWatermark;
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool and only true selects all, so an indeterminate box
            // clears the selection.
            if (((CheckBox)sender).IsChecked == true)
                this.listBox.SelectAll();
            else
                this.listBox.UnselectAll();
        }
    }
}
