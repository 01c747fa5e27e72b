/*
 * Pages a bound ItemsSource for display. Total, PageSize and CurrentPageIndex feed PageCount, and
 * the current page's slice of the source is published as the DisplayItems collection for the XAML
 * to show. Property-changed callbacks chain into each other: a new source sets Total, Total
 * recomputes PageCount, and a change to PageCount or CurrentPageIndex clamps the index and
 * rebuilds the row of page links in pagingButton. Change events from an observable source update
 * DisplayItems in place when the change falls inside the current page window, which _startIndex
 * and _endIndex track. Clicking a page link or the go button sets CurrentPageIndex, which runs the
 * same clamp-and-refresh path.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Linq;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// PagingControl.xaml 的交互逻辑
    /// </summary>
    public partial class PagingControl : UserControl
    {
        /// <summary>
        /// Window of source positions shown on the current page, with the start included and the
        /// end excluded. It is set whenever CreateDisplayItemsSource is enumerated, and
        /// ItemsSource_CollectionChanged reads it to decide whether a change touches the page. The
        /// initial end of 20 matches page 1 at the default page size.
        /// </summary>
        private int _startIndex;
        private int _endIndex = 20;

        /// <summary>
        /// The link row is not built here; it first appears when a PageCount or CurrentPageIndex
        /// callback runs.
        /// </summary>
        public PagingControl()
        {
            this.InitializeComponent();

        }




        //----------------------------------依赖属性，事件
        #region 依赖属性
        //记录数属性
        public static readonly DependencyProperty TotalProperty =
            DependencyProperty.Register("Total", typeof(int), typeof(PagingControl),
            new PropertyMetadata(0, OnTotalChanged));

        public int Total
        {
            get { return (int)GetValue(TotalProperty); }
            set { SetValue(TotalProperty, value); }
        }

        private static void OnTotalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PagingControl)d).OnTotalChanged((int)e.OldValue, (int)e.NewValue);
        }


        /// <summary>
        /// Dependency-property callbacks run only when the value actually changes, so setting the
        /// same Total again does not recompute the page count.
        /// </summary>
        private void OnTotalChanged(int oldValue, int newValue)
        {
            // Writing PageCount may in turn move CurrentPageIndex through OnPageCountChanged.
            this.SetValue(PageCountProperty, this.CalcPageCount());
        }

        //计算页数
        private int CalcPageCount()
        {
            int pageSize = this.PageSize;
            int total = this.Total;
            // At least one page is reported whenever the total fits in one page, including zero
            // records; a total of 0 at size 20 gives 1.
            if (total <= pageSize) return 1;

            // Ceiling division: 45 records at 20 per page give 45/20 = 2 with remainder 5, so 3
            // pages.
            int count = total / pageSize;
            if (total % pageSize > 0)
            {
                count += 1;
            }
            return count;
        }


        //当前页数属性
        public static readonly DependencyProperty CurrentPageIndexProperty =
            DependencyProperty.Register("CurrentPageIndex", typeof(int), typeof(PagingControl),
            new UIPropertyMetadata(1, _onCurrentPageIndexChanged));

        public int CurrentPageIndex
        {
            get { return (int)GetValue(CurrentPageIndexProperty); }
            set { SetValue(CurrentPageIndexProperty, value); }
        }

        private static void _onCurrentPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PagingControl)d).OnCurrentPageIndexChanged((int)e.OldValue, (int)e.NewValue);
        }





        /// <summary>
        /// An out-of-range value is corrected by assigning CurrentPageIndex again, which re-enters
        /// this method with the clamped value. That nested call takes the last branch and builds
        /// the links, so the outer call only refreshes the items.
        /// </summary>
        protected virtual void OnCurrentPageIndexChanged(int oldValue, int newValue)
        {
            if (newValue < 1)
            {
                this.CurrentPageIndex = 1;
            }
            else if (newValue > this.PageCount)
            {
                // With no pages yet, index 1 is used rather than 0.
                if (this.PageCount > 0)
                {
                    this.CurrentPageIndex = this.PageCount;
                }
                else
                {
                    this.CurrentPageIndex = 1;
                }
            }
            else
            {
                this.CreatePagingButton();
            }

            // Runs on every call, including the clamping ones, so the page slice always follows
            // the final index.
            this.OnDisplayItemsChanged();


        }



        //每页显示数属性
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(PagingControl),
            new UIPropertyMetadata(20, _onPageSizeChanged));

        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        private static void _onPageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PagingControl)d).OnPageSizeChanged((int)e.OldValue, (int)e.NewValue);

        }


        protected virtual void OnPageSizeChanged(int oldValue, int newValue)
        {

            // Page size changes both the number of pages and the slice; 45 records going from 20
            // to 10 per page raise PageCount from 3 to 5.
            this.SetValue(PageCountProperty, this.CalcPageCount());


            this.OnDisplayItemsChanged();
        }






        //总页数属性
        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(PagingControl)
            , new UIPropertyMetadata(0, _onPageCountChanged));

        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }

        private static void _onPageCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PagingControl)d).OnPageCountChanged((int)e.OldValue, (int)e.NewValue);
        }


        protected virtual void OnPageCountChanged(int oldValue, int newValue)
        {
            // If the page count drops below the current index, moving to the last page fires the
            // current-index callback, which rebuilds both the links and the items. Otherwise only
            // the link row needs rebuilding.
            if (newValue < this.CurrentPageIndex)
            {
                this.CurrentPageIndex = this.PageCount;
            }
            else
            {
                this.CreatePagingButton();
            }

        }





        //记录集
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(PagingControl),
            new UIPropertyMetadata(null, OnItemsSourceChanged));


        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }



        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PagingControl)d).OnItemsSourceChanged(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
        }


        /// <summary>
        /// Detaches from the old source's change notifications and attaches to the new one, so only
        /// the current source drives incremental updates.
        /// </summary>
        protected void OnItemsSourceChanged(IEnumerable oldVaue, IEnumerable newValue)
        {
            if (oldVaue is System.Collections.Specialized.INotifyCollectionChanged)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)oldVaue).CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.ItemsSource_CollectionChanged);
            }


            // The page slice is rebuilt from the new source before Total is recounted, using the
            // page index already in place.
            OnDisplayItemsChanged();

            if (newValue is System.Collections.Specialized.INotifyCollectionChanged)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)newValue).CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.ItemsSource_CollectionChanged);
            }

            int total = 0;
            // Counts by full enumeration because IEnumerable exposes no count; a null source gives
            // 0.
            if (newValue != null)
            {
                foreach (var item in newValue)
                {
                    total++;
                }
            }

            this.SetValue(PagingControl.TotalProperty, total);

        }

        /// <summary>
        /// Keeps Total and the visible page in step with an observable source without regenerating
        /// the page for most changes. The new Total is written once at the end.
        /// </summary>
        private void ItemsSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            int total = this.Total;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    total += e.NewItems.Count;

                    // Only insertions that land inside the current window touch DisplayItems. On
                    // page 2 at size 20 the window is 20 to 39, so an item added at source index
                    // 25 goes to display position 5.
                    if (e.NewStartingIndex >= _startIndex && e.NewStartingIndex < _endIndex)
                    {
                        foreach (var item in e.NewItems)
                        {
                            this.DisplayItems.Insert(e.NewStartingIndex - _startIndex, item);
                        }

                        //remove oversize item;
                        int pageSize = this.PageSize;
                        // The insert can push the page past PageSize, so trailing items are
                        // dropped; in the example, the 21-item page loses its last item.
                        while (this.DisplayItems.Count > pageSize)
                        {
                            this.DisplayItems.RemoveAt(pageSize);
                        }
                    }

                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                // For a Move, NewItems and OldItems have the same count, so Total is unchanged;
                // for a Remove, NewItems is null and only OldItems is subtracted.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    if (e.NewItems != null)
                    {
                        total += e.NewItems.Count;
                    }
                    total -= e.OldItems.Count;

                    // Acts if either the old or the new position lies inside the window.
                    if ((e.OldStartingIndex >= _startIndex && e.OldStartingIndex < _endIndex) || (e.NewStartingIndex >= _startIndex && e.NewStartingIndex < _endIndex))
                    {
                        foreach (var item in e.OldItems)
                        {
                            this.DisplayItems.Remove(item);
                        }

                        // After the old items are removed, the fresh slice is merged in. Items
                        // past the end are appended, a mismatch at a position gets the expected
                        // item inserted there, and the loop below trims anything beyond the slice
                        // length.
                        IEnumerable dis = this.CreateDisplayItemsSource();
                        int i = 0;
                        foreach (var item in dis)
                        {
                            if (i >= this.DisplayItems.Count)
                            {
                                this.DisplayItems.Add(item);
                            }
                            else if (item != this.DisplayItems[i])
                            {
                                this.DisplayItems.Insert(i, item);
                            }
                            i++;
                        }

                        //remove 
                        while (this.DisplayItems.Count > i)
                        {
                            this.DisplayItems.RemoveAt(i);
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // Only the first replaced item is handled, located by IndexOf; if it is not on
                    // the current page, DisplayItems is left as it is.
                    int index = this.DisplayItems.IndexOf(e.OldItems[0]);
                    if (index >= 0)
                    {
                        this.DisplayItems[index] = e.NewItems[0];
                    }

                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // A reset carries no item lists, so the count is rebuilt by enumerating the
                    // source and the whole page is regenerated.
                    total = 0;
                    foreach (var item in this.ItemsSource)
                    {
                        total++;
                    }

                    this.OnDisplayItemsChanged();

                    break;
                default:
                    break;
            }



            // Fires OnTotalChanged when the count differs, which may change PageCount and the
            // current index.
            this.SetValue(PagingControl.TotalProperty, total);
        }




        //展示记录集合
        public static readonly DependencyProperty DisplayItemsProperty =
            DependencyProperty.Register("DisplayItems", typeof(ObservableCollection<object>), typeof(PagingControl),
            new UIPropertyMetadata(null));

        public ObservableCollection<object> DisplayItems
        {
            get { return (ObservableCollection<object>)GetValue(DisplayItemsProperty); }
            set { SetValue(DisplayItemsProperty, value); }
        }



        protected void OnDisplayItemsChanged()
        {
            // Replaces DisplayItems with a new collection rather than editing it. The constructor
            // enumerates the iterator at once, which also updates the window fields.
            this.SetValue(PagingControl.DisplayItemsProperty, new ObservableCollection<object>(this.CreateDisplayItemsSource().OfType<object>()));
        }



        /// <summary>
        /// Iterator method: nothing here, including the window update, runs until the result is
        /// enumerated. For page 3 at size 20 the window is 40 to 60, so items 40 through 59 are
        /// yielded; earlier items are skipped and reading stops at the end index.
        /// </summary>
        private IEnumerable CreateDisplayItemsSource()
        {
            this._endIndex = this.CurrentPageIndex * this.PageSize;
            this._startIndex = this._endIndex - this.PageSize;
            if (this.ItemsSource != null)
            {
                int i = 0;
                foreach (var item in this.ItemsSource)
                {
                    if (i < this._startIndex)
                    {
                        i++;
                        continue;
                    }

                    if (i >= this._endIndex)
                    {
                        break;
                    }

                    i++;

                    yield return item;
                }
            }
        }



        /// <summary>
        /// Rebuilds the link row from scratch: previous, up to three leading numbers, up to two
        /// trailing numbers, the last page, then next. With 10 pages on page 5 it reads 上一页 1 ... 3
        /// 4 5 6 7 ... 10 下一页; on page 2 of 4 it reads 上一页 1 2 3 4 下一页.
        /// </summary>
        private void CreatePagingButton()
        {
            pagingButton.Inlines.Clear();

            AddPagingButton(this.CurrentPageIndex - 1, "上一页", isFirst: true);

            // Beyond page 3 the start collapses to page 1, an ellipsis, and the current page with
            // its two predecessors.
            if (this.CurrentPageIndex > 3)
            {
                AddPagingButton(1);
                pagingButton.Inlines.Add(new Run(" ..."));

                AddPagingButton(this.CurrentPageIndex - 2);
                AddPagingButton(this.CurrentPageIndex - 1);
                AddPagingButton(this.CurrentPageIndex);
            }
            else
            {
                int min = Math.Min(3, this.PageCount);
                for (int i = 1; i < min + 1; i++)
                {
                    AddPagingButton(i);
                }
            }

            // i0 is the last number already shown: the current page, or 3 when the leading block
            // listed pages 1 to 3.
            int i0 = Math.Max(this.CurrentPageIndex, 3);
            if (this.PageCount - i0 > 2)
            {
                AddPagingButton(i0 + 1);
                AddPagingButton(i0 + 2);
                pagingButton.Inlines.Add(new Run(" ..."));

                AddPagingButton(this.PageCount);
            }
            else
            {
                // Otherwise every remaining page after i0 is listed up to PageCount.
                int max = Math.Max(i0, 3);
                for (int i = max; i < this.PageCount; i++)
                {
                    AddPagingButton(i + 1);
                }
            }


            AddPagingButton(this.CurrentPageIndex + 1, "下一页");
        }

        /// <summary>
        /// The current page is shown as red text with no link. Every other entry becomes a
        /// Hyperlink that carries its target page in Tag and is disabled when that target is
        /// outside 1..PageCount, so 上一页 on page 1 and 下一页 on the last page cannot be clicked.
        /// </summary>
        private void AddPagingButton(int pageIndex, string displayText, bool isFirst = false)
        {
            // Entries are separated by a leading space, except for the first.
            if (!isFirst)
            {
                pagingButton.Inlines.Add(new Run(" "));
            }

            if (pageIndex == this.CurrentPageIndex)
            {
                pagingButton.Inlines.Add(new Run(displayText) { Foreground = Brushes.Red });
            }
            else
            {
                Hyperlink link = new Hyperlink(new Run(displayText));
                link.Click += new RoutedEventHandler(GoPage_Click);
                link.Tag = pageIndex;
                link.IsEnabled = pageIndex > 0 && pageIndex <= this.PageCount;
                pagingButton.Inlines.Add(link);
            }
        }

        private void AddPagingButton(int pageIndex, bool isFirst = false)
        {
            this.AddPagingButton(pageIndex, pageIndex.ToString(), isFirst);
        }

        private void GoPage_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink sd = sender as Hyperlink;

            if (sd.Tag is int)
            {
                // Setting CurrentPageIndex runs the clamp-and-refresh callback.
                this.CurrentPageIndex = (int)sd.Tag;
            }
        }

        private void Go_Click(object sender, RoutedEventArgs e)
        {
            int pageIndex = 0;

            if (int.TryParse(txtPageIndex.Text, out pageIndex))
            {
                // The index is clamped by its callback before the text is rewritten, so typing 99
                // with 5 pages leaves 5 in the box.
                this.CurrentPageIndex = pageIndex;
                txtPageIndex.Text = CurrentPageIndex.ToString();
            }
            else
            {
                // Non-numeric input is selected and focused for correction.
                txtPageIndex.SelectAll();
                txtPageIndex.Focus();
            }
        }
        #endregion






    }
}
