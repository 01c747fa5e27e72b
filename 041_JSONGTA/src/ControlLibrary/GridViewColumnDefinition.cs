/*
 * Attached properties that tag GridView columns with a key, a title and a visibility flag, and a
 * GridViewColumnInfo that gathers those tags plus the column width into one object per column.
 * GridViewColumnInfo copies the values once, in its constructor. Later changes to the column are
 * not reflected, since every property has a private setter that is only written there.
 */
using JSON.GTA.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public class GridViewColumnExt
    {
        /// <summary>
        /// 键
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.RegisterAttached("Key", typeof(string), typeof(GridViewColumnExt), new PropertyMetadata(null));

        public static string GetKey(GridViewColumn obj)
        {
            return (string)obj.GetValue(KeyProperty);
        }

        public static void SetKey(GridViewColumn obj, string value)
        {
            obj.SetValue(KeyProperty, value);
        }

        /// <summary>
        /// 标题
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.RegisterAttached("Title", typeof(string), typeof(GridViewColumnExt), new PropertyMetadata(null));

        public static string GetTitle(GridViewColumn obj)
        {
            return (string)obj.GetValue(TitleProperty);
        }

        public static void SetTitle(GridViewColumn obj, string value)
        {
            obj.SetValue(TitleProperty, value);
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(GridViewColumnExt), new PropertyMetadata(true));

        public static bool GetIsVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsVisibleProperty);
        }

        public static void SetIsVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVisibleProperty, value);
        }
    }

    public class GridViewColumnInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Throws ArgumentNullException for a null column; every other value is read from the
        /// column at this moment.
        /// </summary>
        public GridViewColumnInfo(GridViewColumn ownerColumn, int sort)
        {
            if (ownerColumn == null)
            {
                throw new ArgumentNullException("ownerColumn");
            }
            OwnerColumn = ownerColumn;
            Sort = sort;

            Key = GridViewColumnExt.GetKey(ownerColumn);
            Title = GridViewColumnExt.GetTitle(ownerColumn);
            IsVisible = GridViewColumnExt.GetIsVisible(ownerColumn);
            // GridViewColumn.Width is NaN for an automatically sized column, and that NaN is
            // copied as is.
            Width = ownerColumn.Width;
            // IsFixedWidth is only taken from a MultiFonctionGridViewColumn; for any other column
            // type it stays false.
            var co = ownerColumn as MultiFonctionGridViewColumn;
            if (co != null)
            {
                IsFixedWidth = co.IsFixedWidth;
            }
        }

        /// <summary>
        /// Applies NonSerialized to the compiler-generated delegate field behind the event, so
        /// subscribers are not serialized with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Key { get; private set; }

        public string Title { get; private set; }

        public GridViewColumn OwnerColumn { get; private set; }

        public bool IsFixedWidth { get; private set; }

        public double Width { get; private set; }

        public int Sort { get; private set; }

        public bool IsVisible { get; private set; }

    }
}
