/*
 * Carries the outcome of one tracking query. Identity fields are fixed by the constructors, while
 * the route, status and event fields are settable and filled in by a helper.
 */
using System;
using System.Web.Script.Serialization;

namespace JSON.Trackers.Entity
{
    [Serializable]
    public class LogisticsResult
    {
        public LogisticsResult(string number, LogisticsType type, DateTime queryTime)
        {
            this.Number = number;
            this.Type = type;
            this.QueryTime = queryTime;
        }

        /// <summary>
        /// Stamps QueryTime with the local time at construction.
        /// </summary>
        public LogisticsResult(string number, LogisticsType type)
            : this(number, type, DateTime.Now)
        { }

        public String Number { get; private set; }
        public LogisticsType Type { get; private set; }
        public DateTime QueryTime { get; private set; }

        public String From { get; set; }
        public String To { get; set; }
        public String Message { get; set; }
        public LogisticsStatus Status { get; set; }
        /// <summary>
        /// Stays false unless a helper sets it, as ChinaPostHelper does when it reads a newData
        /// event.
        /// </summary>
        public bool Success { get; set; }
        public String StatusDesc { get; set; }
        public LogisticsStatus LogisticsStatus { get; set; }

        public EventInfo LatestEvent { get; set; }
        public EventInfo[] FromEventList { get; set; }
        public EventInfo[] ToEventList { get; set; }
    }
}
