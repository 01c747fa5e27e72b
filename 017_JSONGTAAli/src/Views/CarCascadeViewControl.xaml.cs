/*
 * Shows a header, a level number and a list of items. A button raises the Add event, and a Delete
 * command deselects the attribute passed as its parameter.
 */
using JSON.GTA.Entity;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// CarCascadeViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class CarCascadeViewControl : UserControl
    {
        public CarCascadeViewControl()
        {
            this.InitializeComponent();
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(CarCascadeViewControl), new PropertyMetadata(null));

        public byte Level
        {
            get { return (byte)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        /// <summary>
        /// The default is cast to byte because PropertyMetadata needs a default of exactly the
        /// property's type. A boxed int 0 would throw at registration.
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register("Level", typeof(byte), typeof(CarCascadeViewControl), new PropertyMetadata((byte)0));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CarCascadeViewControl), new PropertyMetadata(null, OnItemsControlChanged));

        private static void OnItemsControlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Add_Click raises this with the control as sender and the click's own RoutedEventArgs, so
        /// handlers can tell which view control was clicked.
        /// </summary>
        public event EventHandler<RoutedEventArgs> Add;

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            Add?.Invoke(this, e);
        }

        /// <summary>
        /// Deleting only clears IsSelected on the attribute passed as parameter; this handler
        /// leaves ItemsSource unchanged.
        /// </summary>
        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (e.Parameter as JSON.GTA.Entity.CarCascadeAttr).IsSelected = false;
        }
    }
}
