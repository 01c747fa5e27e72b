/*
 * License grant for one module, typed by LicenseType and carrying an integer value and a title.
 * Only Value can be changed after construction.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class License
    {
        public License(LicenseType type, int value, Guid moduleId, string title)
        {
            Type = type;
            Value = value;
            ModuleId = moduleId;
            Title = title;
        }

        [DataMember]
        public LicenseType Type { get; private set; }

        [DataMember]
        public int Value { get; set; }

        [DataMember]
        public Guid ModuleId { get; private set; }

        [DataMember]
        public string Title { get; private set; }
    }
}
