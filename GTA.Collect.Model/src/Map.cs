/*
 * Holds the data contracts of the collect mapping, which links a source category, its properties
 * and their values to a target platform. A CategoryMapRequest goes to GetCategoryMapWithSource,
 * which answers with a CategoryMapSourceResponse of MapCategoryInfo candidates. A chosen pair goes
 * back as CategoryMapInfo to GetMapByCategory, which returns PropertyValueMapResponse records with
 * their value mappings. The user's confirmed choices go up as a MapSaveRequest with nested
 * property and value maps through SaveMap. MapRecordResult pairs a returned record with the
 * product's own properties.
 */
using System.Collections.Generic;
using System.Linq;
using GTA.Collect.Model.Map.Model;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace GTA.Collect.Model.Map.Model
{
    /// <summary>
    /// 映射记录的来源：按用户确认的条数（Count）还是按词条（Term）
    /// </summary>
    public enum MapType
    {
        /// <summary>
        /// None is 0, so it is the value of any MapType field that is never set.
        /// </summary>
        None,
        Term,
        Count,
    }

    /// <summary>
    /// 普通属性或 SKU 属性
    /// </summary>
    public enum PropertyType
    {
        Attr,
        Sku,
    }

    /// <summary>
    /// 来源类目的一个候选目标类目
    /// </summary>
    public class MapCategoryInfo
    {
        public long SysCategoryId { get; set; }

        public long SysMapCategoryId { get; set; }

        /// <summary>
        /// Nullable, so a target category can be sent without a platform id.
        /// </summary>
        public long? MapPlatformId { get; set; }

        public string MapCategoryName { get; set; }

        public ShopSite MapSite { get; set; }

        /// <summary>
        /// 所有用户确认的次数
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 确认过的用户数
        /// </summary>
        public int UserCount { get; set; }
    }

    /// <summary>
    /// 一个属性映射记录与本商品来源属性的匹配结果
    /// </summary>
    public class MapRecordResult
    {
        public CaptureAttrMapping TargetProperty { get; set; }

        public List<CaptureAttrMapping> SourceProperty { get; set; }

        public Response.PropertyValueMapResponse MapRecord { get; set; }

        /// <summary>
        /// 目标属性对应多个来源属性（SKU 属性组合），其取值为各来源值逗号相连
        /// </summary>
        public bool IsMutil
        {
            // True only for two or more source properties. With [Color, Size] it is true; with a
            // null list or a single property it is false.
            get { return SourceProperty != null && SourceProperty.Count > 1; }
        }
    }
}

namespace GTA.Collect.Model.Map.Request
{
    /// <summary>
    /// 查询来源类目的目标类目
    /// </summary>
    public class CategoryMapRequest
    {
        public PlatFormType SourcePlatFormType { get; set; }

        public PlatFormType MapPlatFormType { get; set; }

        public string SourceCategoryName { get; set; }

        /// <summary>
        /// The source category id is a long, while PropertyMapSaveRequest and
        /// PropertyValueMapResponse hold their source property ids as strings.
        /// </summary>
        public long SourcePlatformId { get; set; }

        public ShopSite MapSite { get; set; }
    }

    /// <summary>
    /// 查询一对类目之间的属性映射
    /// </summary>
    public class CategoryMapInfo
    {
        public long SysCategoryId { get; set; }

        public long SysMapCategoryId { get; set; }

        public MapType MapType { get; set; }

        public ShopSite MapSite { get; set; }
    }

    /// <summary>
    /// 上传用户确认的映射
    /// </summary>
    public class MapSaveRequest
    {
        public PlatFormType SourcePlatformType { get; set; }

        public string SourceCategoryName { get; set; }

        public long SourcePlatformId { get; set; }

        public PlatFormType MapPlatformType { get; set; }

        public string MapCategoryName { get; set; }

        public long? MapPlatformId { get; set; }

        public ShopSite MapSite { get; set; }

        /// <summary>
        /// Nests property maps, each with its own value maps, so one call uploads a category pair
        /// with all its confirmed properties and values.
        /// </summary>
        public List<PropertyMapSaveRequest> PropertyMaps { get; set; }
    }

    public class PropertyMapSaveRequest
    {
        public PropertyType PropertyType { get; set; }

        /// <summary>
        /// Text rather than a number on the source side; the target side uses long? as
        /// MapPlatformId.
        /// </summary>
        public string SourcePlatformId { get; set; }

        public string SourcePropertyName { get; set; }

        public long? MapPlatformId { get; set; }

        public string MapPropertyName { get; set; }

        public List<ValueMapSaveRequest> PropertyValueMaps { get; set; }
    }

    public class ValueMapSaveRequest
    {
        /// <summary>
        /// On the save side the source value id is long?, but MapValueResult returns it as a
        /// string. Converting between the two needs a parse.
        /// </summary>
        public long? SourcePlatformId { get; set; }

        public string SourceValue { get; set; }

        public long? MapPlatformId { get; set; }

        public string MapValue { get; set; }
    }

    /// <summary>
    /// 一个属性及其取值（查询映射用）
    /// </summary>
    public class PropertyRequestInfo
    {
        /// <summary>
        /// The property id is text here, not a number.
        /// </summary>
        public string ProrpertId { get; set; }

        public string PropertyName { get; set; }

        public PropertyType PropertyType { get; set; }

        public List<ValueRequestInfo> ValueInfos { get; set; }
    }

    public class ValueRequestInfo
    {
        public long? Id { get; set; }

        public string Name { get; set; }
    }
}

namespace GTA.Collect.Model.Map.Response
{
    /// <summary>
    /// 来源类目的目标类目候选
    /// </summary>
    public class CategoryMapSourceResponse
    {
        public MapType MapType { get; set; }

        public List<MapCategoryInfo> MapCateogoryInfos { get; set; }
    }

    /// <summary>
    /// 一个属性映射记录：来源属性（SKU 属性可为逗号相连的多个）到目标属性，及其取值的映射
    /// </summary>
    public class PropertyValueMapResponse
    {
        public PropertyType PropertyType { get; set; }

        public string SourcePlatformId { get; set; }

        public string SourceName { get; set; }

        public long? MapPlatformId { get; set; }

        public string MapName { get; set; }

        public int Count { get; set; }

        public int UserCount { get; set; }

        /// <summary>
        /// The value mappings belong to this one property record.
        /// </summary>
        public List<MapValueResult> ValueMapResult { get; set; }
    }

    public class MapValueResult
    {
        public string SourcePlatformId { get; set; }

        public string SourceValue { get; set; }

        public long? MapPlatformId { get; set; }

        public string MapValue { get; set; }

        public int Count { get; set; }

        public int UserCount { get; set; }
    }
}

namespace GTA.Collect.Model.CategoryPropertyMap
{
    /// <summary>
    /// 目标类目的一个候选（来源类目有多个候选目标类目时交给用户选择）
    /// </summary>
    public class CategoryMapRecord
    {
        /// <summary>
        /// Carries MapCategoryInfo's fields plus a MapType. A record can therefore be filled from
        /// one candidate together with the MapType of its CategoryMapSourceResponse.
        /// </summary>
        public long SysCategoryId { get; set; }

        public long SysMapCategoryId { get; set; }

        public long? MapPlatformId { get; set; }

        public string MapCategoryName { get; set; }

        public ShopSite MapSite { get; set; }

        public MapType MapType { get; set; }

        public int Count { get; set; }

        public int UserCount { get; set; }
    }
}
