/*
 * Contract keyed by local id to read, change and delete a distributor token record.
 */
namespace JSON.GTA.DAL
{
    using JSON.GTA.Entity;

    public interface IDistributorDAL
    {
        Distributor GetToken(int localId);

        bool ModifyDistributor(Distributor entity);
        
        bool DeleteToken(int loaclId);
    }
}
