/*
 * Shows similar goods in pages and lets the user add one to the collection box. SimilarGoods
 * creates a SimilarGoodsViewModel with the full goods array and a reference to itself. The view
 * model slices that array into pages of 36 in DisplayDatas, and scrolls the window's scroll viewer
 * back to the top on every page load. Clicking an item's border passes its Tag to Save, which
 * shows a waiting state while SaveAlibaba runs through ThreadProxy and then reports the outcome in
 * a message box.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using GTA.Collect.Model.Product;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.CaptureData.Views
{
    /// <summary>
    /// Interaction logic for SimilarGoods.xaml
    /// </summary>
    public partial class SimilarGoods : BaseWindow
    {
       SimilarGoodsViewModel viewModel;
        public SimilarGoods(Union1688Goods[] unions)
        {
            InitializeComponent();
            // InitializeComponent must run first, because the view model's constructor calls load,
            // which uses _scrollviewer.
            this.DataContext = viewModel = new SimilarGoodsViewModel(unions, this);
        }

        private void _Hand_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border own = sender as Border;

            // The clicked Border's Tag must hold the goods item it displays.
            viewModel.Save((Union1688Goods)own.Tag);
        }
    }


   internal class SimilarGoodsViewModel : INotifyPropertyChanged
    {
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
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private Union1688Goods[] _displayDatas;
        public Union1688Goods[] DisplayDatas
        {
            get
            { return _displayDatas; }
            set
            {
                if (_displayDatas != value)
                {
                    _displayDatas = value;
                    OnPropertyChanged("DisplayDatas");
                }
            }
        }

        private int _pageIndex = 1;
        /// <summary>
        /// One-based; setting a different page reloads DisplayDatas at once.
        /// </summary>
        public int PageIndex
        {
            get
            { return _pageIndex; }
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    OnPropertyChanged("PageIndex");
                    load();

                }
            }
        }

        private int PageSize = 36;

        private int _pageCount;
        public int PageCount
        {
            get
            { return _pageCount; }
            set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    OnPropertyChanged("PageCount");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get
            { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get
            { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private Union1688Goods[] unions;
        private SimilarGoods Own;

        public SimilarGoodsViewModel(Union1688Goods[] unions, SimilarGoods own)
        {
            this.unions = unions;
            this.Own = own;
            // Ceiling division: 80 goods give 80/36 = 2 plus 1 for the remaining 8, so 3 pages; no
            // goods give 0 pages.
            PageCount = unions.Count() / PageSize + (unions.Count() % PageSize > 0 ? 1 : 0);
            load();
        }

        public void load()
        {
            // Page 3 of 80 goods skips 72 and takes the last 8; a page beyond the end yields an
            // empty array.
            DisplayDatas = unions.Skip((PageIndex - 1) * PageSize).Take(PageSize).ToArray();
            Own._scrollviewer.ScrollToVerticalOffset(0);
        }

        public void Save(Union1688Goods data)
        {
            IsWaiting = true;
            WaitMessage = "正在加入采集箱....";
            // Maps the goods item onto a CollectionInfo for the Alibaba platform;
            // SaveCallbackMethod receives the result.
            ThreadProxy.Execute<CollectionInfo, bool>(CollectAPI.CreateInstance().SaveAlibaba, new CollectionInfo()
            {
                ProductId = data.OfferId.ToString(),
                Url = data.LongClickUrl,
                Image = data.ImgUrl,
                Title = data.Title,
                PlatFormType = PlatFormType.Alibaba

            }, SaveCallbackMethod);
        }

        private void SaveCallbackMethod(ThreadProxyCallbackResult obj)
        {
            // The waiting state is cleared before either message, on success or on error.
            IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("加入采集箱成功");
        }
    }
}
