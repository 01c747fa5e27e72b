/*
 * Contract for member account operations. It covers changes to both passwords, listing shops,
 * fetching the Member, binding an account by open id and token, and creating a package code from
 * order ids. None of these operations takes a member id as a parameter.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface IMember
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool ChangePassword(string oldPassword, string newPassword);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool ChangeSecondaryPassword(string oldPassword, string newPassword);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        List<Shop> GetUserShops();

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Member GetMember();

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Member EnsureBindAccount(string openId, string userType, string accessToken);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        string CreatePackageCode(byte shopType, string[] orderIds);
    }
}
