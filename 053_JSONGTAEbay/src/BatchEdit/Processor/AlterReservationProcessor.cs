/*
 * Sets or cancels a scheduled listing time in a batch edit. Process discards the incoming value
 * and returns the DateTime held in the Info argument, so a null SelectedDateTime clears the
 * schedule.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.BatchEdit.Model;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    /// <summary>
    /// 修改预约刊登
    /// </summary>
    class AlterReservationProcessor : ProcessorBase<DateTime?, AlterReservationProcessor.Info>
    {
        public override string Title => lang.AlterReservationProcessor;

        public override string DataTemplateKey => "AlterReservationProcessor";

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override DateTime? Process(DateTime? value, Info argument)
        {
            value = argument.SelectedDateTime;
            return value;
        }

        /// <summary>
        /// Holds the chosen time for binding. ToString shows the time, or the cancel-reservation
        /// text when no time is set.
        /// </summary>
        public class Info : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private DateTime? _selectedDateTime;
            public DateTime? SelectedDateTime
            {
                get
                {
                    return this._selectedDateTime;
                }
                // PropertyChanged is raised on every assignment, even when the value is unchanged.
                set
                {
                    if (this._selectedDateTime != value)
                    {
                        this._selectedDateTime = value;
                    }
                    OnPropertyChanged("SelectedDateTime");
                }
            }

            public override string ToString()
            {
                if (this.SelectedDateTime.HasValue)
                {
                    return this.SelectedDateTime.ToString();
                }
                return lang.CancelReservation;
            }
        }
    }
}
