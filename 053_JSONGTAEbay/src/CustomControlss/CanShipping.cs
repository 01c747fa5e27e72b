/*
 * Extends ListBox so its multiple selection can be bound as a collection of
 * EbayShippingLocationDetails through a SelectedItems dependency property that hides the base
 * list. Setting the property reselects the matching ItemsSource entries, and user selection writes
 * the property back. The shared _isSeftChanged flag makes each direction ignore the echo from the
 * other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.CustomControlss
{
    public class CanShipping : ListBox
    {
        public static readonly DependencyProperty SelectedItemsProperty =
                DependencyProperty.Register("SelectedItems", typeof(IEnumerable<EbayShippingLocationDetails>), typeof(CanShipping),
                new UIPropertyMetadata(new PropertyChangedCallback(OnSelectedItemsChange)));

        public CanShipping()
        {
            this.SelectionMode = SelectionMode.Multiple;
        }

        public IEnumerable<EbayShippingLocationDetails> SelectedItems
        {
            get { return (IEnumerable<EbayShippingLocationDetails>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        private static void OnSelectedItemsChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CanShipping).OnSelectedItems(e.NewValue as IEnumerable<EbayShippingLocationDetails>,
                e.OldValue as IEnumerable<EbayShippingLocationDetails>);
        }

        private bool _isSeftChanged = false;

        /// <summary>
        /// Selects every ItemsSource entry whose ShippingLocation occurs among the new value's
        /// locations, so entries match by location rather than by reference. For sources A, B and
        /// C, and a value holding A's and C's locations, A and C end up selected. A null value only
        /// clears the selection.
        /// </summary>
        private void OnSelectedItems(IEnumerable<EbayShippingLocationDetails> newValue, IEnumerable<EbayShippingLocationDetails> oldValue)
        {
            if (!this._isSeftChanged)
            {
                this._isSeftChanged = true;

                base.SelectedItems.Clear();

                var items = this.ItemsSource.Cast<EbayShippingLocationDetails>().ToArray();

                if (newValue != null)
                {
                    foreach (var i in items.Where(s => newValue.Select(so => so.ShippingLocation).Contains(s.ShippingLocation)).ToArray())
                    {
                        base.SelectedItems.Add(i);
                    }
                }

                this._isSeftChanged = false;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (!this._isSeftChanged)
            {
                this._isSeftChanged = true;

                // Stores a deferred Cast over the live base list, so enumerating the property
                // later reflects the current selection.
                this.SetValue(SelectedItemsProperty, base.SelectedItems.Cast<EbayShippingLocationDetails>());

                this._isSeftChanged = false;
            }
        }
    }
}
