/*
 * Extends ListBox so that its multi-selection can be bound as a list through SelectedDatas.
 * Changes are mirrored in both directions: a new SelectedDatas value replaces SelectedItems, and
 * each selection change rebuilds SelectedDatas as a new ArrayList. The shared _isInternalChange
 * flag keeps each side from echoing back into the other. IsSortSelected chooses whether the
 * rebuilt list follows item order or the order held in SelectedItems.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 一个支持数据绑定多选的列表控件
    /// </summary>
    public class MultiListBox : ListBox
    {
        #region 构造函数
        static MultiListBox()
        {
            // Registers this type's default style key and makes Extended selection and tab stop
            // the defaults, so multi-select works without extra setup.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiListBox), new FrameworkPropertyMetadata(typeof(MultiListBox)));
            SelectionModeProperty.OverrideMetadata(typeof(MultiListBox), new FrameworkPropertyMetadata(SelectionMode.Extended));
            IsTabStopProperty.OverrideMetadata(typeof(MultiListBox), new FrameworkPropertyMetadata(true));
        }
        #endregion

        #region 依赖属性
        /// <summary>
        /// Bindable selection list; values assigned from outside are pushed into SelectedItems by
        /// OnSelectedDatasChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedDatasProperty =
            DependencyProperty.Register("SelectedDatas", typeof(IList), typeof(MultiListBox), new PropertyMetadata(null, OnSelectedDatasChanged));
        #endregion

        #region 依赖属性相关属性
        public IList SelectedDatas
        {
            get { return (IList)GetValue(SelectedDatasProperty); }
            set { SetValue(SelectedDatasProperty, value); }
        }
        private static void OnSelectedDatasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiListBox)d).OnSelectedDatasChanged((IList)e.OldValue, (IList)e.NewValue);
        }

        /// <summary>
        /// 选中以列表形式展示
        /// </summary>
        public static readonly DependencyProperty IsSortSelectedProperty =
            DependencyProperty.Register("IsSortSelected", typeof(bool), typeof(MultiListBox), new PropertyMetadata(false, OnSelectedSortWayChanged));

        #endregion
        
        /// <summary>
        /// 选中以列表形式展示
        /// true: 排序展示
        /// false: 只要选中就展示
        /// </summary>
        public bool IsSortSelected {
            get {
                return (bool)GetValue(IsSortSelectedProperty);
            }
            set {
                SetValue(IsSortSelectedProperty, value);
            }
        }

        /// <summary>
        /// Switching the order mode rebuilds SelectedDatas at once, so the bound list matches the
        /// new order.
        /// </summary>
        private static void OnSelectedSortWayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiListBox)d).RefreshSelectedDatas();
        }

        #region 成员变量
        /// <summary>
        /// True while one side is being updated from the other; while it is set, both
        /// OnSelectedDatasChanged and RefreshSelectedDatas return without doing anything, which
        /// breaks the SelectedItems to SelectedDatas to SelectedItems loop.
        /// </summary>
        protected bool _isInternalChange;
        #endregion

        #region 受保护的方法

        protected virtual void OnSelectedDatasChanged(IList oldValue, IList newValue)
        {
            if (!_isInternalChange)
            {
                _isInternalChange = true;
                // Clearing and adding here raise selection changes, and their refresh is skipped
                // because the flag is set.
                SelectedItems.Clear();
                if (newValue != null)
                {
                    foreach (object item in newValue)
                    {
                        SelectedItems.Add(item);
                    }
                }
                _isInternalChange = false;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RefreshSelectedDatas();
        }
        #endregion

        #region 私有方法

        protected void RefreshSelectedDatas()
        {
            if (!_isInternalChange)
            {
                _isInternalChange = true;
                if (SelectedItems?.Count > 0)
                {
                    ArrayList list;

                    // Item order: with items A, B and C, and C then A selected, the list becomes
                    // [A, C]; otherwise it copies SelectedItems in the order it holds them.
                    if (IsSortSelected)
                    {
                        list = new ArrayList();

                        foreach (var item in this.Items)
                        {
                            if (SelectedItems.Contains(item))
                            {
                                list.Add(item);
                            }
                        }
                    }
                    else
                    {
                        list = new ArrayList(SelectedItems);
                    }
                    // SetCurrentValue updates the value without replacing a binding on the
                    // property; a new list is built each time, so the reference always changes and
                    // a change notification is raised.
                    SetCurrentValue(SelectedDatasProperty, list);
                }
                else
                {
                    // No selection yields null rather than an empty list.
                    SetCurrentValue(SelectedDatasProperty, null);
                }
                _isInternalChange = false;
            }
        }
        #endregion

    }


}
