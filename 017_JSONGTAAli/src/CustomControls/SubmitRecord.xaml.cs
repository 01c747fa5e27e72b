/*
 * A user control that lists submission records through the bindable AliSubmitRecords property. It
 * lets the user copy the selected record's tracking number to the clipboard.
 */
namespace JSON.GTA.Ali.CustomControls
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Utilities;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SubmitRecord.xaml 的交互逻辑
    /// </summary>
    public partial class SubmitRecord : UserControl
    {
        #region 属性
        public List<AliSubmitRecord> AliSubmitRecords
        {
            get { return (List<AliSubmitRecord>)GetValue(AliSubmitRecordsProperty); }
            set { SetValue(AliSubmitRecordsProperty, value); }
        }

        /// <summary>
        /// No default value is given, so the list stays null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty AliSubmitRecordsProperty =
            DependencyProperty.Register("AliSubmitRecords", typeof(List<AliSubmitRecord>), typeof(SubmitRecord), new PropertyMetadata());

        #endregion

        public SubmitRecord()
            : base()
        {
            InitializeComponent();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when no row is selected, and the cast then yields null, so
            // nothing is copied.
            var item = (AliSubmitRecord)packageList.SelectedItem;
            if (item != null)
                ClipboardUtility.SetText(item.TrackingNumber);
        }
    }
}
