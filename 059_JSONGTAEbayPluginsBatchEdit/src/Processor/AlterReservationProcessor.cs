/*
 * Batch-edit step that sets a nullable date and time on each value to the one held in its Info
 * argument. A null choice clears the value, and Info's text form then shows the cancel-reservation
 * message instead of a date.
 */
using JSON.GTA.BatchEditBase;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class AlterReservationProcessor : ProcessorBase<DateTime?, AlterReservationProcessor.Info>
    {
        public override string Title
        {
            get { return lang.AlterReservationProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterReservationProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {

            return new Info();
        }

        /// <summary>
        /// The incoming value is ignored: Process always returns argument.SelectedDateTime, so a
        /// null selection yields null for every item.
        /// </summary>
        protected override DateTime? Process(DateTime? value, Info argument)
        {
            value = argument.SelectedDateTime;
            return value;
        }

        public class Info : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private DateTime? _selectedDateTime;

            public DateTime? SelectedDateTime
            {
                get { return _selectedDateTime; }
                set
                {
                    if (_selectedDateTime != value)
                        _selectedDateTime = value;
                    OnPropertyChanged("SelectedDateTime");
                }
            }
            /// <summary>
            /// Null is shown as lang.CancelReservation; otherwise the date's own ToString text is
            /// used, which follows the current culture.
            /// </summary>
            public override string ToString()
            {
                if (this.SelectedDateTime==null)
                    return lang.CancelReservation;
                return this.SelectedDateTime.ToString();
            }
        }
    }
}
