/*
 * Pairs a server type's name with a code, exposes both to data contract serialization, and treats
 * two instances as equal when their names match.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics.SmartParcel
{
    [DataContract]
    public class ServerType
    {
        public ServerType(string name, string code)
        {
            Name = name;
            Code = code;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        public override bool Equals(object obj)
        {
            // Code is ignored here, so two instances with the same name but different codes
            // compare equal.
            return obj is ServerType && ((ServerType)obj).Name == Name;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
