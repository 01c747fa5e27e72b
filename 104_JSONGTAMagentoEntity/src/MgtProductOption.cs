/*
 * Models one custom option of a product, with validation through IDataErrorInfo. Option fields are
 * kept in a dictionary keyed by the option type, so Fields always shows the list for the current
 * Type. Switching Type and back restores the earlier list. Error combines the title check with the
 * Error of each field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Magento.Entity
{
    public class MgtProductOption : INotifyPropertyChanged, IDataErrorInfo
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set { if (_id != value) { _id = value; OnPropertyChanged("Id"); } }
        }

        private int? _optionId;
        public int? OptionId
        {
            get { return _optionId; }
            set { if (_optionId != value) { _optionId = value; OnPropertyChanged("OptionId"); } }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { if (_title != value) { _title = value; OnPropertyChanged("Title"); } }
        }

        MgtProductOptionType _type;
        public MgtProductOptionType Type
        {
            get { return _type; }
            // Fields is resolved by Type, so a change of Type also announces Fields. This lets
            // bound field lists switch along with it.
            set { if (_type != value) { _type = value; OnPropertyChanged("Type"); OnPropertyChanged("Fields"); } }
        }

        private bool _isRequire;
        public bool IsRequire
        {
            get { return _isRequire; }
            set { if (_isRequire != value) { _isRequire = value; OnPropertyChanged("IsRequire"); } }
        }

        /// <summary>
        /// One field list is stored per option type. A list edited under DropDown is still there
        /// after switching to another type and back.
        /// </summary>
        private Dictionary<MgtProductOptionType, MgtProductOptionField[]> _fields = new Dictionary<MgtProductOptionType, MgtProductOptionField[]>();
        public MgtProductOptionField[] Fields
        {
            get
            {
                MgtProductOptionField[] fds;
                // When the current type has no entry, or only a null or empty one, one default
                // field is created and stored. Its title is required exactly when IsSelect is
                // true, and later reads return that same stored array.
                if (!_fields.TryGetValue(Type, out fds) || fds == null || fds.Length == 0)
                {
                    fds = new MgtProductOptionField[] { new MgtProductOptionField(IsSelect) };
                    _fields[Type] = fds;
                }

                return fds;
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    // Rejects empty arrays as well as null, so each type always has at least one
                    // field stored after a set.
                    throw new ArgumentNullException("Fields");
                }
                _fields[Type] = value; 
                OnPropertyChanged("Fields");
            }
        }

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Validation
        public string Error
        {
            get
            {
                List<string> rs = new List<string>(new[] { this["Title"] });

                // Reading Fields here can create and store a default field for the current Type.
                // Computing Error can therefore change _fields, though it raises no notification.
                foreach (MgtProductOptionField f in this.Fields)
                {
                    rs.Add(f.Error);
                }

                return String.Join(Environment.NewLine, rs.Where(tmp => !String.IsNullOrWhiteSpace(tmp)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Title")
                {
                    if (String.IsNullOrWhiteSpace(Title))
                    {
                        return lang.ProductOptionTitleNotEmpty;
                    }
                    if (Title.Length > 255)
                    {
                        return lang.ProductOptionTitleLessThan255;
                    }
                }

                return String.Empty;
            }
        }
        #endregion

        /// <summary>
        /// True for DropDown, Checkbox, Multiple and Radio. This flag decides whether default
        /// fields demand a title.
        /// </summary>
        public bool IsSelect
        {
            get { return Type == MgtProductOptionType.DropDown || Type == MgtProductOptionType.Checkbox || Type == MgtProductOptionType.Multiple || Type == MgtProductOptionType.Radio; }
        }
    }
}
