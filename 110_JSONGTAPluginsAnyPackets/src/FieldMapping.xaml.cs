/*
 * Shows a modal WPF dialog that lets the user map each incoming field to one of the given column
 * names and pick primary-key columns. The static ShowDialog makes sure the window runs on the
 * application's dispatcher thread. There it builds the window through the constructor, which
 * blanks field mappings whose column is not in the list. It then packs the fields, column names,
 * selected keys and a cancel flag into a Result. Closing without an OK result asks for
 * confirmation first.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Plugins.CrossPlatform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Plugins.AnyPackets
{
    /// <summary>
    /// FieldMapping.xaml 的交互逻辑
    /// </summary>
    public partial class FieldMapping : BaseWindow
    {

        /// <summary>
        /// A choice in a field's column list, where one extra empty entry stands for no column.
        /// </summary>
        private class Column
        {
            public string Value { get; private set; }
            public string Title { get { return IsEmpty ? lang.EmptyColumnName : Value; } }
            public bool IsEmpty { get; private set; }
            public static Column[] CreateInstances(string[] columnNanes)
            {
                // The extra slot at index 0 holds the empty entry, so ["A","B"] becomes [empty, A,
                // B], and the empty entry's Title shows lang.EmptyColumnName.
                Column[] columns = new Column[columnNanes.Length + 1];
                columns[0] = new Column { IsEmpty=true, Value= string.Empty };
                for (int i=0; i< columnNanes.Length; i++)
                {
                    columns[i+1] = new Column { Value = columnNanes[i], IsEmpty = false };
                }
                return columns;
            }
        }

        public string[] ColumnNames { get; private set; }

        public IEnumerable Columns { get; private set; }

        private FieldMapping():base()
        {
            InitializeComponent();
        }

        private FieldMapping(ref IFieldInfo[] fields, ref string[] columnNames):this()
        {
            foreach (var field in fields)
            {
                // A field whose ColumnName is null, empty or not in columnNames is reset to
                // string.Empty, the same value as the empty Column's Value.
                if (string.IsNullOrEmpty(field.ColumnName) || !columnNames.Contains(field.ColumnName))
                {
                    field.ColumnName = string.Empty;
                }
            }
            primaryKey.ItemsSource =(ColumnNames = columnNames);
            itemsControl.ItemsSource = (Fields = fields);
            // Must follow the assignment of ColumnNames above, since CreateInstances reads that
            // property.
            Columns = Column.CreateInstances(ColumnNames);
        }

        public IFieldInfo[] Fields { get; private set; }

        public string[] PrimaryKeyColumnNames
        {
            get
            {
                // Gives null rather than an empty array when the list box has no selection
                // collection.
                if(primaryKey.SelectedItems != null)
                {
                    return primaryKey.SelectedItems.OfType<string>().ToArray();
                }
                return null;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Any close without DialogResult true, including Cancel and the window's close button,
            // asks the user to confirm, and declining sets e.Cancel so the dialog stays open.
            if (!(this.DialogResult==true) && !MessageBoxHelper.Confirm(lang.ConfirmCancelImportMessage))
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        public class Result
        {
            public IFieldInfo[] Fields { get; private set; }
            public string[] ColumnNames { get; private set; }
            public string[] PrimaryKeyColumnNames { get; private set; }
            public bool IsCancel { get; private set; }

            public Result(IFieldInfo[] fields,string[] columnNames,string[] primaryKeyColumnNames,bool isCancel)
            {
                PrimaryKeyColumnNames= primaryKeyColumnNames;
                IsCancel = isCancel;
                Fields = fields;
                ColumnNames= columnNames;
            }
        }

        public static Result ShowDialog(IFieldInfo[] fields,string[] columnNames)
        {
            // The window is only built on the dispatcher thread, and calls from other threads
            // re-enter this method through the blocking Dispatcher.Invoke.
            if (Application.Current.Dispatcher.Thread.ManagedThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                var win = new FieldMapping(ref fields, ref columnNames);
                // IsCancel is true whenever ShowDialog returns false or null.
                var result =new Result(fields, columnNames, win.PrimaryKeyColumnNames,(win.ShowDialog() != true));
                win = null;
                return result;
            }
            else
            {
                return Application.Current.Dispatcher.Invoke(new Func<IFieldInfo[], string[], Result>(ShowDialog), fields, columnNames) as Result;
            }
        }
        
    }
}
