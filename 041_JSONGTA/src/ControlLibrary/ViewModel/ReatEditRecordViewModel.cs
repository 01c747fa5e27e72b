/*
 * Holds a list of ReatEditRecords for binding, plus a wait flag and a wait message, and raises
 * PropertyChanged when any of them is given a new value.
 */
namespace JSON.GTA.ControlLibrary.ViewModel
{
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.BLL;
    using JSON.GTA.Entity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class ReatEditRecordViewModel : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private ObservableCollection<ReatEditRecords> _datas;
        private bool _isWaiting;
        private string _waiMessage;

        /// <summary>
        /// Wraps the given list in a new ObservableCollection, so Datas always receives a fresh
        /// reference and raises a change notification; later changes to the source list are not
        /// seen by the collection. A null list makes the ObservableCollection constructor throw.
        /// </summary>
        public void Load(List<ReatEditRecords> records)
        {
            this.Datas = new ObservableCollection<ReatEditRecords>(records);
        }



        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this._propertyChanged, value);
            }
            remove
            {
                this._propertyChanged = (PropertyChangedEventHandler) Delegate.Remove(this._propertyChanged, value);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Reads the handler into a local before the null check so a concurrent unsubscribe
            // cannot null it between check and call.
            PropertyChangedEventHandler changedEvent = this._propertyChanged;
            if (changedEvent != null)
            {
                changedEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ObservableCollection<ReatEditRecords> Datas
        {
            get
            {
                return this._datas;
            }
            set
            {
                // Comparison is by reference, so assigning the same collection again raises
                // nothing even if its contents changed.
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        public string WaiMessage
        {
            get
            {
                return this._waiMessage;
            }
            set
            {
                if (this._waiMessage != value)
                {
                    this._waiMessage = value;
                    this.OnPropertyChanged("WaiMessage");
                }
            }
        }
    }
}
