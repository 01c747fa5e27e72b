/*
 * Lays out items in a grid of fixed-size slots and creates containers only for the rows in view.
 * Scroll units are rows and columns rather than pixels. CalculateScrollInfo derives the column
 * count and the viewport height from the available size. MeasureOverride clamps the vertical
 * offset, removes containers outside the visible index range and generates the missing ones.
 * ArrangeOverride places the realized children row by row, shifted up by the fractional part of
 * the offset. Offsets set through the IScrollInfo members are clamped and start a new measure
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.Controls
{
    public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        UIElementCollection _children;
        ItemsControl _itemsControl;
        IItemContainerGenerator _generator;
        Dictionary<UIElement, Rect> _viewChilds;
        /// <summary>
        /// MeasureOverride stores the clamped vertical offset here and ArrangeOverride reads it, so
        /// an arrange relies on the preceding measure.
        /// </summary>
        double actualVerticalOffset;
        #region ItemWidth Dependency Property

        /// <summary>
        /// Slot width in pixels, default 135; changing it or ItemHeight rebuilds ChildSlotSize.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
            "ItemWidth",
            typeof (int),
            typeof (VirtualizingWrapPanel),
            new UIPropertyMetadata(135, OnItemSizeChanged));

        /// <summary>
        /// Slot size used when arranging children; OnItemSizeChanged replaces it whenever ItemWidth
        /// or ItemHeight changes.
        /// </summary>
        private Size _childSlotSize = new Size(100, 120);

        public Size ChildSlotSize
        {
            get { return _childSlotSize; }
            private set { _childSlotSize = value; }
        }

        private static void OnItemSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var v = (VirtualizingWrapPanel) o;
            v.ChildSlotSize = new Size(v.ItemWidth, v.ItemHeight);
        }

        public int ItemWidth
        {
            get { return (int) GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }
        #endregion

        #region ItemHeight Dependency Property

        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(
            "ItemHeight",
            typeof (int),
            typeof (VirtualizingWrapPanel),
            new UIPropertyMetadata(135, OnItemSizeChanged));

        public int ItemHeight
        {
            get { return (int) GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }
        #endregion

        #region Override methods

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Get a reference to the ItemsControl.
            _itemsControl = ItemsControl.GetItemsOwner(this);

            // Store a reference to the Children collection.
            _children = InternalChildren;

            // Store a reference to the generator.
            _generator = ItemContainerGenerator;

            _viewChilds = new Dictionary<UIElement, Rect>();
        }

        /// <summary>
        /// With a 400 by 300 area, 135-pixel items and 7 items, there are 2 columns, 2.22 visible
        /// rows and 4 rows of extent. At offset 1.5 the start row 1 gives index 2, and the end row
        /// 3.72 rounds up to 4, giving 8 capped to 7, so items 2 to 6 are realized.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Determine the total number of items.
            var count = _itemsControl.Items.Count;
            CalculateScrollInfo(count, availableSize);

            actualVerticalOffset = GetActualVerticalOffset();
            // Calculate the visible range of items.
            var start = GetItemIndex(actualVerticalOffset);
            var end = Math.Min(GetItemIndex(actualVerticalOffset + ViewportHeight, false), count);

            // Realize/virtualize containers outside of range.
            CleanUpItems(start, end);

            // Get the generator position of the first visible data item.
            var startPos = _generator.GeneratorPositionFromIndex(start);

            // With allowStartAtRealizedItem true, the generator also returns items that already
            // have containers and reports them with newlyRealized false.
            using (_generator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                bool newlyRealized;
                // New containers are inserted by position until the first already-realized item is
                // met, and appended after that. This assumes the existing children form one
                // contiguous run.
                var isFirst = true;
                // Iterate over each item.
                for (var i = start; i < end; i++)
                {
                    var child = _generator.GenerateNext(out newlyRealized) as Control;
                    // Check whether the item was just added to the container.
                    if (newlyRealized)
                    {
                        // Determine where to insert the child, and insert it.
                        if (isFirst)
                        {
                            InsertInternalChild(i - start, child);
                        }
                        else
                        {
                            AddInternalChild(child);
                        }

                        // Notify the generator that the item has been added.
                        _generator.PrepareItemContainer(child);
                    }
                    else isFirst = false;
                }
            }
            // Returns the whole available size whatever the item count; the scroll extent is
            // reported separately through IScrollInfo.
            return availableSize;
        }

        /// <summary>
        /// Converts a row offset to the index of the first item in that row. A start rounds down,
        /// and an end with a fraction rounds up so a partly visible row is included: 1.5 gives row
        /// 1 as a start and row 2 as an end.
        /// </summary>
        private int GetItemIndex(double verticalOffset, bool isStart = true)
        {
            int val;
            if (isStart || verticalOffset % 1 == 0)
            {
                val = (int) verticalOffset;
            }
            else
            {
                val = (int) verticalOffset + 1;
            }
            var index = val*(int) ViewportWidth;

            return index;
        }

        /// <summary>
        /// Clamps VerticalOffset to the range 0 to ExtentHeight - ViewportHeight, and returns 0
        /// when all rows fit.
        /// </summary>
        private double GetActualVerticalOffset()
        {
            if (VerticalOffset < 0 || ExtentHeight < ViewportHeight)
            {
                return 0;
            }
            if (VerticalOffset > (ExtentHeight - ViewportHeight))
            {
                return ExtentHeight - ViewportHeight;
            }
            else
            {
                return VerticalOffset;
            }
        }

        /// <summary>
        /// ViewportWidth is the whole number of columns that fit, at least 1, while ViewportHeight
        /// keeps its fraction. The extent height is the item count divided by the column count,
        /// rounded up.
        /// </summary>
        private void CalculateScrollInfo(int itemCount, Size availableSize)
        {
            ViewportWidth = (int) availableSize.Width/ItemWidth;
            if (ViewportWidth == 0)
                ViewportWidth = 1;
            ViewportHeight = availableSize.Height/ItemHeight;

            _extentWidth = (int) ViewportWidth;
            _extentHeight = itemCount/_extentWidth;
            if (itemCount%_extentWidth > 0)
                _extentHeight++;

            // Asks the owning ScrollViewer to reread the extent, viewport and offsets.
            ScrollOwner.InvalidateScrollInfo();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // A child's slot comes from its position among the realized children, row i / columns
            // and column i % columns. All children are then shifted up by the fractional row, so
            // offset 1.5 with 135-pixel rows moves them up 67.5 pixels.
            var remind = actualVerticalOffset%1*ItemHeight;
            for (var i = 0; i < _children.Count; i++)
            {
                _children[i].Arrange(new Rect(new Point((i%_extentWidth)*ChildSlotSize.Width,
                    (i/_extentWidth)*ChildSlotSize.Height - remind), ChildSlotSize));
            }

            return finalSize;
        }

        #endregion

        /// <summary>
        /// Walks the children backwards so a removal does not shift the ones still to visit.
        /// Containers whose item is in range stay; others are removed from both the generator and
        /// the panel, and containers with no item index are removed from the panel only.
        /// </summary>
        private void CleanUpItems(int startIndex, int endIndex)
        {
            for (var i = _children.Count - 1; i >= 0; i--)
            {
                // Get the index of the item since we currently only have a child reference.
                var p = _itemsControl.ItemContainerGenerator.IndexFromContainer(_children[i]);
                if (p != -1)
                {
                    if (p >= startIndex && p < endIndex)
                        continue;

                    // Get the generator position of the child using the data item index.
                    var childGeneratorPos = _generator.GeneratorPositionFromIndex(p);

                    // Remove the item from the generator using the created generator position.
                    _generator.Remove(childGeneratorPos, 1);

                    // Remove the child from the ItemsHost.
                    RemoveInternalChildRange(i, 1);
                }
                else
                {
                    RemoveInternalChildRange(i, 1);
                }
            }
            GC.Collect();
        }

        #region IScrollInfo Members

        public bool CanHorizontallyScroll
        {
            get { return _canHorizontallyScroll; }
            set { _canHorizontallyScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return _canVerticallyScroll; }
            set { _canVerticallyScroll = value; }
        }

        public double ExtentHeight
        {
            get { return _extentHeight; }
            private set { _extentHeight = (int) value; }
        }

        public double ExtentWidth
        {
            get { return _extentWidth; }
            private set { _extentWidth = (int) value; }
        }

        public double HorizontalOffset
        {
            get { return _horizontalOffset; }
            private set
            {
                var newValue = value;
                // ExtentWidth and ViewportWidth are both set to the column count, so after a
                // measure this setter always clamps the offset to 0.
                if (newValue < 0 || _extentWidth <= ViewportWidth)
                {
                    newValue = 0;
                }
                else
                {
                    if (newValue > _extentWidth - ViewportWidth)
                    {
                        newValue = _extentWidth - ViewportWidth;
                    }
                }

                if (newValue != _horizontalOffset)
                {
                    _horizontalOffset = newValue;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Moves one row down, and the offset setter clamps any overshoot: from 1.5 with a maximum
        /// of 1.78, the result is 1.78.
        /// </summary>
        public void LineDown()
        {
            if (VerticalOffset < _extentHeight - ViewportHeight)
            {
                VerticalOffset++;
                InvalidateMeasure();
            }
        }

        public void LineLeft()
        {
            if (HorizontalOffset > 0)
            {
                if (HorizontalOffset < _extentWidth - ViewportWidth)
                    HorizontalOffset = _extentWidth - ViewportWidth;
                HorizontalOffset--;
                InvalidateMeasure();
            }
        }

        public void LineRight()
        {
            if (HorizontalOffset < _extentWidth - ViewportWidth)
            {
                HorizontalOffset++;
                InvalidateMeasure();
            }
        }

        public void LineUp()
        {
            if (VerticalOffset > 0)
            {
                // An offset left above the maximum, for example after the extent shrank, is first
                // snapped to the maximum, so the step lands one row below it.
                if (VerticalOffset > _extentHeight - ViewportHeight)
                    VerticalOffset = _extentHeight - ViewportHeight;
                VerticalOffset--;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Does not scroll; the requested rectangle is returned unchanged.
        /// </summary>
        public Rect MakeVisible(System.Windows.Media.Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        /// <summary>
        /// Each wheel call moves one row or column, the same as the matching Line method.
        /// </summary>
        public void MouseWheelDown()
        {
            LineDown();
        }

        public void MouseWheelLeft()
        {
            LineLeft();
        }

        public void MouseWheelRight()
        {
            LineRight();
        }

        public void MouseWheelUp()
        {
            LineUp();
        }

        /// <summary>
        /// Page moves shift by a whole viewport of rows or columns, and the offset setters clamp
        /// the result.
        /// </summary>
        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + ViewportHeight);
        }

        public void PageLeft()
        {
            SetHorizontalOffset(HorizontalOffset - ViewportWidth);
        }

        public void PageRight()
        {
            SetHorizontalOffset(HorizontalOffset + ViewportWidth);
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - ViewportHeight);
        }

        public ScrollViewer ScrollOwner { get; set; }

        public void SetHorizontalOffset(double offset)
        {
            HorizontalOffset = offset;
            InvalidateMeasure();
        }

        public void SetVerticalOffset(double offset)
        {
            VerticalOffset = offset;
            InvalidateMeasure();
        }

        /// <summary>
        /// Offset in rows, clamped to 0 to ExtentHeight - ViewportHeight. Any change starts a new
        /// measure, which realizes the rows now in view.
        /// </summary>
        public double VerticalOffset
        {
            get { return _verticalOffset; }
            private set
            {
                var newValue = value;
                if (newValue < 0 || _extentHeight <= ViewportHeight)
                {
                    newValue = 0;
                }
                else
                {
                    if (newValue > _extentHeight - ViewportHeight)
                    {
                        newValue = _extentHeight - ViewportHeight;
                    }
                }

                if (newValue != _verticalOffset)
                {
                    _verticalOffset = newValue;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Rows that fit in the available height, possibly fractional, and whole columns that fit
        /// in the width; CalculateScrollInfo sets both.
        /// </summary>
        public double ViewportHeight { get; private set; }
        public double ViewportWidth { get; private set; }

        #endregion

        #region Privates
        bool _canHorizontallyScroll;
        private bool _canVerticallyScroll;
        private int _extentHeight;
        private int _extentWidth;
        private double _horizontalOffset;
        private double _verticalOffset;
        #endregion
    }
}
