/*
 * Gives items of a MultiFonctionListBox drag-to-reorder and a delete button, both acting directly
 * on the box's ItemsSource when it is an IList. OnApplyTemplate wires the two template buttons.
 * Pressing the drag button starts a move drag that carries this item, and the receiving item's
 * Drop handler moves the dragged data to its own position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace JSON.GTA.Controls
{
    [TemplatePart(Name = PART_DragButton, Type = typeof(Button))]
    [TemplatePart(Name = PART_DelButton, Type = typeof(Button))]
    public class MultiFonctionListBoxItem : ListBoxItem
    {
        /// <summary>
        /// The constant's value differs from its name, so the template element must be named
        /// "PART_DropButton".
        /// </summary>
        public const string PART_DragButton = "PART_DropButton";
        public const string PART_DelButton = "PART_DelButton";

        private Button _dropButton;
        private Button _delButton;

        static MultiFonctionListBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiFonctionListBoxItem), new FrameworkPropertyMetadata(typeof(MultiFonctionListBoxItem)));
        }

        public MultiFonctionListBoxItem()
        {
            this.Drop += new DragEventHandler(ListBoxItem_Drop);
            this.AllowDrop = true;
        }
        /// <summary>
        /// Handlers are detached from the previous template's buttons before the new parts are
        /// fetched, so reapplying a template never double-subscribes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_delButton != null)
            {
                _delButton.Click -= new RoutedEventHandler(DelButton_Click);
            }
            if (_dropButton != null)
            {
                _dropButton.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(DropButton_PreviewMouseLeftButtonDown);
            }

            base.OnApplyTemplate();
            _dropButton = this.GetTemplateChild(PART_DragButton) as Button;
            if (_dropButton != null)
            {
                _dropButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DropButton_PreviewMouseLeftButtonDown);
            }
            _delButton = this.GetTemplateChild(PART_DelButton) as Button;
            if (_delButton != null)
            {
                _delButton.Click += new RoutedEventHandler(DelButton_Click);
            }
        }

        private void DropButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                // The container itself is the drag data, and ListBoxItem_Drop reads it back by
                // type.
                DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
            }
        }

        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            MultiFonctionListBox listBox = ItemsControl.ItemsControlFromItemContainer(this) as MultiFonctionListBox;
            if (listBox != null)
            {
                IList list = listBox.ItemsSource as IList;
                if (list != null)
                {
                    MultiFonctionListBoxItem source = e.Data.GetData(typeof(MultiFonctionListBoxItem)) as MultiFonctionListBoxItem;
                    if (source != null)
                    {

                        // Selection is captured before the move, because removing the item from
                        // the source can drop it from SelectedItems.
                        bool isSelected = source.IsSelected;
                        object sourceItem = source.Content;
                        object dest = this.Content;
                        // Reference comparison, so dropping an item on itself does nothing.
                        if (sourceItem != null && dest != null && sourceItem != dest)
                        {
                            // The index is taken before removal. With [A,B,C,D], dropping A on C
                            // gives index 2 and the result [B,C,A,D], while dropping D on B gives
                            // [A,D,B,C].
                            int destIndex = list.IndexOf(dest);
                            list.Remove(sourceItem);
                            if (destIndex != -1)
                            {
                                list.Insert(destIndex, sourceItem);
                                if (isSelected)
                                {
                                    listBox.SelectedItems.Add(sourceItem);

                                }

                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Does nothing when the owner is not a MultiFonctionListBox or its source is not an IList.
        /// </summary>
        private void DelButton_Click(object sender, RoutedEventArgs e)
        {
            IList list = this.GetItemsSource();
            if (list != null)
            {
                list.Remove(this.Content);
            }
        }

        private IList GetItemsSource()
        {
            MultiFonctionListBox listBox = ItemsControl.ItemsControlFromItemContainer(this) as MultiFonctionListBox;
            if (listBox != null)
            {
                return listBox.ItemsSource as IList;
            }
            return null;
        }
    }

}
