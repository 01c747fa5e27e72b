namespace JSON.GTA.Ali.Entity
{
    using System;
    /// <summary>
    /// AliAeAnouncement
    /// </summary>
    public class AliAeAnouncement
    {
        /// <summary>
        /// AnouncementId
        /// </summary>
        public string AnouncementId { get; set; }

        /// <summary>
        /// BusinessType
        /// </summary>
        public string BusinessType { get; set; }

        /// <summary>
        /// CreateDatetime
        /// </summary>
        public Nullable<DateTime> CreateDatetime { get; set; }

        /// <summary>
        /// Content
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Uri
        /// </summary>
        public string Uri { get; set; }
    }
}
