/*
 * Edits customs-declaration settings held by SettingBLL in one of two modes, chosen by
 * cbxDecalreShop. In mode 0, a single common DeclareSetterInfo is bound as DataContext. In mode 1,
 * a list of custom entries is shown in _data and edited through CustomDeclareSetter windows. The
 * constructor picks the starting mode by whether SettingBLL holds a single DeclareSetter. All
 * edits go to clones, and nothing is stored until OK_Click saves either _value or Values. Add,
 * Copy and Delete build a new array each time, so the Values setter raises PropertyChanged and the
 * grid gets a fresh ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace JSON.GTA.ControlLibrary
{
    public partial class DeclareSetter : BaseWindow, INotifyPropertyChanged
    {
        #region Property

        /// <summary>
        /// The common setting being edited: a clone of the stored one, or a new object whose ways
        /// are taken from the first custom entry.
        /// </summary>
        private readonly DeclareSetterInfo _value;
        /// <summary>
        /// The explicit event accessors below add and remove handlers on this field, and the
        /// attribute keeps it out of serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private DeclareSetterInfo[] _values;

        public DeclareSetterInfo[] Values
        {
            get
            {
                return _values;
            }

            set
            {
                // The check is by reference, so only assigning a new array raises the
                // notification; changing an element inside the array does not.
                if (_values != value)
                {
                    _values = value;
                    this.OnPropertyChanged("Values");
                }
            }
        }



        #endregion

        /// <summary>
        /// A shared list of percentage choices, also passed to every CustomDeclareSetter.
        /// </summary>
        Option[] list = new Option[100];

        private DeclareSetter()
        {
            InitializeComponent();
            cbxDeclareType.ItemsSource = Enum.GetValues(typeof(DeclareSetterInfo.DecalreReadType));
            cbxDecalreShop.ItemsSource = Enum.GetValues(typeof(DeclareSetterInfo.DecalreShopType));
            // The IOSS combo offers only these three members, not the whole enum.
            cbxIossType.ItemsSource = new DeclareSetterInfo.DecalreTexedType[] {
                DeclareSetterInfo.DecalreTexedType.FBA,
                DeclareSetterInfo.DecalreTexedType.SBSNoEU,
                DeclareSetterInfo.DecalreTexedType.SBSEU,
            };
            // val starts at 100 and drops by 1 on each pass, so list[0] is 1.0 ("100%") and
            // list[99] is 0.01 ("1%"); 0% is never offered.
            double val = 100;
            var two = 1;
            for (var i = 0; i < 100; i++)
            {
                list[i] = new Option(val / 100);
                val -= two;
            }
            declareWeightPer.ItemsSource = declareValuePer.ItemsSource = list;
            if (SettingBLL.CreateInstance().DeclareSetter != null)
            {
                DataContext = _value = SettingBLL.CreateInstance().DeclareSetter.Clone();
                cbxDecalreShop.SelectedIndex = 0;
                // Common mode starts with an empty custom list.
                Values = new DeclareSetterInfo[0];
                _data.ItemsSource = Values;
            }
            else
            {
                Values = SettingBLL.CreateInstance().DeclareSetters.Select(o => o.Clone()).ToArray();
                _data.ItemsSource = Values;
                DataContext = _value = new DeclareSetterInfo();
                // The new common setting takes its read way and EU way from the first stored
                // custom entry.
                _value.DecalreReadWay = Values.FirstOrDefault().DecalreReadWay;
                _value.DecalreEUWay = Values.FirstOrDefault().DecalreEUWay;
                cbxDecalreShop.SelectedIndex = 1;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selected IOSS item's text goes through ToEmun, with SBSNoEU as the second
                // argument.
                var iossType = cbxIossType.SelectedItem.ToString().ToEmun(DeclareSetterInfo.DecalreTexedType.SBSNoEU);
                if (iossType == DeclareSetterInfo.DecalreTexedType.FBA)
                {
                    // For FBA a notice is shown, but its answer is ignored and saving continues.
                    MessageBoxHelper.Confirm("提示", "报关设置成功，如需更新同步订单的报关金额，请前往订单模块中批处理按钮下批量获取产品的报关信息!");
                }
                if (cbxDecalreShop.SelectedIndex == 0)
                {
                    if (!string.IsNullOrWhiteSpace(_value.Error))
                    {
                        // Thrown here so the catch below shows the validation text and the dialog
                        // stays open.
                        throw new Exception(_value.Error);
                    }
                    SettingBLL.CreateInstance().SaveDeclareInfo(_value);
                    this.DialogResult = true;
                }
                else if (cbxDecalreShop.SelectedIndex == 1)
                {
                    // When this check fails, the user is asked to add entries and nothing is
                    // saved.
                    if (Values.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in Values)
                        {
                            // The dialog-wide read type and IOSS type overwrite every entry before
                            // the list is saved.
                            item.DecalreReadWay = cbxDeclareType.SelectedItem.ToString().ToEmun(DeclareSetterInfo.DecalreReadType.OfInvoice);
                            item.DecalreEUWay = iossType;
                        }
                        SettingBLL.CreateInstance().SaveDeclareInfo(Values);
                        this.DialogResult = true;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("请添加需要自定义的配置");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// The constructor is private, so this is the way in. Off the UI thread, it re-invokes
        /// itself through the Dispatcher and returns that result.
        /// </summary>
        public static bool? ShowDialog(Window owner)
        {
            if (Application.Current.IsUIThread())
            {
                return new DeclareSetter
                {
                    Owner = owner
                }.ShowDialog();
            }
            else
            {
                return Application.Current.Dispatcher.Invoke(new Func<Window, bool?>(ShowDialog), owner) as bool?;
            }
        }

        private void InsertArgument_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag selects a placeholder token that replaces the selection in toll;
            // unknown tags change nothing.
            var tag = (e.OriginalSource as MenuItem).Tag as string;
            switch (tag)
            {
                case "Cn":
                    toll.SelectedText = "[中文品名]";
                    break;

                case "En":
                    toll.SelectedText = "[英文品名]";
                    break;

                case "Sku":
                    toll.SelectedText = "[商家编码]";
                    break;

                case "Quantity":
                    toll.SelectedText = "[数量]";
                    break;

                default:
                    break;
            }
        }

        private void InsertArguments_Click(object sender, RoutedEventArgs e)
        {
            // Same tokens as InsertArgument_Click, but written into tolls.
            var tag = (e.OriginalSource as MenuItem).Tag as string;
            switch (tag)
            {
                case "Cn":
                    tolls.SelectedText = "[中文品名]";
                    break;

                case "En":
                    tolls.SelectedText = "[英文品名]";
                    break;

                case "Sku":
                    tolls.SelectedText = "[商家编码]";
                    break;

                case "Quantity":
                    tolls.SelectedText = "[数量]";
                    break;

                default:
                    break;
            }
        }

        private void cbxDecalreShop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Here SelectedItem itself is passed to ToEmun, not its ToString text; Common gives a
            // 500-wide window and any other type gives 900.
            var type = (sender as ComboBox).SelectedItem.ToEmun(DeclareSetterInfo.DecalreShopType.Common);
            if (type == DeclareSetterInfo.DecalreShopType.Common)
            {
                this.Width = 500;
            }
            else
            {
                this.Width = 900;
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            var tag = (sender as System.Windows.Documents.Hyperlink).Tag as DeclareSetterInfo;

            var type = this.cbxIossType.SelectedItem.ToString().ToEmun(DeclareSetterInfo.DecalreTexedType.SBSNoEU);
            // The entry is passed as the one to edit; the result is not checked and Values is not
            // replaced.
            var wind = new CustomDeclareSetter(list, Values, type, tag);
            wind.ShowDialog();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var tag = (sender as System.Windows.Documents.Hyperlink).Tag as DeclareSetterInfo;

            var type = this.cbxIossType.SelectedItem.ToString().ToEmun(DeclareSetterInfo.DecalreTexedType.SBSNoEU);

            // The entry goes in as the fifth argument with null as the edited entry; on OK the
            // returned DeclareSetter is appended as a new item.
            var wind = new CustomDeclareSetter(list, Values, type, null, tag);
            if (wind.ShowDialog() == true)
            {
                var array = Values.ToList();
                array.Add(wind.DeclareSetter);
                _data.ItemsSource = Values = array.ToArray();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {

            var tag = (sender as System.Windows.Documents.Hyperlink).Tag as DeclareSetterInfo;
            var array = Values.ToList(); ;
            // List.Remove drops only the first entry equal to tag.
            array.Remove(tag);
            _data.ItemsSource = Values = array.ToArray();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var type = this.cbxIossType.SelectedItem.ToString().ToEmun(DeclareSetterInfo.DecalreTexedType.SBSNoEU);

            var wind = new CustomDeclareSetter(list, Values, type);
            if (wind.ShowDialog() == true)
            {
                var array = Values.ToList();
                array.Add(wind.DeclareSetter);
                _data.ItemsSource = Values = array.ToArray();
            }
        }

        public class Option
        {
            public Option(double val)
            {
                // The "0%" format scales the fraction, so 0.35 shows as "35%".
                this.Name = val.ToString("0%");
                this.Value = val;
            }
            public string Name { get; private set; }

            public double Value { get; private set; }
        }
    }
}
