/*
 * Shows a one-line summary of a CaptureMappingSingle's mapping, and opens CaptureMappingWindow as
 * a modal dialog when the panel is clicked. The dialog gets the same CaptureMappingInfo object,
 * and the result is read back from that object after the user confirms. It is then pushed into
 * SourceAttr and ValueMappings. setSourceAttr builds the summary, and it runs both when
 * CaptureMappingInfo is replaced and after a confirmed dialog. "匹配来源" is SourceAttr's default and
 * is the text restored when the mapping is cleared.
 */
using GTA.Collect.Model;
using JSON.GTA.CaptureData.Windows;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.CaptureData.Controls
{
    /// <summary>
    /// CaptureMappingMultipleControl.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureMappingMultipleControl : UserControl
    {
        public CaptureMappingMultipleControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Defaults to 400.
        /// </summary>
        public static readonly DependencyProperty TextWidthProperty =
           DependencyProperty.Register("TextWidth", typeof(int), typeof(CaptureMappingMultipleControl), new PropertyMetadata(400));

        public int TextWidth
        {
            get { return (int)GetValue(TextWidthProperty); }
            set { SetValue(TextWidthProperty, value); }
        }

        public static readonly DependencyProperty CaptureMappingInfoProperty =
            DependencyProperty.Register("CaptureMappingInfo", typeof(CaptureMappingSingle), typeof(CaptureMappingMultipleControl), new PropertyMetadata(onInfoChange));

        public CaptureMappingSingle CaptureMappingInfo
        {
            get { return (CaptureMappingSingle)GetValue(CaptureMappingInfoProperty); }
            set { SetValue(CaptureMappingInfoProperty, value); }
        }
        /// <summary>
        /// This only calls setSourceAttr. If the new object is null or has no real mapping, the
        /// previous summary stays, and ValueMappings is left untouched.
        /// </summary>
        static private void onInfoChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CaptureMappingMultipleControl).setSourceAttr();
        }

        public static readonly DependencyProperty SourceAttrProperty =
            DependencyProperty.Register("SourceAttr", typeof(string), typeof(CaptureMappingMultipleControl), new PropertyMetadata("匹配来源"));

        public string SourceAttr
        {
            get { return (string)GetValue(SourceAttrProperty); }
            set { SetValue(SourceAttrProperty, value); }
        }

        /// <summary>
        /// Only the confirmed-dialog path below sets or clears this property.
        /// </summary>
        public static readonly DependencyProperty ValueMappingsProperty =
           DependencyProperty.Register("ValueMappings", typeof(ReadOnlyCollection<CaptureAttrValueMapping>), typeof(CaptureMappingMultipleControl));

        public ReadOnlyCollection<CaptureAttrValueMapping> ValueMappings
        {
            get { return (ReadOnlyCollection<CaptureAttrValueMapping>)GetValue(ValueMappingsProperty); }
            set { SetValue(ValueMappingsProperty, value); }
        }


        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // ShowDialog blocks until the window closes. Only a true result counts as
            // confirmation. False or null leaves both SourceAttr and ValueMappings unchanged.
            bool? enter = new CaptureMappingWindow(CaptureMappingInfo).ShowDialog();
            if (enter == true)
            {
                // Null and the DefaultItem sentinel both mean no mapping was chosen.
                if (CaptureMappingInfo.CaptureAttrMapping != null && CaptureMappingInfo.CaptureAttrMapping != CaptureAttrMapping.DefaultItem)
                {
                    setSourceAttr();
                    // Wraps the mapping's own list in a read-only view rather than passing the
                    // list itself.
                    SetCurrentValue(ValueMappingsProperty, new ReadOnlyCollection<CaptureAttrValueMapping>(CaptureMappingInfo.CaptureAttrMapping.CaptureAttrValueMappings));
                }
                else
                {
                    // Restores the placeholder text that SourceAttr starts with.
                    SetCurrentValue(SourceAttrProperty, "匹配来源");
                    SetCurrentValue(ValueMappingsProperty, null);
                }
            }
        }
        /// <summary>
        /// Writes nothing when CaptureMappingInfo or its mapping is missing or is DefaultItem, so
        /// callers must handle clearing themselves.
        /// </summary>
        void setSourceAttr()
        {
            if (CaptureMappingInfo != null)
            {
                if (CaptureMappingInfo.CaptureAttrMapping != null && CaptureMappingInfo.CaptureAttrMapping != CaptureAttrMapping.DefaultItem)
                {
                    // Joins the name and the value names with a full-width colon. For example,
                    // SourceAttrName "Color" with values "Red" and "Blue" gives "Color：Red,Blue".
                    var cap = $"{CaptureMappingInfo.CaptureAttrMapping.SourceAttrName}：{string.Join(",", CaptureMappingInfo.CaptureAttrMapping.CaptureAttrValueMappings?.Select(s => s.SourceAttrValueName))}";
                    SetCurrentValue(SourceAttrProperty, cap);
                }
            }
        }

    }
}
