/*
 * Reads, changes and deletes distributor product sync tokens through the DAL, and keeps
 * AppContext's current product token in step when the affected record belongs to the logged-in
 * account.
 */
using JSON.GTA.DAL;

namespace JSON.GTA.BLL
{
  /// <summary>
  /// 代理商的商品同步令牌业务逻辑
  /// </summary>
  public class DistributorBLL
  {
    readonly IDistributorDAL _dal;
    public DistributorBLL()
    {
      this._dal = JSON.GTA.DAL.DALFactory.EnsureInstance().CreateDistributorDAL();
    }
    public Entity.Distributor GetToken(int localId)
    {
      Entity.Distributor model = this._dal.GetToken(localId);
      // Only a token whose LocalId matches the current account replaces the app-wide token.
      if (model.LocalId == AppContext.AccountLocalId)
      {
        AppContext.SetProductToken(model);
      }
      return model;
    }
    public Entity.Distributor GetThisToken()
    {
      Entity.Distributor model = this._dal.GetToken(AppContext.AccountLocalId);
      AppContext.SetProductToken(model);
      return model;
    }

    public bool ModifyDistributor(Entity.Distributor entity)
    {
      bool ok = this._dal.ModifyDistributor(entity);
      if (ok)
      {
        // The app-wide token is updated only after a successful save and only for the current
        // account.
        if (entity.LocalId == AppContext.AccountLocalId)
        {
          AppContext.SetProductToken(entity);
        }
      }
      return ok;
    }

    public bool DeleteToken(int localId)
    {
      return this._dal.DeleteToken(localId);
    }
  }
}
