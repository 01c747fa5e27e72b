/*
 * Holds the collection choices for a Chukou1 submission: a list of ChukouLocation entries and the
 * selected one. Both start null because no constructor fills them, and every assignment of a new
 * value raises a change notification.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 出口易
    /// </summary>
    [DataContract]
    public class Chukou1SubmitParameter : SubmitParameterBase
    {
        private ChukouLocation _selectLocation;
        private List<ChukouLocation> _locations;

        /// <summary>
        /// 选中的揽件模式
        /// </summary>
        [DataMember]
        public ChukouLocation SelectLocation
        {
            get { return _selectLocation; }
            set
            {
                // ChukouLocation overrides Equals but not the != operator, so this is a reference
                // check: a new instance with the same Name still counts as a change.
                if (_selectLocation != value)
                {
                    _selectLocation = value;
                    OnPropertyChanged("SelectLocation");
                }
            }
        }

        /// <summary>
        /// 揽件模式集合
        /// </summary>
        [DataMember]
        public List<ChukouLocation> Locations
        {
            get { return _locations; }
            set
            {
                if (_locations != value)
                {
                    _locations = value;
                    OnPropertyChanged("Locations");
                }
            }
        }
    }
}
