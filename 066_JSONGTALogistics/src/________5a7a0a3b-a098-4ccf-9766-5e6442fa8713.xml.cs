using System.Xml.Serialization;

namespace JSON.GTA.Logistics
{
}
