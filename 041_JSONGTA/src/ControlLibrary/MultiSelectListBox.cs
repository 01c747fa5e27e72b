using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 多选列表：默认多选，SelectedItems 可绑定
    /// </summary>
    public class MultiSelectListBox : ListBox
    {
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IEnumerable), typeof(MultiSelectListBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemsChanged));

        private bool _isSyncing;

        public MultiSelectListBox()
        {
            SelectionMode = SelectionMode.Multiple;
        }

        /// <summary>
        /// 选中项；设置时按给定的项选中
        /// </summary>
        public new IEnumerable SelectedItems
        {
            get { return base.SelectedItems; }
            set { SetValue(SelectedItemsProperty, value); }
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listBox = (MultiSelectListBox)d;
            if (listBox._isSyncing)
            {
                return;
            }
            listBox._isSyncing = true;
            try
            {
                listBox.UnselectAll();
                if (e.NewValue != null)
                {
                    foreach (var item in ((IEnumerable)e.NewValue).Cast<object>().ToArray())
                    {
                        listBox.SetSelected(item);
                    }
                }
            }
            finally
            {
                listBox._isSyncing = false;
            }
        }

        private void SetSelected(object item)
        {
            if (SelectionMode == SelectionMode.Single)
            {
                SelectedItem = item;
            }
            else if (Items.Contains(item))
            {
                base.SelectedItems.Add(item);
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!_isSyncing)
            {
                _isSyncing = true;
                try
                {
                    SetCurrentValue(SelectedItemsProperty, base.SelectedItems.Cast<object>().ToArray());
                }
                finally
                {
                    _isSyncing = false;
                }
            }
        }
    }
}
