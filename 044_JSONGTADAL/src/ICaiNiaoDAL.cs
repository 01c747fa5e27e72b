/*
 * Contract for saving a batch of CaiNiao accounts and reading them back as an array.
 */
namespace JSON.GTA.DAL
{
    using JSON.GTA.Entity.CaiNiao;
    
    public interface ICaiNiaoDAL
    {
        bool SaveCaiNiaoAccount(JSON.GTA.Entity.CaiNiao.CaiNiaoAccount[] accounts);     

        CaiNiaoAccount[] GetCaiNiaoAccount();      
    }
}
