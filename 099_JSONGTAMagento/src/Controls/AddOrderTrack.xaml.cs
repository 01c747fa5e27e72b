/*
 * Code-behind for a control where the user enters shipment tracking rows, either one at a time
 * through an add button or in code through AddTrack. The control sets itself as DataContext so the
 * XAML can bind to Carriers. Tracks and HasError read the same observable collection that backs
 * the list view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.Controls
{
    /// <summary>
    /// 发货时填写的运单（承运商、名称、运单号）
    /// </summary>
    public partial class AddOrderTrack : UserControl
    {
        private readonly ObservableCollection<MgtOrderTrackInfo> _tracks = new ObservableCollection<MgtOrderTrackInfo>();

        public AddOrderTrack()
        {
            InitializeComponent();
            DataContext = this;
            // The list shows the live collection, so rows added later appear without resetting
            // ItemsSource.
            listView.ItemsSource = _tracks;
        }

        public Carrier[] Carriers
        {
            get { return Carrier.Instances; }
        }

        public MgtOrderTrackInfo[] Tracks
        {
            // Returns a snapshot array; changing that array does not change the rows in the
            // control.
            get { return _tracks.ToArray(); }
        }

        public bool HasError
        {
            // True when any row reports a non-empty Error; with no rows it is false.
            get { return _tracks.Any(t => !string.IsNullOrEmpty(t.Error)); }
        }

        public void AddTrack(MgtOrderTrackInfo track)
        {
            _tracks.Add(track);
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _tracks.Add(new MgtOrderTrackInfo());
        }
    }
}
