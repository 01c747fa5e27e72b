/*
 * A dialog that lets the user pick which SubjectSettingType elements are used for generated
 * titles, and saves the choice as a JSON array under one setting key. The constructor offers four
 * choices and preselects the saved array, or TrendingSearch and InWord when nothing is saved.
 * Confirming saves only a non-empty selection.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// SelfActionSubjectSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SelfActionSubjectSetting : BaseWindow
    {
        public SelfActionSubjectSetting()
        {
            InitializeComponent();
            SubjectSettingType[] items = new SubjectSettingType[] { SubjectSettingType.Brand, SubjectSettingType.TrendingSearch, SubjectSettingType.InWord, SubjectSettingType.ProductAttribute };
            this.subjectSettingType.ItemsSource = items;
            SubjectSettingType[] selectedItems = GetSubjectSettingTypes();
            if (selectedItems != null)
            {
                this.subjectSettingType.SelectedItems = selectedItems;
            }
            else
            {
                this.subjectSettingType.SelectedItems = new SubjectSettingType[] { SubjectSettingType.TrendingSearch, SubjectSettingType.InWord };
            }
        }

        /// <summary>
        /// Static so other code can read the saved selection without opening the dialog. Returns
        /// null when no setting exists, otherwise the array deserialized from the stored JSON.
        /// </summary>
        public static SubjectSettingType[] GetSubjectSettingTypes()
        {
            string settingValue = SettingBLL.CreateInstance().GetSetting(SettingKeys.自定义生成标题元素选择);
            if (settingValue != null)
            {
                return JsonConvert.DeserializeObject<SubjectSettingType[]>(settingValue);
            }
            return null;
        }


        private void determine_click(object sender, RoutedEventArgs e)
        {
            // OfType filters out anything that is not a SubjectSettingType, so the count and the
            // saved array cover only enum values. An empty choice shows a message and keeps the
            // dialog open.
            if (this.subjectSettingType.SelectedItems != null && this.subjectSettingType.SelectedItems.OfType<SubjectSettingType>().Count() > 0)
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.自定义生成标题元素选择, JsonConvert.SerializeObject(this.subjectSettingType.SelectedItems.OfType<SubjectSettingType>().ToArray()));
                // Setting DialogResult to true closes a dialog shown with ShowDialog and reports
                // success to the caller.
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("生成标题的元素不能为空");
            }
        }

        private void cancel_click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
