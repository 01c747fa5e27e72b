/*
 * A WPF user control that shows a column of two-digit numbers from "00" up to MaxIndex minus one,
 * with three blank entries before and after them. The user steps the selected Index with the mouse
 * wheel or with the two buttons, and each handler keeps Index between 0 and MaxIndex - 1. Each
 * change to Index recomputes ItemsControlMargin, and each change to MaxIndex rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
namespace JSON.GTA.Controls
{
    /// <summary>
    /// NewTimePicker.xaml 的交互逻辑
    /// </summary>
    public partial class NewTimePicker : UserControl
    {
        /// <summary>
        /// The default of 60 matches the list the constructor builds. The change callback replaces
        /// the items whenever this value changes.
        /// </summary>
        public static readonly DependencyProperty MaxIndexProperty =
     DependencyProperty.Register("MaxIndex", typeof(Int32), typeof(NewTimePicker),
             new PropertyMetadata(60, new PropertyChangedCallback(MaxIndexPropertyChagen)));
        /// <summary>
        /// The property itself has no coercion, so the range 0..MaxIndex-1 is kept only by the
        /// click and wheel handlers.
        /// </summary>
        public static readonly DependencyProperty IndexProperty=
            DependencyProperty.Register("Index", typeof(int), typeof(NewTimePicker), 
            new PropertyMetadata(0,new PropertyChangedCallback(IndexPropertyChagen)));
        public static readonly DependencyProperty ItemsControlMarginProperty =
            DependencyProperty.Register("ItemsControlMargin", typeof(Thickness), typeof(NewTimePicker)
            ,new PropertyMetadata(new Thickness(0,0,0,0)));
        public NewTimePicker()
        {
            InitializeComponent();
            List<string> time = new List<string>();
            // Each blank entry is a full-width space, so there are three blanks before the numbers
            // and three after.
            time.Add("　");
            time.Add("　");
            time.Add("　");
            for (int i = 0; i < 60;i++ )
            {
                time.Add(i.ToString().PadLeft(2,'0'));
            }
            time.Add("　");
            time.Add("　");
            time.Add("　");
            _items.ItemsSource = time;
        }
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta (wheel up) lowers Index and stops at 0. Any other Delta raises it
            // and stops at MaxIndex - 1.
            if (e.Delta > 0)
            {
                if (Index != 0)
                {
                    Index--;
                }
            }
            else
            {
                if (Index != MaxIndex - 1)
                {
                    Index++;
                }
            }
        }
        public Int32 MaxIndex
        {
            get
            {
                return (Int32)GetValue(MaxIndexProperty);
            }
            set
            {
                SetValue(MaxIndexProperty, value);
            }
        }
        private static void MaxIndexPropertyChagen(DependencyObject d,
              DependencyPropertyChangedEventArgs e)
        {
            List<string> time = new List<string>();
            time.Add("　");
            time.Add("　");
            time.Add("　");
            // For example, a new value of 24 yields "00" through "23" plus the six blanks, 30
            // items in all.
            for (int i = 0; i < Convert.ToInt32(e.NewValue); i++)
            {
                time.Add(i.ToString().PadLeft(2, '0'));
            }
            time.Add("　");
            time.Add("　");
            time.Add("　");
            (d as NewTimePicker)._items.ItemsSource = time;
        }
        public int Index
        {
            get
            {
                return (int)GetValue(IndexProperty);
            }
            set
            {
                SetValue(IndexProperty, value);
            }
        }
        /// <summary>
        /// The top margin is -32 per step, so Index 5 gives Thickness(0,-160,0,0) and Index 0 gives
        /// no offset.
        /// </summary>
        private static void IndexPropertyChagen(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            (d as NewTimePicker).ItemsControlMargin = new Thickness(0,(32 *-Convert.ToInt32(e.NewValue)),  0, 0);
        }
        public Thickness ItemsControlMargin
        {
            get
            {
                return (Thickness)GetValue(ItemsControlMarginProperty);
            }
            set
            {
                SetValue(ItemsControlMarginProperty, value);
            }
        }
        /// <summary>
        /// Uses the same lower bound as the wheel handler.
        /// </summary>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            if (Index != 0)
            {
                Index--;
            }
        }

        /// <summary>
        /// Uses the same upper bound as the wheel handler.
        /// </summary>
        private void add_Click(object sender, RoutedEventArgs e)
        {
            if (Index != MaxIndex - 1)
            {
                Index++;
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The control is made focusable first so that the following Focus() call can take
            // focus.
            Focusable = true;
            Focus();
        }
    }
}
