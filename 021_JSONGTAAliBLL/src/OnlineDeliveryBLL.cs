/*
 * Passes online-delivery saves and reads for a shop straight to a delivery DAL obtained once in
 * the constructor, returning the DAL's result unchanged.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System.Collections.Generic;
using JSON.GTA.Ali.DAL;

namespace JSON.GTA.Ali.BLL
{
    public class OnlineDeliveryBLL
    {
        private readonly IOnlineDeliveryDAL _dal;
        public OnlineDeliveryBLL()
        {
            _dal = DALFactory.EnsureInstance.CreateOnlineDeliveryDAL();
        }
        public bool Save(OnlineShop currentShop, AliOnlineDelivery value)
        {
            return _dal.Save(currentShop, value);
        }
        public bool BatchSave(OnlineShop currentShop, List<AliOnlineDelivery> value)
        {
            // The whole list goes to the DAL's Saves in one call.
            return _dal.Saves(currentShop, value);
        }
        public AliOnlineDelivery Read(OnlineShop currentShop, long packageId)
        {
            return _dal.Read(currentShop, packageId);
        }
    }
}
