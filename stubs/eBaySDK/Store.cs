// Stand-in for the eBay .NET SDK (eBay.Service.Core.Soap): GetStore and the store types it returns.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace eBay.Service.Core.Soap
{
    public class GetStoreRequestType : AbstractRequestType
    {
    }

    public class GetStoreResponseType : AbstractResponseType
    {
        public StoreType Store { get; set; }
    }

    public class StoreType
    {
        public string Name { get; set; }
        public string URL { get; set; }
        public string Description { get; set; }
        [XmlArrayItem("CustomCategory")]
        public List<StoreCustomCategoryType> CustomCategories { get; set; }
    }

    public class StoreCustomCategoryType
    {
        public long CategoryID { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        [XmlElement("ChildCategory")]
        public List<StoreCustomCategoryType> ChildCategory { get; set; }
    }

    public partial class eBayAPIInterfaceService
    {
        public GetStoreResponseType GetStore(GetStoreRequestType request)
        {
            return Call<GetStoreResponseType>("GetStore", request);
        }
    }
}
