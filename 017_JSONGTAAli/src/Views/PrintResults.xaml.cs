/*
 * Shows the result of a print run: a title with the total, success and failure counts, and the
 * failed orders' waybill numbers joined into one comma-separated string. The window keeps two
 * callbacks supplied by the caller. One button passes the joined text to the first callback and
 * then runs the second. A menu item copies the same text to the clipboard, and another button
 * closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Security.Cryptography;
using JSON.GTA.CaptureData;
using JSON.GTA.Caching;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BasicLibrary;
using System.ComponentModel;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Interaction logic for PrintResults.xaml
    /// </summary>
    public partial class PrintResults : BaseWindow
    {

        private PrintResultsViewModels viewModels;
        /// <summary>
        /// Receives DisplayData when Button1 is clicked.
        /// </summary>
        public Action<string> Action;
        /// <summary>
        /// Runs after Action, with no argument.
        /// </summary>
        public Action Actions;
        public PrintResults(Action actions, int Count,List<string> datas,Action<string> action)
        {
            InitializeComponent();
            Action = action;
            Actions = actions;
            // The view model is kept in a field as well as set as DataContext, so the click
            // handlers can read DisplayData.
            this.DataContext = viewModels = new PrintResultsViewModels(Count, datas);
        }

      

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
          
            ClipboardUtility.SetText(viewModels.DisplayData);

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            // Order matters: the text callback always runs before the parameterless one.
            Action.Invoke(viewModels.DisplayData);

            Actions.Invoke();
        }
    }

    class PrintResultsViewModels : INotifyPropertyChanged
    {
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
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private List<string> _datas;
        public List<string> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }
        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// DisplayData is computed on every read and raises no change notification. For example,
        /// Datas ["A1", "B2"] gives "A1,B2".
        /// </summary>
        public string DisplayData
        {
            get { return string.Join(",", Datas); }
        }

        public PrintResultsViewModels(int count, List<string> datas)
        {
            Datas = datas;
            Convert(count);

        }

        private void Convert(int count)
        {
            // The success count is the total minus the failures. For example, count 10 with three
            // waybill numbers in Datas gives 10 printed, 7 succeeded and 3 failed.
            Title = string.Format("打印订单{0}个，成功{1}个，失败订单的运单号如下共{2}个:", count, count - this.Datas.Count, this.Datas.Count);
        }


    }
}
