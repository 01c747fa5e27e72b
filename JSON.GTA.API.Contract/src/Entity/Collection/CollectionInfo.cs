/*
 * Pairs a Url with an int PlatFormType and has no logic of its own.
 */
namespace JSON.GTA.API.Contract.Entity.Collection
{
    /// <summary>
    /// 放入采集箱的链接
    /// </summary>
    public class CollectionInfo
    {
        public int PlatFormType { get; set; }

        public string Url { get; set; }
    }
}
