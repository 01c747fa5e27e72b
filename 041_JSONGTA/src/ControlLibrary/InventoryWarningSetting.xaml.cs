/*
 * Edits the inventory warning setting, loading it from a JSON file whose name comes from
 * AppUtility.GetSettingFileName("InventoryWarning") and writing it back on save. The nested view
 * model exposes the setting and the fixed averaging-day choices. The combo box copies its parsed
 * choice into Setting.AvgDay, and a successful save closes the dialog with DialogResult true.
 */
using JSON.GTA.BLL;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryWarningSetting.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryWarningSetting : BaseWindow
    {
        ViewModels _viewModels;
        public InventoryWarningSetting()
        {
            InitializeComponent();
            // The view model reads the setting in its constructor, so bindings see it as soon as
            // DataContext is set.
            this.DataContext = _viewModels = new ViewModels();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.SaveInventoryWarningSetting())
            {
                // Setting DialogResult closes a window shown with ShowDialog and returns true to
                // its caller.
                DialogResult = true;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int num = 0;
            // Parses the selected item's text; if it is not an integer, AvgDay keeps its current
            // value.
            if(int.TryParse(cmbAvgDay.SelectedItem.ToString(),out num))
            {
                _viewModels.Setting.AvgDay = num;
            }
            
        }

        class ViewModels : INotifyPropertyChanged
        {
            public ViewModels()
            {
                // Assigned once before loading; the private setter is used only here, so it needs
                // no notification.
                AvgDays = new int[] { 7, 30, 60 };
                GetInventoryWarningSetting();
            }
            public int[] AvgDays
            {
                get;
                private set;
            }
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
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
            /// 触发属性改变通知
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
            private JSON.GTA.Entity.InventorySetting _setting;
            public JSON.GTA.Entity.InventorySetting Setting { get { return this._setting; } set { if (this._setting != value) { this._setting = value; this.OnPropertyChanged("Setting"); } } }

            public void GetInventoryWarningSetting()
            {
                try
                {
                    // Any exception while reading or deserializing falls back to a new default
                    // setting instead of failing the window.
                    Setting = JSON.GTA.Utilities.SerializeHelper.Deserialize<JSON.GTA.Entity.InventorySetting>(AppUtility.GetSettingFileName(("InventoryWarning")), JSON.GTA.Utilities.SerializeType.Json);
                }
                catch
                {
                    Setting = new JSON.GTA.Entity.InventorySetting();
                }
            }
            public bool SaveInventoryWarningSetting()
            {
                try
                {
                    // Either returns true or lets the exception propagate to Save_Click, so a
                    // failed write never returns false.
                    JSON.GTA.Utilities.SerializeHelper.Serialize<JSON.GTA.Entity.InventorySetting>(Setting, AppUtility.GetSettingFileName(("InventoryWarning")), JSON.GTA.Utilities.SerializeType.Json);
                    return true;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
