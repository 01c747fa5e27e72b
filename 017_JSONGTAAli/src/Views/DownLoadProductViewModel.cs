/*
 * View model for the product download dialog. It exposes the fixed set of selectable online
 * states, the current state selection, the caller's group list and the chosen group. Setters raise
 * PropertyChanged only when the value changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    public class DownLoadProductViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public DownLoadProductViewModel(List<ProductGroupInfos> groups)
        {
            Groups = groups;
        }

        /// <summary>
        /// Expression-bodied, so every read builds a new array of the four options: onSelling,
        /// offline, auditing and editingRequired.
        /// </summary>
        public ProductOnlineState[] OnlineStates=> new[] { ProductOnlineState.onSelling, ProductOnlineState.offline, ProductOnlineState.auditing, ProductOnlineState.editingRequired };
        /// <summary>
        /// Preselects onSelling and offline, so pressing OK straight away syncs those two. It is
        /// kept untyped; the view casts its elements back to ProductOnlineState.
        /// </summary>
        private IEnumerable _selectProductStatus = new[] { ProductOnlineState.onSelling, ProductOnlineState.offline };
        public IEnumerable SelectProductStatus
        {
            get { return _selectProductStatus; }
            set
            {
                if (_selectProductStatus != value)
                {
                    _selectProductStatus = value;
                    OnPropertyChanged(nameof(SelectProductStatus));
                }
            }
        }
        /// <summary>
        /// Assigned only in the constructor. SelectGroup stays null until the user picks a group,
        /// so the view can hand back a null group.
        /// </summary>
        public List<ProductGroupInfos> Groups { get; private set; }
        private ProductGroupInfos _selectGroup;
        public ProductGroupInfos SelectGroup
        {
            get { return _selectGroup; }
            set
            {
                if (_selectGroup != value)
                {
                    _selectGroup = value;
                    OnPropertyChanged(nameof(SelectGroup));
                }
            }
        }


    }
}
