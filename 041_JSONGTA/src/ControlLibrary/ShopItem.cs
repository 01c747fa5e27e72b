/*
 * Wraps an OnlineShop as a selectable list entry. Changing IsSelected or ChangeColor first raises
 * the parameterless SelectChanged event and then PropertyChanged, and both happen only when the
 * value actually differs. Titles shows the shop's nickname.
 */
using JSON.GTA.Entity;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 可选择的网店项
    /// </summary>
    public class ShopItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Carries no arguments, so subscribers must read the item's state themselves. It fires for
        /// colour changes as well as selection changes.
        /// </summary>
        public event Action SelectChanged;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    if (SelectChanged != null)
                    {
                        SelectChanged();
                    }
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private Brush _changeColor;
        public Brush ChangeColor
        {
            get { return _changeColor; }
            set
            {
                if (_changeColor != value)
                {
                    _changeColor = value;
                    if (SelectChanged != null)
                    {
                        SelectChanged();
                    }
                    OnPropertyChanged("ChangeColor");
                }
            }
        }

        public OnlineShop Shop { get; private set; }

        public string Titles
        {
            get { return Shop.Nickname; }
        }

        public ShopItem(OnlineShop shop)
        {
            // A null shop is rejected at once, because Titles and callers read Shop without
            // checks.
            if (shop == null)
            {
                throw new ArgumentNullException("shop");
            }
            Shop = shop;
        }
    }
}
