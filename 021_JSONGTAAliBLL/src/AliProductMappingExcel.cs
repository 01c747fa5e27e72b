/*
 * Keeps one process-wide set of string product settings that is loaded lazily from an XML settings
 * file and written back on demand. Current reads the file named by Key on first access and caches
 * the result. Save serializes that same instance back to the file, so changes made through the
 * properties persist only after Save is called. Every property is a plain string with no
 * validation.
 */
using System;
using JSON.GTA.Utilities;


namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 产品Excel模版
    /// </summary>
    [Serializable()]
    public class AliProductMappingExcel
    {
        public const string Key = "AliProductMappingExcel";
        /// <summary>
        /// Cached instance; it stays null until Current is first read and is never reset
        /// afterwards, so later changes to the file on disk are not reread.
        /// </summary>
        private static AliProductMappingExcel _current=null;
        public static AliProductMappingExcel Current 
        {
            get
            {
                if (_current == null)
                {
                    // Any failure while reading or deserializing, such as a missing or malformed
                    // file, is swallowed here and handled by the fallback below.
                    try
                    {
                        _current = SerializeHelper.Deserialize<AliProductMappingExcel>(AppUtility.GetSettingFileName(Key), SerializeType.Xml);
                    }
                    catch
                    {
                    }
                    // Covers both a failed read and a deserializer that returned null: a fresh
                    // instance with all properties null is used instead, and it is not written to
                    // disk until Save.
                    if (_current == null)
                    {
                        _current = new AliProductMappingExcel();
                    }
                }
                return _current;
              
            }
        }
        private AliProductMappingExcel()
        {
        }

        public void Save()
        {
            // Writes to the same file name that Current reads from, so the next load picks up
            // these values.
            SerializeHelper.Serialize<AliProductMappingExcel>(this, AppUtility.GetSettingFileName(Key), SerializeType.Xml);
        }

        public string ProductTitle { get; set; }

        public string ProductKeyWord { get; set; }

        public string ProductKeyWord1 { get; set; }

        public string ProductKeyWord2 { get; set; }

        public string ProductImages { get; set; }

        public string ProductProductUnit { get; set; }

        public string ProductPackageType { get; set; }

        public string ProductProductPrice { get; set; }

        public string ProductIsBulk { get; set; }

        public string ProductDeliveryTime { get; set; }

        public string ProductSkuCode { get; set; }

        public string ProductSummary { get; set; }

        public string ProductDetail { get; set; }

        public string ProductgrossWeight { get; set; }

        public string ProductPackageLength { get; set; }

        public string ProductPackageWidth { get; set; }

        public string ProductPackageHeight { get; set; }

        public string ProductFreightTemplateId { get; set; }

        public string ProductGroupID { get; set; }

        public string ProductWsValidNum { get; set; }

        public string ProductBulkDiscount { get; set; }

        public string ProductBulkOrder { get; set; }

        public string ProductCategory { get; set; }




    }

}
