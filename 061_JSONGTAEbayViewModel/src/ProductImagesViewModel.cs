/*
 * Manages a fixed row of picture slots for one product, twelve unless a length is given, and keeps
 * a flat Values array in step with them. The commands fill slots by raising SelectImages so a
 * handler can supply pictures, or clear the selected slot, and Drag reorders the slots. Every
 * picture change in a slot flows through its ValueChanged into OnValuesChanged. That method
 * rebuilds Values from the filled, error-free slots, raises ValuesChnaged and refreshes
 * RemoveImage. Assigning Values from outside works the other way, loading the slots from an array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using SelectImageType = JSON.GTA.Entity.SelectImageType;

namespace JSON.GTA.Ebay.ViewModel
{
    public class ProductImagesViewModel : EventArgs, INotifyPropertyChanged
    {
        private ConfirmDelegate _confirmDelegate;
        public ProductImagesViewModel(ConfirmDelegate confirmDelegate)
            : this(12, confirmDelegate)
        {
        }

        public ProductImagesViewModel(sbyte length, ConfirmDelegate confirmDelegate)
        {
            _confirmDelegate = confirmDelegate;
            CurrentShop = (ONLINE_SHOP)AppContext.CurrentShop;
            Items = new ProductImageItem[length];
            for (int i = 0; i < length; i++)
            {
                Items[i] = new ProductImageItem();
                // This subscription links every picture change, including those from Clear and
                // from the Values setter, to OnValuesChanged. Drag reuses these same objects, so
                // the subscriptions survive reordering.
                Items[i].ValueChanged += ProductImageItem_ValueChanged;
            }
            // Selecting the first slot gives AddImages a start index and RemoveImage a target from
            // the beginning.
            if (length > 0)
                SelectedItem = Items[0];
            // The commands are static and shared by all instances, so their can-execute state is
            // refreshed here.
            SelectLocalImage.OnCanExecuteChanged();
            SelectOnlineImage.OnCanExecuteChanged();
            SelectOnlineBankImage.OnCanExecuteChanged();
            RemoveImage.OnCanExecuteChanged();
        }

        void ProductImageItem_ValueChanged(object sender, EventArgs e)
        {
            OnValuesChanged();
        }

        #region 指令

        /// <summary>
        /// Each select command asks the SelectImages handlers for pictures of one source type; a
        /// cancelled or unhandled request yields null, which AddImages ignores.
        /// </summary>
        public static RelayCommand<ProductImagesViewModel> SelectLocalImage = new RelayCommand<ProductImagesViewModel>(SelectLocalImage_Executed, null);
        static void SelectLocalImage_Executed(ProductImagesViewModel param)
        {
            AddImages(param, param.OnSelectImages(SelectImageType.Local));
        }

        public static RelayCommand<ProductImagesViewModel> SelectOnlineImage = new RelayCommand<ProductImagesViewModel>(SelectOnlineImage_Executed, null);
        static void SelectOnlineImage_Executed(ProductImagesViewModel param)
        {
            AddImages(param, param.OnSelectImages(SelectImageType.ExternalUrl));
        }

        public static RelayCommand<ProductImagesViewModel> SelectOnlineBankImage = new RelayCommand<ProductImagesViewModel>(SelectOnlineBankImage_Executed, null);
        static void SelectOnlineBankImage_Executed(ProductImagesViewModel param)
        {
            AddImages(param, param.OnSelectImages(SelectImageType.ExternalBankUrl));
        }

        public static RelayCommand<ProductImagesViewModel> RemoveImage = new RelayCommand<ProductImagesViewModel>(RemoveImage_Executed, RemoveImage_CanExecuted);
        static void RemoveImage_Executed(ProductImagesViewModel param)
        {
            // Clearing fires the slot's ValueChanged, which already recomputes Values; the
            // selection stays on the now empty slot.
            param.SelectedItem.Clear();
            param.OnValuesChanged();
        }
        /// <summary>
        /// Enabled only when a slot is selected and it holds a picture.
        /// </summary>
        static bool RemoveImage_CanExecuted(ProductImagesViewModel param)
        {
            return param.SelectedItem != null && !param.SelectedItem.HasEmpty;
        }

        #endregion

        /// <summary>
        /// Places pictures in empty slots, starting at the selected slot, moving right and wrapping
        /// to the start. Example: with slot 3 selected and filled and slots 4 and 5 empty, two
        /// pictures go to 4 and 5, and slot 5 ends selected. Values is recomputed after each
        /// picture and once more at the end.
        /// </summary>
        static void AddImages(ProductImagesViewModel viewModel, IEnumerable<EbayPictures> images)
        {
            if (images != null)
            {
                int selecteIndex = 0;
                if (viewModel.SelectedItem != null)
                {
                    for (int i = 0; i < viewModel.Items.Length; i++)
                    {
                        if (viewModel.Items[i] == viewModel.SelectedItem)
                        {
                            selecteIndex = i;
                        }
                    }
                }
                foreach (var image in images)
                {
                    // selecteIndex comes back by reference, so the next search starts at the slot
                    // just filled, which is no longer empty.
                    viewModel.SelectedItem = viewModel.SelectNextEnpty(ref selecteIndex);
                    viewModel.SelectedItem.Value = image;
                }
                viewModel.OnValuesChanged();
            }
        }

        /// <summary>
        /// Searches from startIndex to the end, then from zero up to startIndex, and writes the
        /// found index back. When every slot is full it returns slot 0 with startIndex 0, so each
        /// remaining picture in AddImages overwrites slot 0.
        /// </summary>
        private ProductImageItem SelectNextEnpty(ref int startIndex)
        {
            for (int i = startIndex; i < Items.Length; i++)
            {
                if (Items[i].HasEmpty)
                {
                    startIndex = i;
                    return Items[i];
                }
            }
            for (int i = 0; i < startIndex; i++)
            {
                if (Items[i].HasEmpty)
                {
                    startIndex = i;
                    return Items[i];
                }
            }
            startIndex = 0;
            return Items[0];
        }

        #region ValuesChnaged

        public event EventHandler ValuesChnaged;
        /// <summary>
        /// SetValuesByInterior sets Values without touching the slots, so rebuilding from GetValues
        /// cannot loop back into slot events.
        /// </summary>
        protected void OnValuesChanged()
        {
            SetValuesByInterior(GetValues().ToArray());
            if (ValuesChnaged != null)
                ValuesChnaged(this, new EventArgs());
            RemoveImage.OnCanExecuteChanged();
        }

        #endregion

        /// <summary>
        /// Yields pictures in slot order, skipping empty slots and pictures whose own HasError is
        /// set; the slot's HasError flag is not consulted.
        /// </summary>
        public IEnumerable<EbayPictures> GetValues()
        {
            foreach (var item in Items)
            {
                if (item.Value != null && !item.Value.HasError)
                    yield return item.Value;
            }
        }

        /// <summary>
        /// Moves dragData to the index targetData held before the move. Example: in [A,B,C,D],
        /// dragging A onto C removes A to give [B,C,D] and inserts it at 2, giving [B,C,A,D];
        /// dragging D onto B gives [A,D,B,C]. When the two differ a new array is always assigned,
        /// even if dragData was not found. dragData is then selected if it is one of the slots.
        /// </summary>
        public void Drag(ProductImageItem dragData, ProductImageItem targetData)
        {
            if (dragData != targetData)
            {
                List<ProductImageItem> items = new List<ProductImageItem>(Items);
                int index = items.IndexOf(targetData);
                if (index >= 0)
                {
                    if (items.Remove(dragData))
                        items.Insert(index, dragData);
                }
                Items = items.ToArray();
                OnValuesChanged();
            }
            SelectedItem = dragData;
        }

        #region Values

        private EbayPictures[] _values;
        public EbayPictures[] Values
        {
            get
            {
                return _values;
            }
            // Reference comparison: assigning the same array again does nothing. Otherwise every
            // slot is cleared, then up to Items.Length pictures are copied and the rest are left
            // out of the slots. Those slot changes recompute Values along the way, so
            // SetValuesByInterior runs last to leave Values as the assigned array itself.
            set
            {
                if (_values != value)
                {
                    foreach (var item in Items)
                    {
                        if (item != null)
                            item.Value = null;
                    }
                    if (value != null)
                    {
                        int length = Math.Min(value.Length, Items.Length);
                        for (int i = 0; i < length; i++)
                        {
                            Items[i].Value = value[i];
                        }
                    }
                    _sourceValues = value;
                    SetValuesByInterior(value);
                }
            }
        }

        private EbayPictures[] _sourceValues;

        /// <summary>
        /// HasValues becomes true only for a non-null, non-empty array.
        /// </summary>
        private void SetValuesByInterior(EbayPictures[] value)
        {
            _values = value;
            OnPropertyChanged("Values");
            HasValues = value != null && value.Length > 0;
        }

        #endregion

        #region HasValues

        private bool _hasValues;
        public bool HasValues
        {
            get
            {
                return _hasValues;
            }
            private set
            {
                if (_hasValues != value)
                {
                    _hasValues = value;
                    OnPropertyChanged("HasValues");
                }
            }
        }

        #endregion

        #region SelectImages

        private EventHandler<SelectImageEventArgs> _selectImages;
        public event EventHandler<SelectImageEventArgs> SelectImages
        {
            add
            {
                _selectImages += value;
            }
            remove
            {
                _selectImages -= value;
            }
        }

        /// <summary>
        /// Handlers fill e.Images or set Cancel; with no handler, or when a handler cancels, the
        /// result is null.
        /// </summary>
        private IEnumerable<EbayPictures> OnSelectImages(SelectImageType type)
        {
            if (_selectImages != null)
            {
                SelectImageEventArgs e = new SelectImageEventArgs(CurrentShop, type);
                _selectImages(this, e);
                if (e.Cancel)
                    return null;
                else
                    return e.Images;
            }
            return null;
        }

        #endregion

        public ONLINE_SHOP CurrentShop
        {
            get;
            private set;
        }

        #region SelectedItem

        private ProductImageItem _selectedItem;
        public ProductImageItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Null and objects outside Items are ignored, so once the selection is set it can
                // never go back to null.
                if (_selectedItem != value && Items.Contains(value))
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                    RemoveImage.OnCanExecuteChanged();
                }
            }
        }

        #endregion

        #region Items

        private ProductImageItem[] _items;
        public ProductImageItem[] Items
        {
            get
            {
                return _items;
            }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
