/*
 * Local product search filters, fourteen members numbered 0 to 13 in declaration order, without
 * display names.
 */
namespace JSON.GTA.Ali.ViewModels
{
    internal enum SearchLocalType
    {
        OfflinePublish,
        ToBeAnnounced,
        LocalAdd,
        Changed,
        Draft,
        Delete,
        PublishFail,
        Other,
        PublishFailError,
        Collect,
        DSRLowGrade,
        SupplyPlatform,
        BargainGoods,
        TmallTaobaoCrossBorder
    }
}
