/*
 * Code-behind for the tort settings dialog. The constructor binds to TortActionSettingsViewModels,
 * fills the action combo with every TortActionType and the list box with the two detection types,
 * then preselects the types stored in the model. Selection changes in the list box flow back into
 * the model, and Save closes the dialog only when the model's Update succeeds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System.Windows.Interop;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品 侵权 设置
    /// </summary>
    public partial class TortActionSetting : BaseWindow
    {
        public TortActionSetting(OnlineShop _shop)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new TortActionSettingsViewModels(_shop);
            cmbType.ItemsSource = Enum.GetValues(typeof(TortActionType));
            _detectionTypes = new DetectionType[] { DetectionType.My, DetectionType.Smt };
            listBox.ItemsSource = _detectionTypes;
            // _isSelfChanged starts false from its initializer, so this block always runs; setting
            // it true first makes listBox_SelectionChanged ignore the events raised while items
            // are selected here, so the model's DetectionTypes is not overwritten during the loop.
            if (!_isSelfChanged)
            {
                _isSelfChanged = true;
                listBox.SelectedItems.Clear();
                foreach (var type in _viewModels.DetectionTypes)
                {
                    listBox.SelectedItems.Add(type);
                }
                _isSelfChanged = false;
            }
        }
        TortActionSettingsViewModels _viewModels;

        private void Save_Click(object sender, RoutedEventArgs e)
        {

            // Update shows its own messages; on false the dialog stays open for correction.
            if (_viewModels.Update())
            {
                DialogResult = true;
            }
        }

        private void Canle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Guard shared by the constructor and listBox_SelectionChanged so selection changes made
        /// by this code are not written back.
        /// </summary>
        private bool _isSelfChanged = false;
        /// <summary>
        /// 检测设置
        /// </summary>
        private DetectionType[] _detectionTypes;

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isSelfChanged)
            {
                _isSelfChanged = true;
                // Replaces the model's array with the current selection; Update checks it with
                // IsEmptyAndGreaterThanZero unless the action type is NoCheck.
                _viewModels.DetectionTypes = listBox.SelectedItems.Cast<DetectionType>()?.ToArray();
                _isSelfChanged = false;
            }
        }

        /// <summary>
        /// 选择发布类型时，“检测设置”  
        /// </summary>
        private void cmbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the type from the model, not from the event args; NoCheck disables both lists,
            // any other type enables them.
            if (_viewModels.SelectTortActionType == TortActionType.NoCheck)
            {
                listBox.IsEnabled = false;
                tortList.IsEnabled = false;
            }
            else
            {
                listBox.IsEnabled = true;
                tortList.IsEnabled = true;
            }
        }

    }
}
