/*
 * Code-behind for a channel-selection dialog that lists YwChannel items in a list box. In hidden
 * mode it also offers select-all and invert buttons and a hide count. Given the ids currently
 * hidden, the constructor preselects each listed channel not among them, and HideCount tracks how
 * many listed channels stay unselected. OK needs at least one selection, after which SelectedItems
 * hands the chosen channels to the caller.
 */
using JSON.GTA.ControlLibrary;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Yanwen
{
    /// <summary>
    /// WarehouseOrderFilterDialog.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseOrderFilterDialog : BaseWindow, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public WarehouseOrderFilterDialog(List<YwChannel> itemsSource, bool isHidden, string[] hiddenLogistics = null)
        {
            InitializeComponent();

            this.listBox.ItemsSource = itemsSource;

            // HideCount starts from the number of hidden ids passed in, counting ids that no
            // listed channel has.
            this.HideCount = hiddenLogistics == null ? 0 : hiddenLogistics.Length;
            if (isHidden)
            {
                this.Title = "请勾选要显示的发货渠道";
                btnInvertSelect.Visibility = Visibility.Visible;
                btnSelectALL.Visibility = Visibility.Visible;
                txtShowCount.Visibility = Visibility.Visible;
                // Toggling each listed id against the hidden list leaves the ids of visible
                // channels plus any hidden ids not listed. Example: channels A, B, C with hidden
                // {B} give {A, C}.
                if (hiddenLogistics != null && hiddenLogistics.Count() > 0)
                {
                    List<string> outss = hiddenLogistics.ToList();
                    foreach (var item in itemsSource)
                    {
                        if (outss.Contains(l => l == item.Id))
                        {
                            outss.Remove(item.Id);
                        }
                        else
                        {
                            outss.Add(item.Id);
                        }
                    }
                    List<YwChannel> listchannel = new List<YwChannel>();
                    // Ids with no matching listed channel are dropped here, so only real items are
                    // selected.
                    foreach (var serviceID in outss)
                    {
                        var c = itemsSource.FirstOrDefault(l => l.Id == serviceID);
                        if (c != null)
                        {
                            listchannel.Add(c);
                        }
                    }

                    this.listBox.SelectedItems.Clear();
                    if (listchannel.Count > 0)
                    {
                        foreach (var lc in listchannel)
                        {
                            this.listBox.SelectedItems.Add(lc);
                        }
                    }
                    this.listBox.IsEnabled = true;
                    return;
                }
                // With no hidden ids, every channel starts selected; outside hidden mode, nothing
                // is preselected.
                listBox.SelectAll();
            }

        }
        /// <summary>
        ///  选中的数据
        /// </summary>
        public YwChannel[] SelectedItems
        {
            get
            {
                return this.listBox.SelectedItems.Cast<YwChannel>().ToArray();
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {

            // With no selection, a message is shown and the dialog stays open.
            if (this.listBox.SelectedItem != null)
            {
                this.DialogResult = true;
                return;
            }

            MessageBoxHelper.ShowMessage(Lang.NoSelectOption);

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            this.listBox.SelectAll();
            // HideCount is recomputed as listed items minus selected items after each selection
            // change made here.
            this.HideCount = this.listBox.Items.Count - this.listBox.SelectedItems.Count;
        }

        private void InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            // Toggles every item's selection. Example: with A selected among A, B, C, the result
            // is B and C selected and HideCount 1.
            foreach (var item in this.listBox.Items)
            {
                if (this.listBox.SelectedItems.Contains(item))
                {
                    this.listBox.SelectedItems.Remove(item);
                }
                else
                {
                    this.listBox.SelectedItems.Add(item);
                }
            }
            this.HideCount = this.listBox.Items.Count - this.listBox.SelectedItems.Count;
        }

        private int hideCount;
        public int HideCount
        {
            get { return hideCount; }
            set
            {
                if (hideCount != value)
                {
                    hideCount = value;
                    this.OnPropertyChanged("HideCount");
                }
            }
        }



        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Recomputes HideCount whenever a checkbox is checked.
            this.HideCount = this.listBox.Items.Count - this.listBox.SelectedItems.Count;
        }
    }
}
