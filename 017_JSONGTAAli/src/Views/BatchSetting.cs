/*
 * Dialog for choosing batch operations: whether to translate and into which language, plus weight,
 * CKG, declare-info and SKU options. The constructor restores the checkbox states from a JSON bool
 * array in the settings file named by Key. OK saves the current states back to that file and
 * closes with DialogResult true, but only if at least one option is chosen. The caller reads the
 * choices through the read-only properties after ShowDialog returns.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.IO;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// BatchSetting.xaml 的交互逻辑
    /// </summary>
    public partial class BatchSetting : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// The constructor reads the settings file resolved from this key and OK_Click writes to
        /// it, so both work on the same file.
        /// </summary>
        public const string Key = "Ali.BatchSetting";
        public BatchSetting()
        {
            InitializeComponent();

            // isTranslate maps these display strings to language codes, so the two lists must stay
            // in step.
            this.cbxTranslate.ItemsSource = new string[] { "中文", "英文" };
            cbxTranslate.SelectedIndex = 0;
            // With no settings file the language combo starts disabled. An empty or whitespace
            // file skips the restore altogether.
            if (File.Exists(AppUtility.GetSettingFileName(Key)))
            {
                if (!string.IsNullOrWhiteSpace(File.ReadAllText(AppUtility.GetSettingFileName(Key))))
                {
                    // Any failure while deserializing or applying the array is swallowed. Entries
                    // already applied keep their restored values and the rest keep their defaults.
                    try
                    {
                        // Array positions map to checkboxes in the same order OK_Click writes
                        // them: 0 translate, 1 weight, 2 CKG, 3 declare info, 4 SKU. A shorter
                        // array restores only its leading entries, and any index past 4 matches no
                        // case.
                        bool[] bools = SerializeHelper.Deserialize<bool[]>(AppUtility.GetSettingFileName(Key), SerializeType.Json);
                        for (int i = 0; i < bools.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    // The assignment sets the checkbox, and its result decides in
                                    // the same step whether the language combo is enabled.
                                    if ((IsTranslateProduct.IsChecked = bools[i]) == true)
                                    {
                                        this.cbxTranslate.IsEnabled = true;
                                    }
                                    else
                                    {
                                        this.cbxTranslate.IsEnabled = false;
                                    }
                                    break;
                                case 1:
                                    IsWeight.IsChecked = bools[i];
                                    break;
                                case 2:
                                    IsCKG.IsChecked = bools[i];
                                    break;
                                case 3:
                                    IsDeclareInfo.IsChecked = bools[i];
                                    break;
                                case 4:
                                    IsSku.IsChecked = bools[i];
                                    break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                this.cbxTranslate.IsEnabled = false;
            }
        }

        private void IsTranslateProduct_Checked(object sender, RoutedEventArgs e)
        {
            var ckBox = sender as System.Windows.Controls.CheckBox;
            if (ckBox != null)
            {
                // The language combo is usable only while the translate box is checked; unchecked
                // or indeterminate disables it.
                if (ckBox.IsChecked == true)
                {
                    this.cbxTranslate.IsEnabled = true;
                }
                else
                {
                    this.cbxTranslate.IsEnabled = false;
                }
            }
        }

        public string isTranslate
        {
            get
            {
                if (IsTranslateProduct.IsChecked == true)
                {
                    // "中文" maps to "CN" and "英文" to "EN". An unchecked translate box, or any other
                    // item, yields an empty string.
                    switch (this.cbxTranslate.SelectedItem.ToString())
                    {
                        case "中文":
                            return "CN";
                        case "英文":
                            return "EN";
                        default:
                            break;
                    }
                }
                return string.Empty;
            }
        }

        public bool isWeight
        {
            get
            {
                // An indeterminate (null) checkbox counts as false here and in the other option
                // properties.
                return IsWeight.IsChecked == true;
            }
        }

        public bool isCKG
        {
            get
            {
                return IsCKG.IsChecked == true;
            }
        }

        public bool isDeclareInfo
        {
            get
            {
                return IsDeclareInfo.IsChecked == true;
            }
        }

        public bool isSku
        {
            get
            {
                return IsSku.IsChecked == true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // At least one option must be chosen. With everything unchecked the prompt is shown
            // and the dialog stays open.
            if (isTranslate != string.Empty || isWeight || isCKG || isDeclareInfo || isSku)
            {
                // Null states are stored as false, and the element order must match the switch in
                // the constructor.
                bool[] bools = { IsTranslateProduct.IsChecked??false, IsWeight.IsChecked ?? false, IsCKG.IsChecked ?? false, IsDeclareInfo.IsChecked ?? false, IsSku.IsChecked ?? false };
                SerializeHelper.Serialize(bools, AppUtility.GetSettingFileName(Key), SerializeType.Json);
                // Setting DialogResult on a window shown with ShowDialog closes it and makes
                // ShowDialog return true.
                this.DialogResult = true;
            }
            else
            {
                txtMessage.Text = "请选择要操作的项";
            }
        }

    }
}
