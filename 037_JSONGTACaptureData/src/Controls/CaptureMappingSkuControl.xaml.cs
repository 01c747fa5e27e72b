/*
 * Shows which source SKU attribute and values map to one target attribute value name. It searches
 * ValueMappings for the CaptureAttrMapping whose TargeAttrName equals TargeAttrValueName, and
 * exposes that mapping's SourceAttrName and value names through SourceAttr and SourceAttrValues.
 * The control hides itself while CaptureMappingInfo is null. It never opens a mapping window
 * itself: the hyperlink only raises CaptureSkuMappingWindowShowDialog for the host to handle. The
 * lookup reruns only when ValueMappings is replaced, so TargeAttrValueName and CaptureMappingInfo
 * must be set first. Later changes to them, or in-place edits of the list, do not refresh the
 * display.
 */
using GTA.Collect.Model;
using JSON.GTA.CaptureData.Windows;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.CaptureData.Controls
{
    /// <summary>
    /// CaptureMappingSkuControl.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureMappingSkuControl : UserControl
    {
        public CaptureMappingSkuControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Defaults to 600.
        /// </summary>
        public static readonly DependencyProperty TextWidthProperty = DependencyProperty.Register("TextWidth", typeof(int), typeof(CaptureMappingSkuControl), new PropertyMetadata(600));

        public int TextWidth
        {
            get { return (int)GetValue(TextWidthProperty); }
            set { SetValue(TextWidthProperty, value); }
        }



        public static readonly DependencyProperty SourceAttrProperty =
            DependencyProperty.Register("SourceAttr", typeof(string), typeof(CaptureMappingSkuControl));

        public string SourceAttr
        {
            get { return (string)GetValue(SourceAttrProperty); }
            set { SetValue(SourceAttrProperty, value); }
        }

        /// <summary>
        /// Holds the source value names of the matched mapping, or null when nothing matches.
        /// </summary>
        public static readonly DependencyProperty SourceAttrValuesProperty =
            DependencyProperty.Register("SourceAttrValues", typeof(string[]), typeof(CaptureMappingSkuControl));

        public string[] SourceAttrValues
        {
            get { return (string[])GetValue(SourceAttrValuesProperty); }
            set { SetValue(SourceAttrValuesProperty, value); }
        }


        /// <summary>
        /// Has no change callback, so setting it alone does not rerun the lookup.
        /// </summary>
        public static readonly DependencyProperty TargeAttrValueNameProperty =
            DependencyProperty.Register("TargeAttrValueName", typeof(string), typeof(CaptureMappingSkuControl), new PropertyMetadata());

        public string TargeAttrValueName
        {
            get { return (string)GetValue(TargeAttrValueNameProperty); }
            set { SetValue(TargeAttrValueNameProperty, value); }
        }


        public static readonly DependencyProperty CaptureMappingInfoProperty =
            DependencyProperty.Register("CaptureMappingInfo", typeof(MappingModel), typeof(CaptureMappingSkuControl), new PropertyMetadata(OnCaptureMappingInfo));

        public MappingModel CaptureMappingInfo
        {
            get { return (MappingModel)GetValue(CaptureMappingInfoProperty); }
            set { SetValue(CaptureMappingInfoProperty, value); }
        }
        /// <summary>
        /// Visibility is set as a local value, which takes precedence over any style setter for
        /// Visibility.
        /// </summary>
        static private void OnCaptureMappingInfo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                (d as CaptureMappingSkuControl).Visibility = Visibility.Collapsed;
            }
            else
            {
                (d as CaptureMappingSkuControl).Visibility = Visibility.Visible;
            }
        }


        public static readonly DependencyProperty ValueMappingsProperty =
           DependencyProperty.Register("ValueMappings", typeof(List<CaptureAttrMapping>), typeof(CaptureMappingSkuControl), new PropertyMetadata(OnChangeValueMappings));

        public List<CaptureAttrMapping> ValueMappings
        {
            get { return (List<CaptureAttrMapping>)GetValue(ValueMappingsProperty); }
            set { SetValue(ValueMappingsProperty, value); }
        }
        /// <summary>
        /// This static callback only forwards to the instance method of the same name.
        /// </summary>
        private static void OnChangeValueMappings(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CaptureMappingSkuControl).OnChangeValueMappings();
        }
        private void OnChangeValueMappings()
        {
            // All four conditions must hold, and any failure clears both outputs. For example, an
            // entry with TargeAttrName "Size", SourceAttrName "Spec" and values "S" and "M" yields
            // SourceAttr "Spec" and SourceAttrValues ["S","M"]. When entries are duplicated, the
            // first match wins. CaptureMappingInfo is read here whenever ValueMappings passes its
            // check, so it must be set before ValueMappings.
            if (ValueMappings.IsEmptyAndGreaterThanZero() && CaptureMappingInfo.SourceProductInfo.FilterSkuPropertys.IsEmptyAndGreaterThanZero() && !string.IsNullOrWhiteSpace(TargeAttrValueName) && ValueMappings.FirstOrDefault(o => o.TargeAttrName == TargeAttrValueName) != null)
            {
                var value = ValueMappings.FirstOrDefault(o => o.TargeAttrName == TargeAttrValueName);
                // These plain setters store local values, which replace any one-way binding on
                // SourceAttr and SourceAttrValues.
                SourceAttr = value.SourceAttrName;
                SourceAttrValues = value.CaptureAttrValueMappings.Select(s => s.SourceAttrValueName).ToArray();
            }
            else
            {
                SourceAttr = null;
                SourceAttrValues = null;
            }
        }


        /// <summary>
        /// Hosts subscribe to this to open the SKU mapping window themselves.
        /// </summary>
        public event EventHandler<EventArgs> CaptureSkuMappingWindowShowDialog;

        private void OnCaptureSkuMappingWindowShowDialog()
        {
            // Handlers receive a null sender and EventArgs.Empty, so they cannot identify the
            // raising control from the arguments.
            if (CaptureSkuMappingWindowShowDialog != null)
                CaptureSkuMappingWindowShowDialog(null, EventArgs.Empty);
        }

        /// <summary>
        /// This does nothing more than raise the event, and it does nothing when there are no
        /// subscribers.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            OnCaptureSkuMappingWindowShowDialog();
        }



    }
}
