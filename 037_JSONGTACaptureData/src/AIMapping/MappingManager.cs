/*
 * Maps a captured product's category and its attribute and SKU properties onto a target platform,
 * using mapping records fetched through CollectAPI, and uploads the finished mappings. GetMapping
 * first runs SourceManager.HandlerSource and asks for a category map. With exactly one candidate
 * category it maps properties at once; with several it stores them as CategoryMapRecords, so a
 * caller can pick one and pass it to the public GetPropertyValueMap. Property mapping tries Term
 * records before Count records, fetching Count records lazily and sharing them by ref between the
 * SKU and attribute passes. A running list of used source properties keeps one source property
 * from serving two targets.
 */
using GTA.Collect.Model.CategoryPropertyMap;
using GTA.Collect.Model.CollectBox;
using GTA.Collect.Model.Enum;
using GTA.Collect.Model.Map.Model;
using GTA.Collect.Model.Map.Request;
using GTA.Collect.Model.Map.Response;
using JSON.GTA.BasicLibrary;
using JSON.GTA.CaptureData.AIMapping.SourceHandler;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.CaptureData.AIMapping
{
    /// <summary>
    /// Every member is static, so calls share nothing but the Logger.
    /// </summary>
    public class MappingManager
    {
        /// <summary>
        /// The catch blocks log only ex.Message, not the stack trace.
        /// </summary>
        public static ILog Logger = LogProvider.GetCurrentClassLogger();
        /// <summary>
        /// Returns null for a null model. Otherwise it returns the handled model, with the target
        /// category and property mappings filled when exactly one category matched, or with
        /// CategoryMapRecords filled when several did.
        /// </summary>
        public static MappingModel GetMapping(MappingModel source)
        {
            if (source == null) return null;
            // The handled model replaces the argument, so every later step and the return value
            // use it.
            source = SourceManager.HandlerSource(source);
            if (NeedMapping(source))
            {
                // GetCategoryMap logs API errors and returns null, and the next check turns that
                // null into an early return of the unmapped model.
                var mapCategory = GetCategoryMap(source);
                if (mapCategory == null || mapCategory.MapType==MapType.None||
                   !mapCategory.MapCateogoryInfos.IsEmptyAndGreaterThanZero())
                    return source;
                // With one candidate the category is clear, so properties are mapped right away.
                if (mapCategory.MapCateogoryInfos.Count == 1)
                {
                    var category = mapCategory.MapCateogoryInfos.FirstOrDefault();
                    GetPropertyValueMap(source, mapCategory.MapType, category);
                }
                else
                {
                    // With several candidates nothing is mapped here. Each candidate is copied
                    // with the response's shared MapType and its own Count and UserCount, so a
                    // caller can choose one and pass it to the public GetPropertyValueMap.
                    List<CategoryMapRecord> countRecords = new List<CategoryMapRecord>();
                    foreach (var item in mapCategory.MapCateogoryInfos)
                    {
                        countRecords.Add(new CategoryMapRecord()
                        {
                            Count = item.Count,
                            MapCategoryName = item.MapCategoryName,
                            MapPlatformId = item.MapPlatformId,
                            MapSite = item.MapSite,
                            MapType = mapCategory.MapType,
                            SysCategoryId = item.SysCategoryId,
                            SysMapCategoryId = item.SysMapCategoryId,
                            UserCount = item.UserCount
                        });
                    }
                    source.CategoryMapRecords = countRecords;
                }
            }
            return source;
        }

        /// <summary>
        /// Entry point for a candidate picked from CategoryMapRecords. Count and UserCount are not
        /// carried into the MapCategoryInfo; only the identifiers, the name and MapSite are read
        /// downstream.
        /// </summary>
        public static void GetPropertyValueMap(MappingModel source, CategoryMapRecord record)
        {
            var category = new MapCategoryInfo()
            {
                MapCategoryName = record.MapCategoryName,
                MapPlatformId = record.MapPlatformId,
                MapSite = record.MapSite,
                SysCategoryId = record.SysCategoryId,
                SysMapCategoryId = record.SysMapCategoryId
            };
            GetPropertyValueMap(source, record.MapType, category);
        }

        /// <summary>
        /// Sets the target category on the model, then fetches mapping records and binds them. Any
        /// exception, including one from the CollectAPI calls, is logged and ends the method, and
        /// whatever was already set stays on the model.
        /// </summary>
        private static void GetPropertyValueMap(MappingModel source, MapType mapType, MapCategoryInfo mapCategory)
        {
            try
            {
                // These are set before the target properties are checked, so the target category
                // stays on the model even when no property gets mapped.
                source.TargeCategoryId = mapCategory.MapPlatformId;
                source.TargeCategoryName = mapCategory.MapCategoryName;
                // A missing delegate or a null result ends the method with no property mappings.
                var targetProperties = source.GetTargetProperties?.Invoke(mapCategory.MapPlatformId.ToString());
                if (targetProperties == null) return;
                var maptye = mapType;
                var records = new List<PropertyValueMapResponse>();
                // Only a Term category map looks at Term records first. records starts empty, so
                // any other type goes straight to Count at the next check. Example: a Term map
                // with no Term records fetches Count records and binds with maptye Count.
                if (maptye == MapType.Term)
                    records = GetMapByCategory(mapCategory, maptye);
                if (!records.IsEmptyAndGreaterThanZero())
                {
                    maptye = MapType.Count;
                    records = GetMapByCategory(mapCategory, maptye);
                }
                // maptye is passed on so that later ordering and fallbacks know which record set
                // matched.
                if (records.IsEmptyAndGreaterThanZero())
                {
                    BindMap(mapCategory, source, targetProperties, records, maptye);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("获取属性匹配异常:" + ex.Message);
            }
        }

        /// <summary>
        /// Splits the records by PropertyType and maps SKU and attribute properties separately.
        /// countRecord starts empty and is passed by ref to both calls, so Count records fetched
        /// during the SKU pass are reused by the attribute pass. A property type with no records
        /// leaves its list on the model unchanged.
        /// </summary>
        private static void BindMap(MapCategoryInfo mapCategory, MappingModel source, TargetPropertyInfo targetProperties, List<PropertyValueMapResponse> record, MapType maptye)
        {
            List<PropertyValueMapResponse> countRecord = new List<PropertyValueMapResponse>();
            var dicPropertyType = record.GroupBy(x => x.PropertyType).ToDictionary(key => key.Key, item => item.ToList());
            if (dicPropertyType.ContainsKey(PropertyType.Sku))
            {
                // The current CaptureSkuMappings serve as the source properties and are then
                // replaced by the result.
                source.CaptureSkuMappings = GetPropertyMapping(mapCategory, source.CaptureSkuMappings, targetProperties.SkuProperty, maptye, PropertyType.Sku, dicPropertyType[PropertyType.Sku], ref countRecord);
            }

            if (dicPropertyType.ContainsKey(PropertyType.Attr))
            {
                // Attribute sources come from CaptureSourceAttr, while the result goes to
                // CaptureAttrMappings.
                source.CaptureAttrMappings = GetPropertyMapping(mapCategory, source.CaptureSourceAttr, targetProperties.AttrProperty, maptye, PropertyType.Attr, dicPropertyType[PropertyType.Attr], ref countRecord);
            }
        }

        /// <summary>
        /// Walks the target properties in order. For each one it picks the first mapping record
        /// whose source properties resolve and are not yet used. Returns an empty list when the
        /// target or source list fails IsEmptyAndGreaterThanZero, and the caller stores that empty
        /// list.
        /// </summary>
        private static List<CaptureAttrMapping> GetPropertyMapping(MapCategoryInfo mapCategory, List<CaptureAttrMapping> source,
          List<CaptureAttrMapping> targetProperties, MapType maptye, PropertyType propertyType, List<PropertyValueMapResponse> records, ref List<PropertyValueMapResponse> countRecord)
        {
            List<CaptureAttrMapping> capture = new List<CaptureAttrMapping>();
            // Grows with each match, so later targets skip source properties that earlier targets
            // already took.
            List<CaptureAttrMapping> hasMaped = new List<CaptureAttrMapping>();
            if (targetProperties.IsEmptyAndGreaterThanZero() && source.IsEmptyAndGreaterThanZero())
            {
                foreach (var target in targetProperties)
                {
                    // Records which record set matched this target, so value mapping orders and
                    // falls back by the same type.
                    var thisType = maptye;
                    var mapRecord = GetMapRecordByProperty(records, maptye, source, target, hasMaped);
                    if (mapRecord == null && maptye != MapType.Count)
                    {
                        // Count records are fetched on the first miss. After that the ref list
                        // holds them, and GetMapByCategory returns it unchanged as long as it
                        // passes IsEmptyAndGreaterThanZero.
                        countRecord = GetMapByCategory(mapCategory, countRecord);
                        if (countRecord.IsEmptyAndGreaterThanZero())
                        {
                            thisType = MapType.Count;
                            // The shared Count list holds both property types, so it is filtered
                            // to the type being mapped.
                            mapRecord = GetMapRecordByProperty(countRecord.Where(x => x.PropertyType == propertyType),
                                        MapType.Count, source, target, hasMaped);
                        }
                    }
                    if (mapRecord != null)
                    {
                        // GetValueMaps runs inside this initializer, before the AddRange below, so
                        // hasMaped does not yet hold this match's own source properties.
                        var prop = new CaptureAttrMapping()
                        {
                            SourceAttrId = mapRecord.MapRecord.SourcePlatformId,
                            SourceAttrName = mapRecord.MapRecord.SourceName,
                            TargeAttrId = target.TargeAttrId,
                            TargeAttrName = target.TargeAttrName,
                            CaptureAttrValueMappings = GetValueMaps(mapRecord,
                                   countRecord, source, thisType, mapCategory, hasMaped)
                        };
                        // Source properties are marked only after the target is bound; a target
                        // with no match marks nothing.
                        hasMaped.AddRange(mapRecord.SourceProperty);
                        capture.Add(prop);
                    }
                }
            }
            return capture;
        }

        /// <summary>
        /// Returns true when any of the source properties was already used. A property with a real
        /// id (not empty and not "0") is compared by SourceAttrId only; any other property is
        /// compared by SourceAttrName. Example: id "0" with name "Color" matches any used entry
        /// named "Color".
        /// </summary>
        private static bool HasMap(List<CaptureAttrMapping> sourceProperty, List<CaptureAttrMapping> hasMapList)
        {
            if (sourceProperty.IsEmptyAndGreaterThanZero())
            {
                foreach (var property in sourceProperty)
                {
                    if (!string.IsNullOrEmpty(property.SourceAttrId) && property.SourceAttrId != "0")
                    {
                        if (hasMapList.Any(x => x.SourceAttrId == property.SourceAttrId))
                            return true;
                        // The id was already compared, so the name comparison is skipped for this
                        // property.
                        continue;
                    }
                    if (hasMapList.Any(x => x.SourceAttrName == property.SourceAttrName))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds value mappings for one matched target property, one target value at a time. A
        /// target value is left out when no source value is found in either the matched record or
        /// the Count fallback, so the result can be shorter than the target's value list.
        /// </summary>
        private static List<CaptureAttrValueMapping> GetValueMaps(MapRecordResult mapResult, List<PropertyValueMapResponse> countRecord, List<CaptureAttrMapping> source,
            MapType mapType, MapCategoryInfo mapCategory, List<CaptureAttrMapping> hasMap)
        {
            List<CaptureAttrValueMapping> captures = new List<CaptureAttrValueMapping>();
            var values = mapResult.TargetProperty.CaptureAttrValueMappings;
            if (values.IsEmptyAndGreaterThanZero())
            {
                foreach (var value in values)
                {
                    var value1 = GetValueMap(mapResult, mapType, value);
                    if (value1 == null && mapType != MapType.Count)
                    {
                        // Same lazy Count fetch as in GetPropertyMapping. countRecord here is a
                        // plain parameter, so a list fetched at this point does not reach the
                        // caller's ref variable.
                        countRecord = GetMapByCategory(mapCategory, countRecord);
                        // Passing the matched record's SourceName makes the candidates the Count
                        // records whose SourceName equals it, compared without case, so the value
                        // fallback stays on the same source property.
                        var countmapResult = GetMapRecordByProperty(countRecord, MapType.Count, source, mapResult.TargetProperty, hasMap, mapResult.MapRecord.SourceName);
                        if (countmapResult != null)
                        {
                            value1 = GetValueMap(countmapResult, MapType.Count, value);
                        }
                    }
                    if (value1 != null)
                        captures.Add(value1);
                }
            }
            return captures;
        }

        /// <summary>
        /// Returns the first candidate value map, in GetValueMaps order, whose source side is found
        /// among the values of the matched source properties. The result pairs the target value
        /// with that source value.
        /// </summary>
        private static CaptureAttrValueMapping GetValueMap(MapRecordResult mapResult, MapType mapType, CaptureAttrValueMapping targetValue)
        {
            var valueMaps = GetValueMaps(mapResult, mapType, targetValue);
            if (valueMaps.IsEmptyAndGreaterThanZero())
            {
                // The values of all matched source properties are pooled, because a SKU record can
                // combine several source properties.
                var sourceValues = mapResult.SourceProperty.Where(x => x.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero()).
                    SelectMany(x => x.CaptureAttrValueMappings).ToList();

                foreach (var valueMap in valueMaps)
                {
                    var sourceValue = GetSourceValue(sourceValues, valueMap, mapResult.IsMutil);
                    if (sourceValue != null)
                    {
                        return new CaptureAttrValueMapping()
                        {
                            TargeAttrValueId = targetValue.TargeAttrValueId,
                            TargeAttrValueName = targetValue.TargeAttrValueName,
                            SourceAttrValueId = sourceValue.SourceAttrValueId,
                            SourceAttrValueName = sourceValue.SourceAttrValueName
                        };
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Candidates match the target value by id when it has one, otherwise by name without case.
        /// They are ordered with the most used first: by UserCount for Count maps, by Count for
        /// Term maps. The query is deferred and runs when it is enumerated.
        /// </summary>
        private static IEnumerable<MapValueResult> GetValueMaps(MapRecordResult mapResult, MapType mapType, CaptureAttrValueMapping targetValue)
        {
            IEnumerable<MapValueResult> result = null;
            if (targetValue.TargeAttrValueId.HasValue)
            {
                result = mapResult.MapRecord.ValueMapResult.Where(x => x.MapPlatformId == targetValue.TargeAttrValueId);
            }
            else
                result = mapResult.MapRecord.ValueMapResult.Where(x => x.MapValue.ToLower() == targetValue.TargeAttrValueName.ToLower());

            if (mapType == MapType.Count)
                result = result.OrderByDescending(x => x.UserCount);
            else
                result = result.OrderByDescending(x => x.Count);
            return result;
        }

        /// <summary>
        /// Finds the source value that a value map points at. For a combined record every
        /// comma-separated part must be present. Otherwise a single lookup decides, by id, or by
        /// name when there is no id.
        /// </summary>
        private static CaptureAttrValueMapping GetSourceValue(List<CaptureAttrValueMapping> sourceValues, MapValueResult valueMap, bool isMutil)
        {
            if (isMutil)
            {
                int count = 0;
                bool isHasName = false;
                List<string> lstSourceValues = new List<string>();
                // Ids take priority over names when both exist. An id of "0" counts as absent, so
                // the names are used instead.
                if (!string.IsNullOrEmpty(valueMap.SourcePlatformId) && valueMap.SourcePlatformId != "0")
                {
                    lstSourceValues = valueMap.SourcePlatformId.Split(',').ToList();
                }
                else if (!string.IsNullOrEmpty(valueMap.SourceValue))
                {
                    lstSourceValues = valueMap.SourceValue.Split(',').ToList();
                    isHasName = true;
                }
                if (lstSourceValues.IsEmptyAndGreaterThanZero())
                {
                    foreach (var mapSourceValue in lstSourceValues)
                    {
                        // Names compare without case, ids as exact strings. Example: parts "12"
                        // and "34" with only id 12 among the source values give a count of 1 out
                        // of 2, so null is returned.
                        if (isHasName ?
                            sourceValues.FirstOrDefault(x => x.SourceAttrValueName.ToLower() == mapSourceValue.ToLower()) != null
                            : sourceValues.FirstOrDefault(x => x.SourceAttrValueId?.ToString() == mapSourceValue) != null)
                            ++count;
                    }
                    if (count == lstSourceValues.Count)
                    {
                        // SourceAttrValueId gets SourcePlatformId parsed as a single long, or 0
                        // when it does not parse, as with empty text or text holding a comma.
                        long.TryParse(valueMap.SourcePlatformId, out long result);
                        return new CaptureAttrValueMapping()
                        {
                            SourceAttrValueName = valueMap.SourceValue,
                            SourceAttrValueId = result
                        };
                    }
                }
                return null;
            }
            else
            {
                // When an id is present the match is by id alone, with no fallback to the name.
                // The object returned is the source value itself.
                if (!string.IsNullOrEmpty(valueMap.SourcePlatformId))
                {
                    return sourceValues.FirstOrDefault(x => x.SourceAttrValueId?.ToString() == valueMap.SourcePlatformId);
                }
                // This name comparison is case-sensitive, unlike the one in the combined branch.
                return sourceValues.FirstOrDefault(x => x.SourceAttrValueName == valueMap.SourceValue);
            }
        }

        /// <summary>
        /// Returns the cached Count records when the list passes IsEmptyAndGreaterThanZero;
        /// otherwise it fetches them again, so an empty result is fetched anew on each call.
        /// </summary>
        private static List<PropertyValueMapResponse> GetMapByCategory(MapCategoryInfo mapCategory,
            List<PropertyValueMapResponse> countRecord)
        {
            if (countRecord.IsEmptyAndGreaterThanZero())
                return countRecord;
            return GetMapByCategory(mapCategory, MapType.Count);
        }

        /// <summary>
        /// Tries the candidate records in GetRecords order and returns the first whose source
        /// properties resolve and none of which is already in mapedRecord. Returns null when no
        /// record qualifies.
        /// </summary>
        private static MapRecordResult GetMapRecordByProperty(IEnumerable<PropertyValueMapResponse> record,
            MapType maptye,
            List<CaptureAttrMapping> sourceInfos,
            CaptureAttrMapping targetProperty,
          List<CaptureAttrMapping> mapedRecord, string sourceName = null)
        {
            var records = GetRecords(record, maptye, targetProperty, sourceName);
            foreach (var propR in records)
            {
                var sourceProperty = GetSourceProperty(sourceInfos, propR);
                if (sourceProperty.IsEmptyAndGreaterThanZero() && !HasMap(sourceProperty, mapedRecord))
                {
                    return new MapRecordResult()
                    {
                        TargetProperty = targetProperty,
                        SourceProperty = sourceProperty,
                        MapRecord = propR
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Selects candidate records for a target property, by id or, when the target has no id, by
        /// lower-cased name. Orders them highest first, by UserCount for Count maps or by Count
        /// otherwise.
        /// </summary>
        private static IEnumerable<PropertyValueMapResponse> GetRecords(IEnumerable<PropertyValueMapResponse> record,
            MapType maptye, CaptureAttrMapping targetProperty, string sourceName)
        {
            IEnumerable<PropertyValueMapResponse> records = new List<PropertyValueMapResponse>();
            if (targetProperty.TargeAttrId.HasValue)
            {
                records = record.Where(x => x.MapPlatformId == targetProperty.TargeAttrId);
            }
            else
                records = record.Where(x => x.MapName.ToLower() == targetProperty.TargeAttrName.ToLower());

            // With a sourceName, the candidates are rebuilt from the whole input and keep every
            // record whose SourceName matches it without case.
            if (!string.IsNullOrEmpty(sourceName))
            {
                records = record.Where(x => x.SourceName.ToLower() == sourceName.ToLower());
            }
            if (records.IsEmptyAndGreaterThanZero())
            {
                if (maptye == MapType.Count)
                    records = records.OrderByDescending(x => x.UserCount);
                else
                    records = records.OrderByDescending(x => x.Count);
            }
            return records;
        }

        /// <summary>
        /// Resolves a record's source side to the model's source properties. A SKU record may list
        /// several ids or names separated by commas, and all of them must resolve or the result is
        /// null; a SKU record with neither an id nor a name gives an empty list. Example:
        /// SourcePlatformId "5,7" with only id 5 present returns null.
        /// </summary>
        private static List<CaptureAttrMapping> GetSourceProperty(List<CaptureAttrMapping> sourcePropertys, PropertyValueMapResponse mapProperty)
        {
            var result = new List<CaptureAttrMapping>();
            if (mapProperty.PropertyType == PropertyType.Sku)
            {
                if (!string.IsNullOrEmpty(mapProperty.SourcePlatformId) && mapProperty.SourcePlatformId != "0")
                {
                    var platformIds = mapProperty.SourcePlatformId.Split(',');
                    foreach (var platformId in platformIds)
                    {
                        var p = sourcePropertys.FirstOrDefault(x => x.SourceAttrId == platformId);
                        if (p != null)
                        {
                            result.Add(p);
                        }
                    }
                    if (platformIds.Length == result.Count())
                    {
                        return result;
                    }
                    return null;
                }
                else if (!string.IsNullOrEmpty(mapProperty.SourceName))
                {
                    var sourceNames = mapProperty.SourceName.Split(',');
                    foreach (var name in sourceNames)
                    {
                        var p = sourcePropertys.FirstOrDefault(x => x.SourceAttrName == name);
                        if (p != null)
                        {
                            result.Add(p);
                        }
                    }
                    if (sourceNames.Length == result.Count())
                    {
                        return result;
                    }
                    return null;
                }
            }
            else
            {
                // An attribute record resolves to at most one property. The result holds the
                // property whose SourceAttrName equals the record's SourceName, and it is empty
                // when no property does.
                CaptureAttrMapping sourcePorperty = null;
                if (!string.IsNullOrEmpty(mapProperty.SourcePlatformId))
                {
                    sourcePorperty = sourcePropertys.FirstOrDefault(x => x.SourceAttrId == mapProperty.SourcePlatformId);
                }
                sourcePorperty = sourcePropertys.FirstOrDefault(x => x.SourceAttrName == mapProperty.SourceName);
                if (sourcePorperty != null)
                {
                    result.Add(sourcePorperty);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies mapping records straight into the model without matching them against source
        /// properties. Each PropertyType group becomes a list that replaces CaptureAttrMappings or
        /// CaptureSkuMappings, and a group of any other type is skipped.
        /// </summary>
        private static void BindMap(MappingModel source, List<PropertyValueMapResponse> propertyValueMap)
        {
            if (propertyValueMap.IsEmptyAndGreaterThanZero())
            {
                var results = propertyValueMap.GroupBy(x => x.PropertyType);
                foreach (var r in results)
                {
                    var captures = new List<CaptureAttrMapping>();
                    foreach (var data in r)
                    {
                        var item = new CaptureAttrMapping()
                        {
                            SourceAttrId = data.SourcePlatformId,
                            SourceAttrName = data.SourceName,
                            TargeAttrId = data.MapPlatformId,
                            TargeAttrName = data.MapName,
                            CaptureAttrValueMappings = GetValueMapping(data.ValueMapResult)
                        };
                        captures.Add(item);
                    }
                    if (r.Key == PropertyType.Attr)
                    {
                        source.CaptureAttrMappings = captures;
                    }
                    else if (r.Key == PropertyType.Sku)
                    {
                        source.CaptureSkuMappings = captures;
                    }
                }
            }
        }

        /// <summary>
        /// Converts value results one to one. A source id that does not parse as a long becomes
        /// null rather than 0.
        /// </summary>
        private static List<CaptureAttrValueMapping> GetValueMapping(List<MapValueResult> valueMapResult)
        {
            List<CaptureAttrValueMapping> values = new List<CaptureAttrValueMapping>();
            if (valueMapResult.IsEmptyAndGreaterThanZero())
            {
                foreach (var value in valueMapResult)
                {
                    long? sourceValueId = null;
                    if (long.TryParse(value.SourcePlatformId, out long _id))
                        sourceValueId = _id;
                    var valueMap = new CaptureAttrValueMapping()
                    {
                        SourceAttrValueId = sourceValueId,
                        SourceAttrValueName = value.SourceValue,
                        TargeAttrValueId = value.MapPlatformId,
                        TargeAttrValueName = value.MapValue
                    };
                    values.Add(valueMap);
                }
            }
            return values;
        }

        /// <summary>
        /// Fetches mapping records for a category with the given type. Only MapSite and the two
        /// system ids go into the request, and exceptions are not caught here.
        /// </summary>
        private static List<PropertyValueMapResponse> GetMapByCategory(MapCategoryInfo mapCategory, MapType mapType)
        {
            var mapReuqest = new CategoryMapInfo()
            {
                MapSite = mapCategory.MapSite,
                MapType = mapType,
                SysCategoryId = mapCategory.SysCategoryId,
                SysMapCategoryId = mapCategory.SysMapCategoryId
            };
            return CollectAPI.CreateInstance().GetMapByCategory(mapReuqest);
        }

        /// <summary>
        /// Builds request infos for attribute properties first, then for SKU properties. They are
        /// built from the source side when isSource is true and from the target side otherwise.
        /// </summary>
        private static List<PropertyRequestInfo> GetPropertyInfos(List<CaptureAttrMapping> systemProperties, List<CaptureAttrMapping> skuProperties,
            bool isSource)
        {
            List<PropertyRequestInfo> propertys = new List<PropertyRequestInfo>();
            if (systemProperties.IsEmptyAndGreaterThanZero())
            {
                foreach (var target in systemProperties)
                {
                    var property = GetPropertyInfo(target, PropertyType.Attr, isSource);
                    propertys.Add(property);
                }
            }
            if (skuProperties.IsEmptyAndGreaterThanZero())
            {
                foreach (var target in skuProperties)
                {
                    var property = GetPropertyInfo(target, PropertyType.Sku, isSource);
                    propertys.Add(property);
                }
            }
            return propertys;
        }

        private static PropertyRequestInfo GetPropertyInfo(CaptureAttrMapping target, PropertyType propertyType, bool isSource)
        {
            // A null entry yields null, and GetPropertyInfos adds that null to its list as it is.
            if (target == null) return null;
            PropertyRequestInfo property = new PropertyRequestInfo();
            property.PropertyName = isSource ? target.SourceAttrName : target.TargeAttrName;
            property.ProrpertId = isSource ? target.SourceAttrId : target.TargeAttrId?.ToString();
            property.PropertyType = propertyType;
            property.ValueInfos = GetValueInfos(target.CaptureAttrValueMappings, isSource);
            return property;
        }

        /// <summary>
        /// The list is empty when the mappings fail IsEmptyAndGreaterThanZero.
        /// </summary>
        private static List<ValueRequestInfo> GetValueInfos(List<CaptureAttrValueMapping> captureAttrValueMappings, bool isSource)
        {
            var valueInfos = new List<ValueRequestInfo>();
            if (captureAttrValueMappings.IsEmptyAndGreaterThanZero())
            {
                foreach (var captureV in captureAttrValueMappings)
                {
                    var valueInfo = new ValueRequestInfo()
                    {
                        Id = isSource ? captureV.SourceAttrValueId : captureV.TargeAttrValueId,
                        Name = isSource ? captureV.SourceAttrValueName : captureV.TargeAttrValueName
                    };
                    valueInfos.Add(valueInfo);
                }
            }
            return valueInfos;
        }

        /// <summary>
        /// Asks CollectAPI for category maps that match the source product's platform type,
        /// category name and id, for the target platform and site. Errors are logged and returned
        /// as null.
        /// </summary>
        private static CategoryMapSourceResponse GetCategoryMap(MappingModel source)
        {
            var mapReuqest = new CategoryMapRequest()
            {
                SourcePlatFormType = source.SourceProductInfo.CaptureUrlType,
                MapPlatFormType = source.TargePlatFormType,
                SourceCategoryName = source.SourceProductInfo.CategoryName,
                SourcePlatformId = source.SourceProductInfo.CategoryId,
                MapSite = source.TargetSite
            };
            try
            {
                return CollectAPI.CreateInstance().GetCategoryMapWithSource(mapReuqest);
            }
            catch (Exception ex)
            {
                Logger.Error("获取类目匹配异常:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Imported products need mapping in every case; captured ones need it only when the source
        /// platform type differs from the target. Example: Catch with both types equal returns
        /// false, so GetMapping returns the model with only HandlerSource applied.
        /// </summary>
        private static bool NeedMapping(MappingModel source)
        {
            if (source.SourceProductInfo.CaptureType == ImportType.Import) return true;
            if (source.SourceProductInfo.CaptureType == ImportType.Catch && source.SourceProductInfo.CaptureUrlType != source.TargePlatFormType) return true;
            return false;
        }

        /// <summary>
        /// Uploads the model's mappings. Nothing is sent for a null model, for a category whose
        /// name is empty and whose id is 0 or less, or when neither mapping list passes
        /// IsEmptyAndGreaterThanZero. Failures are logged.
        /// </summary>
        public static void SaveMapping(MappingModel source)
        {
            if (source == null || (source.SourceProductInfo?.CategoryName.IsEmpty() == true && source.SourceProductInfo?.CategoryId <= 0)) return;
            try
            {
                if (source.CaptureAttrMappings.IsEmptyAndGreaterThanZero() || source.CaptureSkuMappings.IsEmptyAndGreaterThanZero())
                {
                    var access = CollectAPI.CreateInstance();
                    var mapRequest = new MapSaveRequest()
                    {
                        SourceCategoryName = source.SourceProductInfo.CategoryName,
                        SourcePlatformId = source.SourceProductInfo.CategoryId,
                        MapCategoryName = source.TargeCategoryName,
                        MapPlatformId = source.TargeCategoryId,
                        MapPlatformType = source.TargePlatFormType,
                        SourcePlatformType = source.SourceProductInfo.CaptureUrlType,
                        MapSite = source.TargetSite
                    };
                    // Attribute entries are added before SKU entries, and each is tagged with its
                    // PropertyType.
                    List<PropertyMapSaveRequest> attrs = new List<PropertyMapSaveRequest>();
                    setAttrs(source.CaptureAttrMappings, attrs, PropertyType.Attr);
                    setAttrs(source.CaptureSkuMappings, attrs, PropertyType.Sku);
                    mapRequest.PropertyMaps = attrs;
                    access.SaveMap(mapRequest);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("上传匹配异常:" + ex.Message);
            }
        }

        /// <summary>
        /// Appends save entries for the mappings whose target name is not empty. Value maps are
        /// null when the mapping has none; otherwise only those with a target value name are kept.
        /// </summary>
        private static void setAttrs(List<CaptureAttrMapping> sourceAttrs, List<PropertyMapSaveRequest> attrs, PropertyType propertyType)
        {
            if (sourceAttrs.IsEmptyAndGreaterThanZero())
            {
                foreach (var source in sourceAttrs)
                {
                    if (!source.TargeAttrName.IsEmpty())
                    {
                        attrs.Add(new PropertyMapSaveRequest()
                        {
                            MapPlatformId = source.TargeAttrId,
                            MapPropertyName = source.TargeAttrName,
                            PropertyType = propertyType,
                            SourcePlatformId = source.SourceAttrId,
                            SourcePropertyName = source.SourceAttrName,
                            PropertyValueMaps = !(source.CaptureAttrValueMappings.IsEmptyAndGreaterThanZero()) ? null : source.CaptureAttrValueMappings.Where(k => !k.TargeAttrValueName.IsEmpty())?.Select(s => new ValueMapSaveRequest()
                            {
                                SourceValue = s.SourceAttrValueName,
                                SourcePlatformId = s.SourceAttrValueId,
                                MapPlatformId = s.TargeAttrValueId,
                                MapValue = s.TargeAttrValueName
                            })?.ToList()
                        });
                    }
                }
            }
        }
    }
}
