/*
 * Dialog that collects settings for a table through a nested view model bound as its DataContext.
 * The view model holds row and column counts, size, border and alignment values with defaults,
 * plus fixed arrays of choices for units and alignments, and keeps the isInsert flag it is given
 * as the read-only IsInsert. Each of its setters raises PropertyChanged only when the value
 * changes. The OK command stays disabled until both counts are positive and, when run, closes the
 * dialog with DialogResult true while the chosen values remain in ViewModel.
 */
using JSON.GTA.ControlLibrary.Editor.Model;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace JSON.GTA.ControlLibrary.Editor.View
{
    /// <summary>
    /// Table.xaml 的交互逻辑
    /// </summary>
    public partial class Table : BaseWindow
    {
        public Table(bool isInsert)
        {
            // The view model is created and set as DataContext before InitializeComponent, so
            // bindings in the markup find it as soon as they are created.
            DataContext = ViewModel = new TableViewModel(isInsert);
            InitializeComponent();
        }

        public TableViewModel ViewModel
        {
            get; private set;
        }

        #region 命令

        /// <summary>
        /// Setting DialogResult closes the dialog and makes ShowDialog return true.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With the defaults of 5 by 5 OK is enabled; setting either count to 0 or a negative
            // number disables it.
            e.CanExecute = ViewModel.Cols > 0 && ViewModel.Rows > 0;
        }

        #endregion

        #region ViewModel
        /// <summary>
        /// Public and exposed through the ViewModel property, so code outside the dialog can read
        /// the chosen settings.
        /// </summary>
        public class TableViewModel : System.ComponentModel.INotifyPropertyChanged
        {

            /// <summary>
            /// Fixed option lists for the view to offer: two width units, and for each alignment a
            /// Default plus three positions.
            /// </summary>
            public string[] Units { get; private set; } = new string[] { "%", "px" };
            public Model.TextAlign[] TextAligns { get; private set; } = new TextAlign[] { Model.TextAlign.Default, Model.TextAlign.Left, Model.TextAlign.Center, Model.TextAlign.Right };
            public Model.VerticalAlign[] VerticalAligns { get; private set; } = new VerticalAlign[] { Model.VerticalAlign.Default, Model.VerticalAlign.Top, Model.VerticalAlign.Middle, Model.VerticalAlign.Bottom };

            public TableViewModel(bool isInsert)
            {
                IsInsert = isInsert;
            }

            #region INotifyPropertyChanged Members

            /// <summary>
            /// The handler list lives in a field marked NonSerialized, so binary serialization of
            /// the view model would skip subscribers; the event's add and remove accessors route to
            /// this field.
            /// </summary>
            [NonSerialized] private PropertyChangedEventHandler _propertyChanged;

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

            #endregion

            /// <summary>
            /// Set once from the constructor and read-only afterwards.
            /// </summary>
            public bool IsInsert { get; private set; }
            private int _cols = 5;
            /// <summary>
            /// 列数
            /// </summary>
            public int Cols
            {
                get { return _cols; }
                set
                {
                    if (_cols != value)
                    {
                        _cols = value;
                        OnPropertyChanged("Cols");
                    }
                }
            }
            private int _rows = 5;
            /// <summary>
            /// 行数
            /// </summary>
            public int Rows
            {
                get { return _rows; }
                set
                {
                    if (_rows != value)
                    {
                        _rows = value;
                        OnPropertyChanged("Rows");
                    }
                }
            }
            /// <summary>
            /// Nullable and starting at 600, read together with WidthUnit, which starts as px and
            /// matches one of the Units entries.
            /// </summary>
            private int? _width = 600;
            public int? Width
            {
                get { return _width; }
                set
                {
                    if (_width != value)
                    {
                        _width = value;
                        OnPropertyChanged("Width");
                    }
                }
            }
            private string _widthUnit = "px";
            public string WidthUnit
            {
                get { return _widthUnit; }
                set
                {
                    if (_widthUnit != value)
                    {
                        _widthUnit = value;
                        OnPropertyChanged("WidthUnit");
                    }
                }
            }
            /// <summary>
            /// Starts as null, while Width starts at 600.
            /// </summary>
            private int? _height;
            public int? Height
            {
                get { return _height; }
                set
                {
                    if (_height != value)
                    {
                        _height = value;
                        OnPropertyChanged("Height");
                    }
                }
            }
            /// <summary>
            /// The border starts 1 wide and black.
            /// </summary>
            private int _borderWidth = 1;
            public int BorderWidth
            {
                get { return _borderWidth; }
                set
                {
                    if (_borderWidth != value)
                    {
                        _borderWidth = value;
                        OnPropertyChanged("BorderWidth");
                    }
                }
            }
            private Color _borderColor = Colors.Black;
            public Color BorderColor
            {
                get { return _borderColor; }
                set
                {
                    if (_borderColor != value)
                    {
                        _borderColor = value;
                        OnPropertyChanged("BorderColor");
                    }
                }
            }

            /// <summary>
            /// No initializer, so the alignment starts at the enum's default value, whichever
            /// member that is.
            /// </summary>
            private Model.TextAlign _textAlign;
            /// <summary>
            /// 文字对齐
            /// </summary>
            public Model.TextAlign TextAlign
            {
                get { return _textAlign; }
                set
                {
                    if (_textAlign != value)
                    {
                        _textAlign = value;
                        OnPropertyChanged("TextAlign");
                    }
                }
            }
            private Model.VerticalAlign _verticalAlign;
            /// <summary>
            /// 垂直对齐
            /// </summary>
            public Model.VerticalAlign VerticalAlign
            {
                get { return _verticalAlign; }
                set
                {
                    if (_verticalAlign != value)
                    {
                        _verticalAlign = value;
                        OnPropertyChanged("VerticalAlign");
                    }
                }
            }
        }

        #endregion
    }
}
