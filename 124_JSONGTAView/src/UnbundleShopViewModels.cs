/*
 * View model for the unbinding dialog. The constructor starts an asynchronous load of the reason
 * table. The callback stores the table in ReasonsDatas and copies its texts into DisplayData for
 * the list. Save maps the selected texts in Data back to reason ids and sends them with Phone as
 * the contact. Every property raises PropertyChanged only when its new value differs from the
 * stored one.
 */
namespace JSON.GTA.View
{
    using JSON.GTA.API.Contract.Entity;
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class UnbundleShopViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps event subscribers out of any serialization of this object; the custom event
        /// accessors below add and remove handlers on this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private Dictionary<int, string> _reasonsDatas;
        public Dictionary<int, string> ReasonsDatas
        {
            get
            {
                return _reasonsDatas;
            }
            set
            {
                // Dictionaries and lists are compared by reference, so changing the same instance
                // in place and assigning it again raises no notification.
                if (_reasonsDatas != value)
                {
                    _reasonsDatas = value;
                    OnPropertyChanged("ReasonsDatas");
                }
            }
        }
        private List<string> _Data;
        public List<string> Data
        {
            get
            {
                return _Data;
            }
            set
            {
                if (_Data != value)
                {
                    _Data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        private string _phone;
        public string Phone
        {
            get
            { return _phone; }
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged("Phone");
                }
            }
        }
        private string _describe;
        public string Describe
        {
            get
            { return _describe; }
            set
            {
                if (_describe != value)
                {
                    _describe = value;
                    OnPropertyChanged("Describe");
                }
            }
        }
        private List<string> _displayData;
        public List<string> DisplayData
        {
            get
            {
                return _displayData;
            }
            set
            {
                if (_displayData != value)
                {
                    _displayData = value;
                    OnPropertyChanged("DisplayData");
                }
            }
        }

        public UnbundleShopViewModels()
        {
            // Loads on a background path, so ReasonsDatas and DisplayData stay null until
            // CallbackMethod runs.
            ThreadProxy.Execute<Dictionary<int, string>>(GetReasons, CallbackMethod);
        }
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // When loading fails, the error is shown and both ReasonsDatas and DisplayData
                // stay null.
                UserInterfaceFactory.Message.ShowMessage(obj.Error.Message);
                return;
            }
            this.ReasonsDatas = obj.Result as Dictionary<int, string>;
            // The display list takes its texts in the order they are enumerated from ReasonsDatas.
            this.DisplayData = this.ReasonsDatas.Select(o => { return o.Value; }).ToList();
        }
        public Dictionary<int, string> GetReasons()
        {
            // The dictionary is built in descending key order. ToDictionary throws if two entries
            // share a key.
            return ApiClient.GetUnbindingClient().GetReasons().OrderByDescending(o => o.Key).ToDictionary(key => key.Key, value => value.Value);
        }
        public bool Save()
        {
            List<ReasonDetail> reasonDetails = new List<ReasonDetail>();
            // Loops over the known reasons rather than over Data, so only texts found in the table
            // are sent. If two ids share the same text and that text is selected, both ids are
            // sent.
            foreach (var o in this.ReasonsDatas)
            {
                if (this.Data.Contains(o.Value))
                {
                    // Only the reason with id 0 carries the Describe text as OtherReason. For
                    // example, selecting texts for ids 3 and 0 sends two details, and only the
                    // id-0 detail includes Describe.
                    if (o.Key == 0)
                    {
                        reasonDetails.Add(new ReasonDetail()
                        {
                            ReasonId = o.Key,
                            OtherReason = this.Describe,
                            Reason = o.Value
                        });
                        continue;
                    }
                    reasonDetails.Add(new ReasonDetail()
                    {
                        ReasonId = o.Key,
                        Reason = o.Value
                    });
                }
            }
            // Sends the collected details even when the list is empty.
            return ApiClient.GetUnbindingClient().Save(new UnbindingReasonInfo()
            {
                Contact = this.Phone,
                ReasonDetails = reasonDetails,
            });
        }
    }
}
