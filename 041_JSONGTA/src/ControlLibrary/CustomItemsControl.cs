/*
 * Declares two attached properties usable on any element: ItemsSource, an array of TValue1, and
 * Items, an observable collection of TValue2, both null by default. Derived classes supply Convert
 * and ConvertBack to map single values between the two element types. The owner type is the closed
 * generic type, so each type-argument pair registers its own properties and the names do not
 * collide.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

namespace JSON.GTA.ControlLibrary
{
    public abstract class CustomItemsControl<TValue1, TValue2>
    {
        public static readonly DependencyProperty ItemsSourceProperty =
             DependencyProperty.RegisterAttached("ItemsSource", typeof(TValue1[]), typeof(CustomItemsControl<TValue1, TValue2>), new PropertyMetadata(null));
        public static TValue1[] GetItemsSource(DependencyObject obj)
        {
            return (TValue1[])obj.GetValue(ItemsSourceProperty);
        }
        public static void SetItemsSource(DependencyObject obj, TValue1[] value)
        {
            obj.SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ItemsProperty =
             DependencyProperty.RegisterAttached("Items", typeof(ObservableCollection<TValue2>), typeof(CustomItemsControl<TValue1, TValue2>), new PropertyMetadata(null));
        public static ObservableCollection<TValue2> GetItems(DependencyObject obj)
        {

            return (ObservableCollection<TValue2>)obj.GetValue(ItemsProperty);
        }

        public static void SetItems(DependencyObject obj, ObservableCollection<TValue2> value)
        {
            obj.SetValue(ItemsProperty, value);
        }

        protected abstract TValue2 Convert(TValue1 value1);
        protected abstract TValue1 ConvertBack(TValue2 value2);
    }
}
