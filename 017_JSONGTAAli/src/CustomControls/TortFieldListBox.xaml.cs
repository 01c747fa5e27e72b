/*
 * A multi-select list that edits a flags-style TortField value. Setting the property selects every
 * listed field whose bit it contains, and changing the selection writes the OR of the selected
 * fields back into the property. _isSelfChanged stops each direction from triggering the other.
 */
namespace JSON.GTA.Ali.CustomControls
{
    using JSON.GTA.Ali.Entity;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// TortFieldListBox.xaml 的交互逻辑
    /// </summary>
    public partial class TortFieldListBox : UserControl
    {
        /// <summary>
        /// Static, so all instances share one array; every constructor reassigns it with the same
        /// four fields.
        /// </summary>
        private static TortField[] _tortFields;
        public TortFieldListBox()
        {
            this.InitializeComponent();

            _tortFields = new TortField[] { TortField.Subject, TortField.Property, TortField.SkuProperty, TortField.Description };
            this.listBox.ItemsSource = _tortFields;
        }

        #region TortField
        public static readonly DependencyProperty TortFieldProperty = DependencyProperty.Register("TortField", typeof(TortField), typeof(TortFieldListBox), new PropertyMetadata(TortField.None, OnTortFieldChanged));

        public TortField TortField {
            get { return (TortField)GetValue(TortFieldProperty); }
            set { SetValue(TortFieldProperty, value); }
        }

        private static void OnTortFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as TortFieldListBox).OnTortFieldChanged((TortField)e.NewValue, (TortField)e.OldValue);
        }

        #endregion

        private bool _isSelfChanged;
        /// <summary>
        /// Runs for every property change, including ones made by listBox_SelectionChanged, which
        /// the guard then ignores.
        /// </summary>
        private void OnTortFieldChanged(TortField newValue, TortField oldValue) {
            if (!this._isSelfChanged) {
                this._isSelfChanged = true;
                this.listBox.SelectedItems.Clear();
                foreach (var field in _tortFields) {
                    // Example: Subject|Description selects those two items, and None selects
                    // nothing. Bits outside the four listed fields select no item and are dropped
                    // the next time the user changes the selection.
                    if ((newValue & field) > 0) {
                        this.listBox.SelectedItems.Add(field);
                    }
                }
                this._isSelfChanged = false;
            }
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (!this._isSelfChanged) {
                this._isSelfChanged = true;
                // An empty selection writes None.
                TortField tortField = TortField.None;
                foreach (TortField item in this.listBox.SelectedItems) {
                    tortField |= item;
                }
                this.SetValue(TortFieldListBox.TortFieldProperty, tortField);
                this._isSelfChanged = false;
            }
        }
    }
}
