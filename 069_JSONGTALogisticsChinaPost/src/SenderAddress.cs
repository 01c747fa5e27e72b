/*
 * Holds sender contact fields for data binding: each property setter stores a changed value and
 * raises PropertyChanged with that property's name, and the IDataErrorInfo members validate the
 * same fields on demand. The string indexer checks one field by name, and Error calls it for all
 * six fields and joins the non-empty messages. The setters never run validation, so a binding or
 * caller must query the indexer or Error after values change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace JSON.GTA.Logistics.ChinaPost
{
    /// <summary>
    /// Sender Address
    /// </summary>
    public class SenderAddress : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Excluded from serialization that honours NonSerialized, so subscribed handlers are not
        /// written out with the address data.
        /// </summary>
        [field: NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Explicit accessors store subscribers in _propertyChanged, which is the field
        /// OnPropertyChanged reads when raising the event.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Skips raising when nothing has subscribed, since invoking a null delegate would
            // throw.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private string _sname;
        /// <summary>
        /// 寄件人姓名
        /// </summary>
        public string Sname
        {
            get
            {
                return this._sname;
            }
            set
            {
                // String != compares text, so assigning equal text, or null over null, changes
                // nothing and raises no event.
                if (this._sname != value)
                {
                    this._sname = value;
                    // The literal must equal the property name and the indexer's case label, or
                    // bindings and validation miss this field.
                    OnPropertyChanged("Sname");
                }
            }
        }

        private string _sprovince;
        /// <summary>
        /// 寄件人所在省
        /// </summary>
        public string Sprovince
        {
            get
            {
                return this._sprovince;
            }
            set
            {
                if (this._sprovince != value)
                {
                    this._sprovince = value;
                    OnPropertyChanged("Sprovince");
                }
            }
        }

        private string _scity;
        /// <summary>
        ///  寄件人所在市
        /// </summary>
        public string Scity
        {
            get
            {
                return this._scity;
            }
            set
            {
                if (this._scity != value)
                {
                    this._scity = value;
                    OnPropertyChanged("Scity");
                }
            }
        }

        private string _saddress;
        /// <summary>
        /// 寄件人具体地址
        /// </summary>
        public string Saddress
        {
            get
            {
                return this._saddress;
            }
            set
            {
                if (this._saddress != value)
                {
                    this._saddress = value;
                    OnPropertyChanged("Saddress");
                }
            }
        }

        private string _sphone;
        /// <summary>
        /// 寄件人联系电话
        /// </summary>
        public string Sphone
        {
            get
            {
                return this._sphone;
            }
            set
            {
                if (this._sphone != value)
                {
                    this._sphone = value;
                    OnPropertyChanged("Sphone");
                }
            }
        }

        private string _spostcode;
        /// <summary>
        /// 邮编
        /// </summary>
        public string Spostcode
        {
            get
            {
                return this._spostcode;
            }
            set
            {
                if (this._spostcode != value)
                {
                    this._spostcode = value;
                    OnPropertyChanged("Spostcode");
                }
            }
        }

        #region IDataErrorInfo
        /// <summary>
        /// Returns one message per failing field, joined by newlines in the list's order, or an
        /// empty string when every field passes. For example, if only a 40-character Sname and a
        /// blank Scity fail, it yields the OverLength text, a newline, then the SenderCityNotNull
        /// text.
        /// </summary>
        public string Error
        {
            get
            {
                var exceList = new List<string>()
                {
                    this["Sname"],
                    this["Sprovince"],
                    this["Scity"],
                    this["Saddress"],
                    this["Sphone"],
                    this["Spostcode"],                    
                };

                // Empty results from valid fields are dropped so they add no blank lines.
                return string.Join(Environment.NewLine, exceList.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns a resource message for the named field's first failing rule, or an empty string
        /// when the field passes.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                     case "Sname":
                     // Optional field: null or whitespace passes without a length check, so even
                     // 40 spaces are accepted; otherwise more than 32 characters fails.
                     if (!string.IsNullOrWhiteSpace(this.Sname) && this.Sname.Length > 32)
                     {
                         return Properties.Resources.OverLength;
                     }
                     break;
                     case "Sprovince":
                     if (!string.IsNullOrWhiteSpace(this.Sprovince) && this.Sprovince.Length > 64)
                     {
                         return Properties.Resources.OverLength;
                     }
                     break;
                     case "Scity":
                     // Required field: the blank check comes first, which also keeps a null value
                     // away from the Length read below.
                     if (string.IsNullOrWhiteSpace(this.Scity))
                     {
                         return Properties.Resources.SenderCityNotNull;
                     }
                     if (this.Scity.Length > 64)
                     {
                         return Properties.Resources.OverLength;
                     }
                     break;
                    case "Saddress":
                     // Optional, with a 512-character limit, the widest limit here.
                     if (!string.IsNullOrWhiteSpace(this.Saddress) && this.Saddress.Length > 512)
                     {
                         return Properties.Resources.OverLength;
                     }
                     break;
                    case "Sphone":
                     // Optional, limited to 64 characters like province and city.
                     if (!string.IsNullOrWhiteSpace(this.Sphone) && this.Sphone.Length > 64)
                     {
                         return Properties.Resources.OverLength;
                     }
                     break;
                    case "Spostcode":
                     // Required like Scity; a blank value returns the SenderPhoneNotNull message
                     // before the 32-character check.
                     if (string.IsNullOrWhiteSpace(this.Spostcode))
                     {
                         return Properties.Resources.SenderPhoneNotNull;
                     }
                     if (this.Spostcode.Length > 32)
                     {
                         return Properties.Resources.OverLength;
                     }
                     break;
                    
                    // Unknown names, including misspelled ones, fall through and count as valid.
                    default:
                        break;
                }

                return string.Empty;
            }
        }
        #endregion
    }
}
