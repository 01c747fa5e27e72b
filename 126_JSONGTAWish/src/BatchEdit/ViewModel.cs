/*
 * Holds the batch-edit window's state for one shop and a fixed array of products. The constructor
 * builds the editable-field models, passing the shop only to the two image models. The queued
 * actions live in an observable collection that is changed through add, replace and delete calls,
 * so bound lists update as it changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BatchEdit.Model;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit
{
    /// <summary>
    /// The batch-edit window's state: the fields that can be edited (Models), the one chosen, and
    /// the queued edits (ActionItems) that Execute runs over the selected products.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        private IModel _selectedModel;

        public ViewModel(OnlineShop shop, WishProduct[] products)
        {
            Products = products;
            ActionItems = new ObservableCollection<ActionItem>();
            Models = new IModel[]
            {
                new TitleModel(),
                new DescribeModle(),
                new KeywordModel(),
                new BrandModel(),
                new MainSkuModel(),
                new VariantsSkuModel(),
                new ChildSkuModel(),
                new MainImgModel(shop),
                new AdditionalImgModel(shop),
                new PriceModel(),
                new MsrpModel(),
                new localizationPriceModel(),
                new NumberModel(),
                new ShippingCostModel(),
                new LocalizedShippingModel(),
                new ShippingMinTimeModel(),
                new ShippingMaxTimeModel(),
                new ProductEnabledModel(),
            };
            // Models[0], the title model, is the initial selection, so reordering the array
            // changes which field is shown first.
            SelectedModel = Models[0];
        }

        public WishProduct[] Products { get; private set; }

        public IModel[] Models { get; private set; }

        public ObservableCollection<ActionItem> ActionItems { get; private set; }

        public IModel SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                // Assigning the model that is already selected raises no notification.
                if (_selectedModel != value)
                {
                    _selectedModel = value;
                    OnPropertyChanged("SelectedModel");
                }
            }
        }

        public void AddActionItem(ActionItem item)
        {
            ActionItems.Add(item);
        }

        /// <summary>
        /// Puts newItem in oldItem's place; false when oldItem is no longer in the list (the
        /// window then offers to add newItem instead).
        /// </summary>
        public bool SaveActionItem(ActionItem oldItem, ActionItem newItem)
        {
            // A null oldItem counts as not found instead of being searched for.
            int index = oldItem == null ? -1 : ActionItems.IndexOf(oldItem);
            if (index < 0)
                return false;
            // Replacing by index keeps the action's position; editing the second of three leaves
            // it second. The collection reports this as a single Replace change.
            ActionItems[index] = newItem;
            return true;
        }

        public void DelateItem(ActionItem item)
        {
            // An item that is not in the list leaves the collection unchanged.
            ActionItems.Remove(item);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first stops the last subscriber from detaching between the null
            // check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
