/*
 * Attached Key property for ListView that hooks the view's Loaded event while a key is set. On
 * load, a non-blank key with a GridView view reports that view's column count in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.ControlLibrary
{
    public class ListViewExt
    {
        /// <summary>
        /// 键
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.RegisterAttached("Key", typeof(string), typeof(ListViewExt), new PropertyMetadata(null, new PropertyChangedCallback(OnKeyChanged)),new ValidateValueCallback(OnKeyValidateValueCallback));

        /// <summary>
        /// Accepts null or any string containing non-whitespace text. Values such as "" or "   "
        /// fail, and WPF then rejects them with an exception at SetValue.
        /// </summary>
        private static bool OnKeyValidateValueCallback(object value)
        {
            var str = value as string;
            if (str==null || str.Trim()!=string.Empty)
            {
                return true;
            }
            return false;
        }

        public static string GetKey(ListView obj)
        {
            return (string)obj.GetValue(KeyProperty);
        }

        public static void SetKey(ListView obj, string value)
        {
            obj.SetValue(KeyProperty, value);
        }

        private static void OnKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListView listView = (ListView)d;

            // Subscribes only on the null-to-value transition and unsubscribes on the
            // value-to-null transition, so switching between two keys keeps exactly one handler
            // attached.
            if (e.OldValue==null && e.NewValue!=null)
            {
                listView.Loaded += ListView_Loaded;
            }
            else if (e.OldValue != null && e.NewValue == null)
            {
                listView.Loaded -= ListView_Loaded;
            }
            
        }

        private static void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            ListView listView = (ListView)sender;
            var key = GetKey(listView);
            if (!string.IsNullOrWhiteSpace(key))
            {
                GridView view = (GridView)listView.View;
                if (view != null)
                {
                   MessageBoxHelper.ShowMessage(view.Columns.Count.ToString());
                }
            }
        }

    }
}
