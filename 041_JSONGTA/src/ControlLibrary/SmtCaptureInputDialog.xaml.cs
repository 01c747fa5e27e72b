/*
 * Modal input dialog that reads a string, integer or decimal value plus a start and end interval
 * picked from 1 to 120, and in gather mode also package weight and size. The static
 * ShowInputDialog overloads build it, lay out the text box for one or many lines, show it and hand
 * back the value joined with the two interval choices. Validation runs through IDataErrorInfo:
 * OK_Click reads Error, which runs the indexer over six fields. Only when all six pass does it
 * save the package settings and close with true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SmtCaptureInputDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SmtCaptureInputDialog : BaseWindow, IDataErrorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors; OnPropertyChanged invokes
        /// it only when a handler is attached.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Used when gather mode is off or no stored setting exists: weight 0.5 and a size of 10 by
        /// 5 by 10.
        /// </summary>
        private double _packageWeight = 0.5;
        private int _packageWidth = 10;
        private int _packageHeight = 5;
        private int _packageLength = 10;

        /// <summary>
        /// Chooses how the indexer checks Value: String only requires non-blank text, while Int and
        /// Double also require it to parse.
        /// </summary>
        private enum ValueType
        {
            String,
            Int,
            Double
        }

        private bool IsGathers;
        /// <summary>
        /// Every entry point reaches this constructor through the chained one below, so the
        /// interval lists are filled before any setting is read.
        /// </summary>
        private SmtCaptureInputDialog()
        {
            InitializeComponent();
            GetTimes();
        }
        ValueType _type;
        /// <summary>
        /// Gather mode shows the forecast check box and restores it from IsGather.txt, where '1'
        /// means checked. It also overwrites the package defaults with the JSON stored under
        /// CollectPackageInfoSetting.
        /// </summary>
        private SmtCaptureInputDialog(ValueType type, bool IsGather) : this()
        {
            //采集时读取缓存的设置,否则使用默认值
            if (IsGather == true)
            {
                this.IsForecast.Visibility = Visibility.Visible;
                string settingfile = Path.Combine(AppUtility.SettingsPath, "IsGather.txt");
                if (File.Exists(settingfile) && File.ReadAllText(settingfile) == "1")
                    this.IsForecast.IsChecked = true;

                //这里从数据库获取采集设置
                string str = SettingBLL.CreateInstance().GetSetting(SettingKeys.CollectPackageInfoSetting);

                // Only a non-blank stored setting is parsed; the four keys written by Conver are
                // read back here.
                if (!string.IsNullOrWhiteSpace(str))
                {
                    JObject json = JObject.Parse(str);
                    PackageHeight = json.Value<int>("PackageHeight");
                    PackageWidth = json.Value<int>("PackageWidth");
                    PackageLength = json.Value<int>("PackageLength");
                    PackageWeight = json.Value<double>("PackageWeight");
                }
            }
            _type = type;
            IsGathers = IsGather;
        }

        /// <summary>
        /// Dependency property backing the input text box; ShowInputDialog seeds it before showing
        /// and reads it after OK.
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // "采集" 弹窗设置以下相关属性!
        #region 采集二级弹窗选项
        /// <summary>
        /// 间隔时间设置
        /// </summary>
        public List<string> StartTime
        {
            get { return (List<string>)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }
        public List<string> EndTime
        {
            get { return (List<string>)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        /// <summary>
        /// Builds the strings '1' through '120' and assigns the same list instance to both
        /// StartTime and EndTime.
        /// </summary>
        public void GetTimes()
        {
            List<string> itemsSource = new List<string>();
            for (int i = 1; i <= 120; i++)
            {
                itemsSource.Add(i.ToString());
            }
            this.StartTime = this.EndTime = itemsSource;
        }
        /// <summary>
        /// 包裹重量
        /// </summary>
        public double PackageWeight
        {
            get { return _packageWeight; }
            // Each package setter raises PropertyChanged only when the value actually changes.
            set { if (_packageWeight != value) { _packageWeight = value; OnPropertyChanged("PackageWeight"); } }
        }
        /// <summary>
        /// 包裹宽度
        /// </summary>
        public int PackageWidth
        {
            get { return _packageWidth; }
            set { if (_packageWidth != value) { _packageWidth = value; OnPropertyChanged("PackageWidth"); } }
        }
        /// <summary>
        /// 包裹高度
        /// </summary>
        public int PackageHeight
        {
            get { return _packageHeight; }
            set { if (_packageHeight != value) { _packageHeight = value; OnPropertyChanged("PackageHeight"); } }
        }
        /// <summary>
        /// 包裹长度
        /// </summary>
        public int PackageLength
        {
            get { return _packageLength; }
            set { if (_packageLength != value) { _packageLength = value; OnPropertyChanged("PackageLength"); } }
        }
        #endregion
        /// <summary>
        /// Error is empty only when every field passes. In that case the package settings are
        /// saved, in either mode, before closing; otherwise all messages are shown at once.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            string errorMessage = Error;
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                //这里用于保存设置到数据库!
                Conver();
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(errorMessage);
            }
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        //保存采集设置
        public void Conver()
        {
            // Serialises an anonymous object, so the JSON keys are the property names the
            // constructor reads back, e.g.
            // {"PackageWeight":0.5,"PackageWidth":10,"PackageHeight":5,"PackageLength":10}.
            var z = new { PackageWeight, PackageWidth, PackageHeight, PackageLength };
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.CollectPackageInfoSetting, JsonConvert.SerializeObject(z));
        }

        public string Error
        {
            get
            {
                // Runs the indexer for six fields and joins the non-empty messages with commas; an
                // all-valid dialog yields an empty string.
                string[] info = new string[] { this["Value"], this["EndTime"], this["PackageWeight"], this["PackageWidth"], this["PackageHeight"], this["PackageLength"] };
                return string.Join(",", info.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the message for one field, or an empty string when it passes; names not listed
        /// here always pass.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Value")
                {
                    if (string.IsNullOrWhiteSpace(Value))
                    {
                        return lang.EmptyValueMessage;
                    }
                    // String needs no parse check, so it has no case here.
                    switch (_type)
                    {
                        case ValueType.Int:
                            int intResult;
                            if (!int.TryParse(Value, out intResult))
                                return lang.NoIntMessage;
                            break;
                        // A failed decimal parse reuses the integer message.
                        case ValueType.Double:
                            double doubleResult;
                            if (!double.TryParse(Value, out doubleResult))
                                return lang.NoIntMessage;
                            break;
                    }
                }
                else if (columnName == "EndTime")
                {
                    // Reads the current choices of the start and end combo boxes; a start later
                    // than the end fails, e.g. 30 and 10, while equal values pass.
                    int start = int.Parse(this.start.SelectedItem.ToString());
                    int end = int.Parse(this.end.SelectedItem.ToString());
                    if (start > end) return "时间间隔填写有误!";
                }
                else if (columnName == "PackageWeight")
                {
                    // Zero or negative package values are reported with the empty-value message.
                    if (PackageWeight <= 0)
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                else if (columnName == "PackageWidth")
                {
                    if (PackageWidth <= 0)
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                else if (columnName == "PackageHeight")
                {
                    if (PackageHeight <= 0)
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                else if (columnName == "PackageLength")
                {
                    if (PackageLength <= 0)
                    {
                        return lang.EmptyValueMessage;
                    }
                }

                return string.Empty;
            }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(SmtCaptureInputDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(List<string>), typeof(SmtCaptureInputDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(List<string>), typeof(SmtCaptureInputDialog), new PropertyMetadata(null));

        /// <summary>
        /// Core of every overload: builds the dialog and switches the text box between a tall,
        /// resizable multi-line layout and a single 21-pixel line. It then seeds Value and shows
        /// the window modally.
        /// </summary>
        private static bool ShowInputDialog(string title, ValueType type, bool isMultiLine, ref string value, bool IsGather = false)
        {
            var inputDialog = new SmtCaptureInputDialog(type, IsGather);
            inputDialog.Title = title;
            if (isMultiLine)
            {
                inputDialog.key.Margin = new Thickness(5);
                inputDialog.key.VerticalAlignment = VerticalAlignment.Stretch;
                inputDialog.Height = 500;
                inputDialog.Width = 600;
                inputDialog.ResizeMode = ResizeMode.CanResizeWithGrip;
                inputDialog.key.AcceptsReturn = true;
                inputDialog.key.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                inputDialog.key.Height = 21;
                inputDialog.Height = 100;
                inputDialog.key.AcceptsReturn = false;
                inputDialog.key.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            inputDialog.Value = value;
            bool result;
            bool? dialogResult = inputDialog.ShowDialog();
            // True only for DialogResult true; Cancel or closing the window returns false and
            // leaves value unchanged.
            bool flag = dialogResult.GetValueOrDefault() == true && dialogResult.HasValue;
            if (flag)
            {
                //返回输入值及间隔时间
                string[] condition = { inputDialog.Value, inputDialog.start.SelectedItem.ToString(), inputDialog.end.SelectedItem.ToString() };
                value = string.Join(",", condition);
                result = true;
            }
            else
            {
                result = false;
            }
            inputDialog = null;
            return result;
        }

        /// <summary>
        /// Single-line string input outside gather mode.
        /// </summary>
        public static bool ShowInputDialog(string title, ref string value)//主界面或明细中采集单号调用的弹窗 ShowInputDialog
        {
            return ShowInputDialog(title, false, ref value);
        }

        /// <summary>
        /// IsGather true turns on gather mode, with the forecast option and the stored package
        /// settings.
        /// </summary>
        public static bool ShowInputDialog(string title, bool isMultiLine, ref string value, bool IsGather = false)//SMT采集界面和SMT面单采集弹窗
        {
            return ShowInputDialog(title, ValueType.String, isMultiLine, ref value, IsGather);
        }

        /// <summary>
        /// On OK the returned string is parsed back into value; on cancel value is set to 0 rather
        /// than kept.
        /// </summary>
        public static bool ShowInputDialog(string title, ref int value)
        {
            string val = value.ToString();
            if (ShowInputDialog(title, ValueType.Int, false, ref val))
            {
                value = int.Parse(val);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }

        /// <summary>
        /// Same flow as the integer form, with the Double check and double.Parse.
        /// </summary>
        public static bool ShowInputDialog(string title, ref double value)
        {
            string val = value.ToString();
            if (ShowInputDialog(title, ValueType.Double, false, ref val))
            {
                value = double.Parse(val);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }

        /// <summary>
        /// Focusing and selecting the text lets typing replace the prefilled value.
        /// </summary>
        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            key.Focus();
            key.SelectAll();
        }

        /// <summary>
        /// Saves the forecast choice at once, as '1' or '0', for the next dialog opened in gather
        /// mode.
        /// </summary>
        private void IsForecast_Click(object sender, RoutedEventArgs e)
        {
            string settingfile = Path.Combine(AppUtility.SettingsPath, "IsGather.txt");
            File.WriteAllText(settingfile, this.IsForecast.IsChecked == true ? "1" : "0");
        }
    }
}
