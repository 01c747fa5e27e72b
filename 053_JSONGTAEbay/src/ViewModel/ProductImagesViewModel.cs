/*
 * Manages a fixed number of picture slots for a product, 12 by default. The static commands
 * receive the view model as their parameter, so every instance shares them. The select commands
 * raise SelectImages so the view can supply pictures, and each picture is placed in the next empty
 * slot starting from the selected one. Any slot change recomputes Values from the slots in order,
 * skipping empty slots and pictures with errors, then raises ValuesChnaged. Drag reorders slots,
 * and the Values setter loads an external list into the slots.
 */
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.ViewModel
{
    public class ProductImagesViewModel : EventArgs,INotifyPropertyChanged
    {
        public ProductImagesViewModel(ConfirmDelegate confirmDelegate)
            : this(12, confirmDelegate) {
        }
        private  ConfirmDelegate _confirmDelegate;
        /// <summary>
        /// Each slot's ValueChanged is wired to OnValuesChanged, so filling or clearing a slot
        /// updates Values. The first slot starts selected. CanExecuteChanged is raised on the
        /// static commands because they are shared by all instances.
        /// </summary>
        public ProductImagesViewModel(sbyte length,ConfirmDelegate confirmDelegate) {
            this._confirmDelegate = confirmDelegate;
            this.CurrentShop = AppContext.CurrentShop;
            this.Items = new ProductImageItem[length];
            for (int i = 0; i < length; i++)
            {
                this.Items[i] = new ProductImageItem();
                this.Items[i].ValueChanged+=new EventHandler(ProductImageItem_ValueChanged);
            }

            if (length > 0)
            {
                this.SelectedItem = this.Items[0];
            }

            SelectLocalImage.OnCanExecuteChanged();
            SelectOnlineImage.OnCanExecuteChanged();
            SelectOnlineBankImage.OnCanExecuteChanged();
            RemoveImage.OnCanExecuteChanged();
        }


        void ProductImageItem_ValueChanged(object sender, EventArgs e)
        {
            OnValuesChanged();
        }

        #region Commands

        /// <summary>
        /// No can-execute delegate is given, so the selection commands are always enabled.
        /// </summary>
        public static RelayCommand<ProductImagesViewModel> SelectLocalImage = new RelayCommand<ProductImagesViewModel>(SelectLocalImage_Executed, null);
        static void SelectLocalImage_Executed(ProductImagesViewModel param) {
            AddImages(param, param.OnSelectImages(SelectImageType.Local));
        }

        public static RelayCommand<ProductImagesViewModel> SelectOnlineImage = new RelayCommand<ProductImagesViewModel>(SelectOnlineImage_Executed, null);
        static void SelectOnlineImage_Executed(ProductImagesViewModel param)
        {
            AddImages(param, param.OnSelectImages(SelectImageType.Online));
        }


        public static RelayCommand<ProductImagesViewModel> RemoveImage = new RelayCommand<ProductImagesViewModel>(RemoveImage_Executed, RemoveImage_CanExecuted);
        /// <summary>
        /// Clearing the slot already fires its ValueChanged and recomputes Values, so the explicit
        /// OnValuesChanged call recomputes them a second time. RemoveImage_CanExecuted enables
        /// removal only when the selected slot holds a picture.
        /// </summary>
        static void RemoveImage_Executed(ProductImagesViewModel param)
        {
            
            param.SelectedItem.Clear();
            param.OnValuesChanged();
        }
        static bool RemoveImage_CanExecuted(ProductImagesViewModel param)
        {
            return param.SelectedItem != null&&!param.SelectedItem.HasEmpty;
        }



        public static RelayCommand<ProductImagesViewModel> SelectOnlineBankImage = new RelayCommand<ProductImagesViewModel>(SelectOnlineBankImage_Executed, null);
        static void SelectOnlineBankImage_Executed(ProductImagesViewModel param) {
            AddImages(param, param.OnSelectImages(SelectImageType.BankImage));
        }

        /// <summary>
        /// Null images mean that no handler was attached or the selection was cancelled, and
        /// nothing changes then. Each picture moves the selection to the slot it fills. With 12
        /// slots, slot 3 selected and only slots 3 and 5 empty, three pictures go to slots 3, 5 and
        /// then 0, overwriting slot 0.
        /// </summary>
        private static void AddImages(ProductImagesViewModel viewModel, IEnumerable<EbayPictures> images) {
            if (images != null) {
                int startIndex=0;
                if (viewModel.SelectedItem != null) {
                    for (int i = 0; i < viewModel.Items.Length; i++) {
                        if (viewModel.Items[i] == viewModel.SelectedItem) {
                            startIndex = i;
                            break;
                        }
                    }
                }
                foreach (var image in images) {
                    viewModel.SelectedItem = viewModel.SelectNextEnpty(ref startIndex);
                    viewModel.SelectedItem.Value = image;
                }

                viewModel.OnValuesChanged();
            }
        }

        /// <summary>
        /// Searches forward from startIndex, then wraps to the slots before it. When no slot is
        /// empty, it resets startIndex to 0 and returns slot 0, so that slot is overwritten.
        /// </summary>
        private ProductImageItem SelectNextEnpty(ref int startIndex) {
            for (int i = startIndex; i < Items.Length; i++) {
                if (Items[i].HasEmpty) {
                    startIndex = i;
                    return Items[i];
                }
            }
            for (int i = 0; i < startIndex; i++) {
                if (Items[i].HasEmpty) {
                    startIndex = i;
                    return Items[i];
                }
            }
            startIndex = 0;
            return Items[0];
        }

        #endregion

        public event EventHandler ValuesChnaged;
        /// <summary>
        /// Values are recomputed before ValuesChnaged is raised, so handlers read the new list.
        /// RemoveImage's state is refreshed because the selected slot may have been filled or
        /// cleared.
        /// </summary>
        protected void OnValuesChanged() {
            SetValuesByInterior(GetValues().ToArray());
            if (ValuesChnaged != null)
                ValuesChnaged(this,new EventArgs());
            RemoveImage.OnCanExecuteChanged();
        }

        /// <summary>
        /// Lazy iterator in slot order. Only slots whose picture is non-null and whose picture has
        /// no error are yielded; the slot's own HasError flag is not consulted.
        /// </summary>
        public IEnumerable<EbayPictures> GetValues() {
            ProductImageItem[] items = this.Items;
            for (int i = 0; i < items.Length; i++) {
                ProductImageItem item = items[i];
                if (item.Value != null && !item.Value.HasError)
                    yield return item.Value;
            }
        }
        /// <summary>
        /// Moves the dragged slot to the target's former index. With [A,B,C,D], dragging A onto C
        /// gives [B,C,A,D], and dragging D onto B gives [A,D,B,C]. Items is always replaced by a
        /// new array, and the dragged slot is selected even when it was dropped on itself.
        /// </summary>
        public void Drag(ProductImageItem dragData, ProductImageItem targetData)
        {
            if (dragData != targetData)
            {
                List<ProductImageItem> items = new List<ProductImageItem>(this.Items);
                int index = items.IndexOf(targetData);
                if (index >= 0) {
                    if (items.Remove(dragData)) {
                        items.Insert(index, dragData);
                    }
                }                
                Items = items.ToArray();

                OnValuesChanged();
            }

            SelectedItem = dragData;
        }

        private EbayPictures[] _sourceValues;
        private EbayPictures[] _values;
        /// <summary>
        /// Every slot is cleared, then pictures fill slots from the start; pictures beyond the slot
        /// count get no slot. Each slot assignment fires OnValuesChanged, but the last step stores
        /// the given array itself. Values can therefore still hold pictures that have no slot, or
        /// that have errors.
        /// </summary>
        public EbayPictures[] Values {
            get { return _values; }
            set {
                if (_values != value) {
                    foreach (var item in Items) {
                        if (item != null)
                            item.Value = null;
                    }

                    if (value != null) {
                        int length = Math.Min(value.Length, Items.Length);
                        for (int i = 0; i < length; i++)
                            Items[i].Value = value[i];
                    }
                    _sourceValues = value;
                    SetValuesByInterior(value);
                }
            }
        }

        /// <summary>
        /// HasValues is true only for a non-null, non-empty array.
        /// </summary>
        private void SetValuesByInterior(EbayPictures[] value)
        {
            _values = value;
            OnPropertyChanged("Values");
            HasValues = value != null && value.Length > 0;

        }

        private bool _hasValues;
        public bool HasValues {
            get { return _hasValues; }
            private set {
                if (_hasValues != value) {
                    _hasValues = value;
                    OnPropertyChanged("HasValues");
                }
            }
        }



        public event EventHandler<SelectImageEventArgs> SelectImages;

        /// <summary>
        /// Returns null when no handler is attached or a handler set Cancel; otherwise it returns
        /// whatever pictures the handler put in Images.
        /// </summary>
        IEnumerable<EbayPictures> OnSelectImages(SelectImageType type) {
            if (SelectImages != null)
            {
                SelectImageEventArgs arg = new SelectImageEventArgs(this.CurrentShop,type);
                SelectImages(this, arg);
                if (arg.Cancel) { return null; }
                return arg.Images;
            }
            else
            {
                 return null;
            }
        }

        public OnlineShop CurrentShop
        {
            get;
            private set;
        }

        private ProductImageItem _selectedItem;
        public ProductImageItem SelectedItem {
            get {
                return _selectedItem;
            }
            // Values that are not slots of Items, including null, are ignored, so the selection
            // cannot be cleared this way.
            set {
                if (_selectedItem != value && this.Items.Contains(value)) {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                    RemoveImage.OnCanExecuteChanged();
                }
            }
        }

        private ProductImageItem[] _items;


        public ProductImageItem[] Items {
            get {
                return _items;
            }
            set {
                if (_items != value) {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        #region INotifyPropertyChanged 成员

       
        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }

    
    /// <summary>
    /// One picture slot. Changing Value raises both PropertyChanged and ValueChanged, and the
    /// owning view model listens to ValueChanged. HasEmpty is true when no picture is held.
    /// </summary>
    public class ProductImageItem : INotifyPropertyChanged {
        private EbayPictures _value;
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
        public EbayPictures Value {
			get { return _value; }
			set {
                if (_value != value) {
                    _value = value;
                    OnPropertyChanged("Value");
                    OnValueChanged();
                }
            }
        }
        private bool _hasError;

        public bool HasError {
            get { return _hasError; }
            set {
                if (_hasError != value) {
                    _hasError = value;
                    OnPropertyChanged("HasError");
                }
            }
        }

        public ProductImageItem() {
            HasError = false;
        }

        public event EventHandler ValueChanged;
        private void OnValueChanged() {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        public bool HasEmpty
        {
            get
            {
                return Value == null;
            }
        }

        internal void Clear() {
            Value = null;
        }
    }
}
