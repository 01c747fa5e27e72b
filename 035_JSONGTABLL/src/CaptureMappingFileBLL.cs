/*
 * Stores one JSON-serialized MappingModel per product as a file named after the product's local
 * id, inside a CaptureMappings folder under the path that the shop's GetShopDBPath(false) returns.
 * Save, load and delete all resolve the same path through GetMappingPath, which creates the folder
 * when it is absent.
 */
using Newtonsoft.Json;
using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    public class CaptureMappingFileBLL
    {
        public static void SaveMappingFile(OnlineShop shop, int productLocalId, MappingModel mappingModel)
        { 
            // Ids of zero or less and null models are ignored without error; otherwise the file is
            // overwritten, so id 42 writes 42.json.
            if (productLocalId > 0 && mappingModel != null)
            {
                string json = JsonConvert.SerializeObject(mappingModel);
                File.WriteAllText(GetMappingPath(shop, productLocalId.ToString()), json);
            }
        }

        private static string GetMappingPath(OnlineShop shop, string fileName)
        {
            var shopPath = Path.Combine(shop.GetShopDBPath(false), "CaptureMappings");
            if (!Directory.Exists(shopPath))
            {
                Directory.CreateDirectory(shopPath);
            }
            return Path.Combine(shopPath, fileName + ".json");
        }

        public static MappingModel GetMappingModel(OnlineShop shop, int productLocalId)
        {
            if (File.Exists(GetMappingPath(shop, productLocalId.ToString())))
            {
                string json = File.ReadAllText(GetMappingPath(shop, productLocalId.ToString()));
                if (!json.IsEmpty())
                {
                    return JsonConvert.DeserializeObject<MappingModel>(json);
                }
            }
            // The result is null when the file is missing or when IsEmpty judges its text empty.
            return null;
        }

        public static void DeleteMappingFile(OnlineShop shop, int productLocalId)
        {
            File.Delete(GetMappingPath(shop, productLocalId.ToString()));
        }
    }
}
