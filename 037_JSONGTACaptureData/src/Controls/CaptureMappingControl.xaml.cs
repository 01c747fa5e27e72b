/*
 * Lets the user pick a CaptureAttrMapping from the list box and writes that choice into the bound
 * CaptureMappingSingle, showing it again in SourceAttr and Value. When CaptureMappingInfo is
 * replaced, its change callback refreshes SourceAttr from the new object. When the selection
 * changes, the handler writes back into that same object instead. Picking the shared DefaultItem
 * entry counts as choosing no mapping.
 */
using GTA.Collect.Model;
using JSON.GTA.CaptureData.Windows;
using JSON.GTA.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData.Controls
{
    /// <summary>
    /// CaptureMappingControl.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureMappingControl : UserControl
    {

        public CaptureMappingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the comma-joined source value names of the selected mapping, or null once the
        /// selection is cleared.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(CaptureMappingControl));

        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        public static readonly DependencyProperty CaptureMappingInfoProperty =
            DependencyProperty.Register("CaptureMappingInfo", typeof(CaptureMappingSingle), typeof(CaptureMappingControl), new PropertyMetadata(onMappingInfoChange));

        public CaptureMappingSingle CaptureMappingInfo
        {
            get { return (CaptureMappingSingle)GetValue(CaptureMappingInfoProperty); }
            set { SetValue(CaptureMappingInfoProperty, value); }
        }
        /// <summary>
        /// Runs each time CaptureMappingInfo is replaced. SetCurrentValue keeps any binding on
        /// SourceAttr in place. A null object, or one without a mapping, sets SourceAttr to null.
        /// </summary>
        static private void onMappingInfoChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CaptureMappingControl).SetCurrentValue(SourceAttrProperty, (e.NewValue as CaptureMappingSingle)?.CaptureAttrMapping?.ToString());
        }
        public static readonly DependencyProperty SourceAttrProperty =
            DependencyProperty.Register("SourceAttr", typeof(string), typeof(CaptureMappingControl));

        public string SourceAttr
        {
            get { return (string)GetValue(SourceAttrProperty); }
            set { SetValue(SourceAttrProperty, value); }
        }


        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var captureMapping = listBox.SelectedItem as CaptureAttrMapping;
            // This is a reference comparison with the DefaultItem sentinel, so choosing that entry
            // behaves like choosing nothing.
            if (captureMapping == CaptureAttrMapping.DefaultItem)
            {
                captureMapping = null;
            }
            SetCurrentValue(SourceAttrProperty, captureMapping?.ToString());


            // This changes the bound object in place rather than replacing it, so
            // onMappingInfoChange does not fire. CaptureMappingInfo must already be set before the
            // user selects anything.
            CaptureMappingInfo.CaptureAttrMapping = captureMapping;

            if (captureMapping != null)
            {
                // Value changes only when this check passes. Otherwise it keeps its earlier
                // content. For example, value names "A" and "B" give Value "A,B".
                if (captureMapping.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero())
                {
                    SetCurrentValue(ValueProperty, string.Join(",", captureMapping?.CaptureAttrValueMappings?.Select(s => s?.SourceAttrValueName)));
                }
            }
            else
            {
                // Clearing the mapping also clears Value, so the two stay consistent.
                SetCurrentValue(ValueProperty, null);
            }
        }
    }
}
