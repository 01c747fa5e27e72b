/*
 * A window that exposes a bindable collection of eBay business products through the ItemsSource
 * dependency property and closes when Yes_Click runs. It also holds a recursive helper that
 * searches the visual tree for the first descendant of a requested type whose Name matches.
 */
using System.Collections.Generic;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// Interaction logic for the PublishedInfo.xaml
    /// </summary>
    public partial class PublishedInfo : BaseWindow
    {
        /// <summary>
        /// Searches depth-first: each child is tested before its own subtree is searched, so a
        /// match deep in an earlier branch wins over one in a later sibling. Returns default(T),
        /// which is null for reference types, when nothing matches.
        /// </summary>
        private T FindFirstVisualChild<T>(DependencyObject obj, string childName)
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);

                if(child != null && child is T && child.GetValue(System.Windows.FrameworkElement.NameProperty).ToString() == childName)
                { 
                    return (T)(object)child;
                }
                
                T childOfChild = FindFirstVisualChild<T>(child, childName);
                if (childOfChild != null) return childOfChild;
               
            }
            return default(T);
        }

        public PublishedInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a null default, so ItemsSource reads null until the XAML or a caller
        /// assigns a collection.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable<Entity.EbayItemBusinessProduct>),
            typeof(PublishedInfo),
            new PropertyMetadata(null)); 
  
        public IEnumerable<Entity.EbayItemBusinessProduct> ItemsSource
        {
            get
            {
                return (IEnumerable<Entity.EbayItemBusinessProduct>)(GetValue(ItemsSourceProperty));
            }
            set { SetValue(ItemsSourceProperty, value); }

        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {         
            Close();
        }
    }
}
