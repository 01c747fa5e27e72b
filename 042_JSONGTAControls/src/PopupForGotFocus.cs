/*
 * An attached property ties a Popup to an element so that it opens beside the element on focus and
 * closes shortly after focus leaves. Setting the property hooks the element's focus events and,
 * when the element is already in a window, that window's Activated and Deactivated events. The
 * static _currentPopup holds the popup most recently opened by any element: window deactivation
 * closes it, and reactivation reopens it if its target still has focus. Closing on lost focus is
 * delayed 500 ms on a background delegate and then marshalled back to the element's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace JSON.GTA.Controls
{
    public class PopupForGotFocus
    {

        public static readonly DependencyProperty PopupProperty = DependencyProperty.RegisterAttached("Popup", typeof(Popup), typeof(PopupForGotFocus),
            new UIPropertyMetadata((Popup)null, new PropertyChangedCallback(OnPopupChanged)));
        private static void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            UIElement txtbox = sender as UIElement;
            if (txtbox != null)
            {
                var popup = GetPopup(txtbox);
                if (popup != null)
                {
                    // Closed first, so the reopen below starts from a closed popup even when it
                    // was showing for another element.
                    if (popup.IsOpen)
                    {
                        popup.IsOpen = false;

                    }
                    popup.PlacementTarget = txtbox;
                    // Shifted right by the element's rendered width, so the popup sits beside its
                    // target.
                    popup.HorizontalOffset = txtbox.RenderSize.Width;
                    popup.IsOpen = true;
                    _currentPopup = popup;
                }
            }

        }
        private static void element_LostFocus(object sender, RoutedEventArgs e)
        {
            UIElement element = (UIElement)sender;
            Popup popup = PopupForGotFocus.GetPopup(element);

            if (element != null && popup != null)
            {
                // BeginInvoke runs the delegate asynchronously, so the 500 ms sleep does not block
                // the UI thread. The close itself goes through Dispatcher.Invoke back on the
                // element's thread.
                new Action<UIElement, Popup>((UIElement element1, Popup popup1) =>
                {
                    System.Threading.Thread.Sleep(500);
                    element.Dispatcher.Invoke(new Action<UIElement, Popup>((UIElement element2, Popup popup2) =>
                    {
                        if (element2 != null && popup2 != null)
                        {
                            // Closes only if the popup still targets this element; if another
                            // element took it over during the delay, it stays open.
                            if (popup2.PlacementTarget == element2 && popup2.IsOpen)
                            {
                                popup2.IsOpen = false;
                            }
                        }
                    }), element1, popup1);
                }).BeginInvoke(element, popup, null, null);
            }
        }


        public static Popup GetPopup(UIElement element)
        {
            return (Popup)element.GetValue(PopupProperty);
        }
        public static void SetPopup(UIElement element, Popup value)
        {
            element.SetValue(PopupProperty, value);
        }
        private static void OnPopupChanged(DependencyObject d,
                            DependencyPropertyChangedEventArgs e)
        {
            UIElement item = (UIElement)d;

            if (item != null)
            {
                if (e.NewValue is Popup)
                {
                    item.GotFocus += new RoutedEventHandler(textBox_GotFocus);
                    item.LostFocus += new RoutedEventHandler(element_LostFocus);
                    // GetWindow gives null for an element not yet in a window, and then no window
                    // hooks are added.
                    Window owner = Window.GetWindow(item);
                    if (owner != null)
                    {
                        owner.Deactivated += new EventHandler(owner_Deactivated);
                        owner.Activated += new EventHandler(owner_Activated);
                    }
                }
                else
                {
                    item.GotFocus -= new RoutedEventHandler(textBox_GotFocus);
                    Window owner = Window.GetWindow(item);
                    if (owner != null)
                    {
                        owner.Deactivated += new EventHandler(owner_Deactivated);
                        owner.Activated += new EventHandler(owner_Activated);
                    }
                }
            }
        }

        static void owner_Activated(object sender, EventArgs e)
        {
            if (_currentPopup != null && _currentPopup.PlacementTarget != null && _currentPopup.PlacementTarget.IsFocused)
            {
                _currentPopup.IsOpen = true;
            }
        }


        static void owner_Deactivated(object sender, EventArgs e)
        {
            if (_currentPopup != null && _currentPopup.IsOpen)
            {
                _currentPopup.IsOpen = false;
            }
        }
        /// <summary>
        /// Shared by every element that uses this attached property.
        /// </summary>
        static Popup _currentPopup;
    }
}
