/*
 * A WPF user control for picking a product category. Whatever is assigned to ViewModel becomes the
 * DataContext. A keyword search either replaces the view model's Categories with the matches or
 * shows a tip when nothing matches. Clearing the search box reloads the full list for the view
 * model's selected languages. A left double-click on a leaf category raises
 * SelectCategoryAndColseWindow.
 */
namespace JSON.GTA.Ali.Controls
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.ControlLibrary;
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class JalbeLixectCategoryControl : UserControl
    {
        /// <summary>
        /// The change callback copies each new ViewModel into DataContext, so XAML bindings always
        /// follow the current view model.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(SelectProductCategoryViewModel), typeof(JalbeLixectCategoryControl), new PropertyMetadata(new PropertyChangedCallback(JalbeLixectCategoryControl.onViewModelChang)));

        /// <summary>
        /// Raised only for a left double-click on a leaf category; the chosen AliProductCategory is
        /// passed as the sender and the event args are null.
        /// </summary>
        public event EventHandler SelectCategoryAndColseWindow;

        public JalbeLixectCategoryControl()
        {
            this.InitializeComponent();
        }

        private void CategoryKeytext_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or whitespace-only text restores the unfiltered list through LoadDatas; any
            // other edit only hides the no-results tip below.
            if (string.IsNullOrWhiteSpace(this.CategoryKeytext.Text))
            {
                this.ViewModel.LoadDatas(this.ViewModel._selectLanguages);
            }
            this.keywrodTip.Visibility = Visibility.Hidden;
        }

        private void ListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                AliProductCategory selectedItem = ((System.Windows.Controls.ListBox) sender).SelectedItem as AliProductCategory;
                // Non-leaf categories are ignored, so only an endpoint of the category tree can be
                // handed to subscribers.
                if (((selectedItem != null) && selectedItem.Isleaf) && (this.SelectCategoryAndColseWindow != null))
                {
                    this.SelectCategoryAndColseWindow(selectedItem, null);
                }
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox box = (ListBox) sender;
            object selectedItem = box.SelectedItem;
            if (selectedItem != null)
            {
                // Keeps the selected item visible, for example after a search has replaced the
                // Categories list.
                box.ScrollIntoView(selectedItem);
            }
        }

        private static void onViewModelChang(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((JalbeLixectCategoryControl) d).DataContext = e.NewValue;
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.RefreshCategory();
        }

        private void search_Click(object sender, RoutedEventArgs e)
        {
            string keyword = this.CategoryKeytext.Text;
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                AliProductCategory[] categoryKeyword = this.ViewModel.searchCategoryKeyword(keyword);
                // A null or empty result leaves the current Categories untouched and only shows
                // the tip; a blank keyword does nothing at all.
                if ((categoryKeyword == null) || (categoryKeyword.Count<AliProductCategory>() <= 0))
                {
                    this.keywrodTip.Visibility = Visibility.Visible;
                }
                else
                {
                    this.ViewModel.Categories = categoryKeyword;
                }
            }
        }

        private void search_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the search box runs the same search as the button.
            if (e.Key == Key.Return)
            {
                this.search_Click(sender, e);
            }
        }

        public SelectProductCategoryViewModel ViewModel
        {
            get
            {
                return (SelectProductCategoryViewModel) base.GetValue(ViewModelProperty);
            }
            set
            {
                base.SetValue(ViewModelProperty, value);
            }
        }
    }
}
