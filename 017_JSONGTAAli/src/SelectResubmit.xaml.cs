/*
 * Dialog that lists resubmit candidates and returns the ones the user selects. The constructor
 * builds a SelectResubmitViewModels, which attaches each candidate's submit records, looked up by
 * shop and Number, before the array is exposed for binding. Selection lives in the packageList
 * control; SelectedItems reads it back, and the button closes the dialog with DialogResult true.
 */
using System;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali
{
    /// <summary>
    /// SelectResubmit.xaml 的交互逻辑
    /// </summary>
    public partial class SelectResubmit : BaseWindow
    {
        SelectResubmitViewModels ViewModels;
        public SelectResubmit(SelectResubmitClass[] resubmitClasses)
        {
            InitializeComponent();
            this.DataContext = ViewModels = new SelectResubmitViewModels(resubmitClasses);

        }


        /// <summary>
        /// Select-all check box: checked selects every row, while unchecked or indeterminate clears
        /// the selection.
        /// </summary>
        private void PacketListSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                packageList.SelectAll();
            }
            else
            {
                packageList.UnselectAll();
            }
        }

        public SelectResubmitClass[] SelectedItems
        {
            get
            {
                // OfType skips selected entries that are not SelectResubmitClass; an empty
                // selection gives an empty array.
                var src = packageList.SelectedItems.OfType<SelectResubmitClass>();
                if (src == null)
                {
                    return null;
                }

                return src.ToArray();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }
    }

    public class SelectResubmitViewModels : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        // Invoke the property changed event if there are handlers attached
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private SelectResubmitClass[] _selectResubmitClass;

        public SelectResubmitClass[] SelectResubmitClass
        {
            get { return _selectResubmitClass; }
            set
            {
                // Notification is raised only when a different array instance is assigned.
                if (_selectResubmitClass != value)
                {
                    _selectResubmitClass = value;
                    OnPropertyChanged("SelectResubmitClass");
                }
            }
        }
        SubmitRecordBLL submitRecordBLL;
        public SelectResubmitViewModels(SelectResubmitClass[] resubmitClasses)
        {
            submitRecordBLL = JSON.GTA.Ali.BLL.SubmitRecordBLL.Current;
            this.Load(resubmitClasses);
        }


        /// <summary>
        /// Fills AliSubmitRecords on the passed objects in place, then assigns the array so
        /// bindings see the loaded records.
        /// </summary>
        public void Load(SelectResubmitClass[] resubmitClasses)
        {
            foreach (var resubmitClass in resubmitClasses)
            {
                resubmitClass.AliSubmitRecords = submitRecordBLL.SelectSubmitRecordPackageID(resubmitClass.CurrentShop, resubmitClass.Number);
            }
            this.SelectResubmitClass = resubmitClasses;
        }

    }



}
