/*
 * Holds one message in a ticket thread: the original text, two translated texts, sender, date and
 * image URLs. The message is tied to its ticket by the constructor, and each setter raises
 * PropertyChanged only when the value differs.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.Entity
{
    public class WishTicketRetrieve : INotifyPropertyChanged
    {
        /// <summary>
        /// Only records the owning ticket. The message is not added to that ticket's
        /// WishTicketRetrieves, so the caller puts it into the array.
        /// </summary>
        public WishTicketRetrieve(WishTicket ownerTicket)
        {
            OwnerTicket = ownerTicket;
        }
        public WishTicket OwnerTicket { get; private set; }
        #region INotifyPropertyChanged Members
        /// <summary>
        /// Keeps handlers out of serialization of the message.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        private string _translatedMessage;

        public string TranslatedMessage
        {
            get => _translatedMessage;
            set
            {
                if (_translatedMessage != value)
                {
                    _translatedMessage = value;
                    OnPropertyChanged(nameof(TranslatedMessage));
                }
            }
        }


        private string _translatedMessageZH;

        public string TranslatedMessageZH
        {
            get => _translatedMessageZH;
            set
            {
                if (_translatedMessageZH != value)
                {
                    _translatedMessageZH = value;
                    OnPropertyChanged(nameof(TranslatedMessageZH));
                }
            }
        }

        private string _message;

        public string Message
        {
            get => _message;
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }


        private string[] _imageUrls;

        /// <summary>
        /// Reference comparison: editing the array's elements raises no event, and only assigning a
        /// different array does.
        /// </summary>
        public string[] ImageUrls
        {
            get => _imageUrls;
            set
            {
                if (_imageUrls != value)
                {
                    _imageUrls = value;
                    OnPropertyChanged(nameof(ImageUrls));
                }
            }
        }


        private string _sender;

        public string Sender
        {
            get => _sender;
            set
            {
                if (_sender != value)
                {
                    _sender = value;
                    OnPropertyChanged(nameof(Sender));
                }
            }
        }


        private DateTime _date;

        /// <summary>
        /// DateTime.MinValue until set.
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set
            {
                if (_date != value)
                {
                    _date = value;
                    OnPropertyChanged(nameof(Date));
                }
            }
        }
    }
}
