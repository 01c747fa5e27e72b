/*
 * A WPF window that lists saved order quick-search filters and lets the user add, edit, delete,
 * enable or disable them. The constructor makes a ViewModel, which gets a CustomFilterBLL, and
 * uses it as both the binding DataContext and the handlers' reference. Each handler takes the
 * filter from the clicked element's Tag, CommandParameter or ListBoxItem Content. It then either
 * opens an editor modally, OrderFilterManager for OrderFilterConditions and OrderFilterCombined
 * for OrderFilterConditionsMulti, or changes the filter and passes it to FilterBLL.
 * listView_Filter decides which items the list shows.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Ali.Views;
namespace JSON.GTA.Ali
{
    /// <summary>
    /// OrderQuickSearchManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderQuickSearchManage : BaseWindow
    {
        public OrderQuickSearchManage()
        {
            InitializeComponent();
            // One instance serves as both the DataContext and _viewModel, so bindings and handlers
            // share the same FilterBLL.
            this.DataContext = this._viewModel = new ViewModel();
        }
        private ViewModel _viewModel;
        /// <summary>
        /// Bindable state for the window: the filter business object plus IsWaiting and WaitMessage
        /// for a busy indicator.
        /// </summary>
        public class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// The event uses this hand-written backing field so that NonSerialized can apply to
            /// it, which keeps subscribers out of binary serialization of the view model.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public JSON.GTA.Ali.BLL.CustomFilterBLL FilterBLL { get; private set; }
            public ViewModel()
            {
                this.FilterBLL = JSON.GTA.Ali.BLL.CustomFilterBLL.CreateInstances();
            }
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
            /// <summary>
            /// The null check covers the case where nothing has subscribed yet, since invoking a
            /// null delegate would throw.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private bool _isWaiting;
            private string _waitMessage;
            public bool IsWaiting
            {
                get
                {
                    return this._isWaiting;
                }
                set
                {
                    // The event is raised only on an actual change, so setting the same value
                    // twice gives no extra binding refresh.
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            public string WaitMessage
            {
                get
                {
                    return this._waitMessage;
                }
                set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
        }
        /// <summary>
        /// The sender must be a Hyperlink, or the cast throws. Nothing happens unless its Tag is an
        /// OrderFilter and the user confirms the prompt, which names the filter by its ToString
        /// text. Deletion goes by the filter's Id.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (((Hyperlink)sender).Tag is OrderFilter)
            {
                var filter = ((Hyperlink)sender).Tag as OrderFilter;
                if (filter != null && MessageBoxHelper.Confirm(string.Format("确认删除 {0} 快捷搜索?", filter.ToString())))
                {
                    this._viewModel.FilterBLL.DeleteFilterFile(filter.Id);
                }
            }
        }

        /// <summary>
        /// OrderFilterConditions is checked first and passed to OrderFilterManager as the filter to
        /// edit. For OrderFilterConditionsMulti, OrderFilterCombined is constructed with null.
        /// ShowDialog blocks until the editor closes.
        /// </summary>
        private void Update_Click(object sender, RoutedEventArgs e)
        {
            if (((Hyperlink)sender).Tag is OrderFilterConditions)
            {
                var filter = ((Hyperlink)sender).Tag as OrderFilterConditions;
                if (filter != null)
                {
                    var o = new JSON.GTA.Ali.Views.OrderFilterManager(filter, null);
                    o.ShowDialog();
                }
            }
            else if (((Hyperlink)sender).Tag is OrderFilterConditionsMulti)
            {
                var filter = ((Hyperlink)sender).Tag as OrderFilterConditionsMulti;
                if (filter != null)
                {
                    var o = new JSON.GTA.Ali.Views.OrderFilterCombined(null);
                    o.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Both editor constructors get only nulls here, which is how a new filter is added instead
        /// of an existing one being edited.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var o = new JSON.GTA.Ali.Views.OrderFilterManager(null, null);
            o.ShowDialog();
        }

        private void AddrFilterCombined_Click(object sender, RoutedEventArgs e)
        {
            var o = new JSON.GTA.Ali.Views.OrderFilterCombined(null);
            o.ShowDialog();
        }



        private void IsShow_Click(object sender, RoutedEventArgs e)
        {
            if (((Hyperlink)sender).Tag is OrderFilter)
            {
                var filter = ((Hyperlink)sender).Tag as OrderFilter;
                if (filter != null)
                {
                    // The flag is flipped in memory first, then the whole filter object is saved.
                    filter.IsEnable = !filter.IsEnable;
                    this._viewModel.FilterBLL.SaveData(filter);
                }
            }
        }

        private void Isoftened_Click(object sender, RoutedEventArgs e)
        {
            if (((Button)sender).CommandParameter is OrderFilter)
            {
                var filter = ((Button)sender).CommandParameter as OrderFilter;
                if (filter != null)
                {
                    // A null value stays null, true becomes false and false becomes true. A filter
                    // whose Isoftened was never set therefore stays unset however often the button
                    // is clicked.
                    filter.Isoftened = filter.Isoftened == null ? null as bool? : !filter.Isoftened;
                    this._viewModel.FilterBLL.SaveData(filter);
                }
            }
        }




        /// <summary>
        /// An item is accepted only if it is non-null, is one of the two condition types, and has
        /// non-blank ToString text. For example, a filter whose ToString is "  " is hidden. Every
        /// other case falls through to rejection.
        /// </summary>
        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            if (e.Item != null)
            {
                if (e.Item is OrderFilterConditions || e.Item is OrderFilterConditionsMulti)
                {
                    if (!string.IsNullOrWhiteSpace((e.Item as OrderFilter).ToString()))
                    {
                        e.Accepted = true;
                        return;
                    }
                }
            }
            e.Accepted = false;
        }

        private void List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click is ignored when TryFindElement<TextBox> reports a match from the
            // clicked element, so that editing text in a row does not open the dialog. The sender
            // must be a ListBoxItem, or the cast throws.
            if (!((DependencyObject)e.OriginalSource).TryFindElement<TextBox>())
            {
                if (((ListBoxItem)sender).Content is OrderFilterConditions)
                {
                    var filter = ((ListBoxItem)sender).Content as OrderFilterConditions;
                    if (filter != null)
                    {
                        var o = new JSON.GTA.Ali.Views.OrderFilterManager(filter, null);
                        o.ShowDialog();
                    }
                }
                else if (((ListBoxItem)sender).Content is OrderFilterConditionsMulti)
                {
                    var filter = ((ListBoxItem)sender).Content as OrderFilterConditionsMulti;
                    if (filter != null)
                    {
                        var o = new JSON.GTA.Ali.Views.OrderFilterCombined(null);
                        o.ShowDialog();
                    }
                }
            }
        }
    }
}
