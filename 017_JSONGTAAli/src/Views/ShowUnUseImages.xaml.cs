/*
 * A window lists one group's unreferenced images page by page and deletes the selected ones or all
 * of them in the background. DataModle keeps the full list in AllItems and the visible page in
 * Items; it rebuilds the page from CurrentPageIndex and PageSize. A deletion sets IsWaiting, runs
 * DelUnUseImages through ThreadProxy.Execute, and the callback then removes the deleted images
 * from AllItems, rebuilds the page and clears IsWaiting. While IsWaiting is true the window
 * refuses to close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ShowUnUseImages.xaml 的交互逻辑
    /// </summary>
    public partial class ShowUnUseImages
    {
        DataModle _dataModle;
        public ShowUnUseImages(ImageBLL imageBLL, AliImageGroup2 group, AliImage2[] unUseImages)
        {
            InitializeComponent();
            DataContext = _dataModle = new DataModle(imageBLL, group, unUseImages);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // IsWaiting is cleared only in the deletion callback, so closing stays blocked until
            // every image in the batch has been attempted.
            if (_dataModle.IsWaiting)
            {
                e.Cancel = true;
                MessageBoxHelper.ShowMessage("正在删除中，请稍后...");
            }

            base.OnClosing(e);
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; both null and false unselect everything.
            if (((System.Windows.Controls.CheckBox)sender).IsChecked == true)
            {
                listBox.SelectAll();
            }
            else
            {
                listBox.UnselectAll();
            }
        }

        private void DeleteSelect_Click(object sender, RoutedEventArgs e)
        {
            // Only selected AliImage2 items are taken, and their count is shown in the
            // confirmation.
            var items = listBox.GetSelectedItems<AliImage2>();
            if (items.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请先选中图片");
                return;
            }

            if (MessageBoxHelper.Confirm(string.Format("确定删除当前选中的<B>{0}</B>张未引用的图片（<Font Color='Red'>同时会删除速卖通后台，删除后<B>7日内</B>可以从速卖通后台<B>图片回收站</B>中还原</Font>）?", items.Length)))
            {
                _dataModle.DeleteSelect(items);
            }
        }

        private void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // The count covers AllItems, not just the visible page, so DeleteAll removes images on
            // every page.
            if (_dataModle.AllItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage("当前列表没有图片");
                return;
            }

            if (MessageBoxHelper.Confirm(string.Format("确定删除当前组<B>{0}</B>张未引用的图片（<Font Color='Red'>同时会删除速卖通后台，删除后<B>7日内</B>可以从速卖通后台<B>图片回收站</B>中还原</Font>）?", _dataModle.AllItems.Count)))
            {
                _dataModle.DeleteAll();
            }
        }
    }

    /// <summary>
    /// 数据模型
    /// </summary>
    public class DataModle : INotifyPropertyChanged
    {
        /// <summary>
        /// Because the event uses explicit accessors, the attribute applies to its backing field,
        /// keeping subscribers out of serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { this._propertyChanged += value; } remove { this._propertyChanged -= value; } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isWaiting;
        /// <summary>
        /// Like the other notifying setters here, it raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public bool IsWaiting { get { return _isWaiting; } set { if (_isWaiting != value) { _isWaiting = value; OnPropertyChanged("IsWaiting"); } } }

        private string _waitMessage;
        public string WaitMessage { get { return _waitMessage; } set { if (_waitMessage != value) { _waitMessage = value; OnPropertyChanged("WaitMessage"); } } }

        public string Title { get; private set; }
        public int PageSize { get; private set; }

        private int _currentPageIndex;
        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    OnPropertyChanged("CurrentPageIndex");
                    // Changing the page rebuilds Items at once; the constructor relies on this,
                    // since moving from the default 0 to 1 triggers the first fill.
                    RefreshDisplayItems();
                }
            }
        }

        public void RefreshDisplayItems()
        {
            // Page numbers start at 1: with PageSize 20 and page 3 this skips 40 and takes up to
            // 20 images. The last page can be shorter, and a page past the end gives an empty
            // array.
            this.Items = AllItems.Skip(this.PageSize * (this.CurrentPageIndex - 1)).Take(this.PageSize).Select(s => s).ToArray();
        }

        public ObservableCollection<AliImage2> AllItems { get; set; }

        private AliImage2[] items;
        public AliImage2[] Items { get { return items; } set { if (items != value) { items = value; OnPropertyChanged("Items"); } } }

        private readonly ImageBLL _imageBll;
        public DataModle(ImageBLL imageBll, AliImageGroup2 group, AliImage2[] unUseImages)
        {
            _imageBll = imageBll;
            if (group == null)
            {
                this.Title = "所有分组";
            }
            else
            {
                this.Title = group.GroupName;
            }
            // The array is copied into an observable collection, so later removals do not change
            // the caller's array; passing null throws ArgumentNullException.
            AllItems = new ObservableCollection<AliImage2>(unUseImages);
            PageSize = imageBll.PageSize;
            // PageSize is assigned before the page index so that the first rebuild already uses
            // the real page size.
            CurrentPageIndex = 1;
        }

        /// <summary>
        /// Images are deleted one at a time while WaitMessage shows 1-based progress such as 3/10.
        /// An image is returned only if DelUnUse reports true; an exception on one image is
        /// swallowed, that image counts as not deleted, and the loop continues.
        /// </summary>
        private AliImage2[] DelUnUseImages(AliImage2[] images)
        {
            List<AliImage2> results = new List<AliImage2>();
            for (int i = 0; i < images.Length; i++)
            {
                try
                {
                    WaitMessage = string.Format("正在删除第 {0}/{1} 张图片……", i + 1, images.Length);
                    if (_imageBll.DelUnUse(images[i]))
                    {
                        results.Add(images[i]);
                    }
                }
                catch { }
            }
            return results.ToArray();
        }

        /// <summary>
        /// IsWaiting is cleared before any other check, so the window can close again even after an
        /// error.
        /// </summary>
        private void DelUnUseImagesCallback(ThreadProxyCallbackResult obj)
        {
            this.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The result holds only the images actually deleted, and each is removed from AllItems
            // before the current page is rebuilt; CurrentPageIndex is left unchanged.
            var results = obj.Result as AliImage2[];
            if (results.Length > 0)
            {
                foreach (var item in results)
                {
                    AllItems.Remove(item);
                }
                RefreshDisplayItems();
                MessageBoxHelper.ShowMessage(string.Format("成功删除了 {0} 张图片", results.Length));
            }
            else
            {
                MessageBoxHelper.ShowMessage(string.Format("无法删除任何图片，请关闭当初窗体后重新打开", results.Length));
            }
        }

        internal void DeleteSelect(AliImage2[] images)
        {
            this.IsWaiting = true;
            ThreadProxy.Execute(DelUnUseImages, images, DelUnUseImagesCallback);
        }

        internal void DeleteAll()
        {
            this.IsWaiting = true;
            // A snapshot array of AllItems is passed, so removals in the callback never change the
            // sequence being deleted.
            ThreadProxy.Execute(DelUnUseImages, AllItems.ToArray(), DelUnUseImagesCallback);
        }
    }
}
