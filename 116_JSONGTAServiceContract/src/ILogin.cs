/*
 * Login contract covering sign-in with an account and password, account lookup and registration,
 * and name and binding checks. The lookups and registration return a Member, and the checks return
 * a bool.
 */
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface ILogin
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Member UserLogin(string account, string password);

        /// <summary>
        /// Looks up a Member by open id, user type and access token.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Member GetBindAccount(string openId, string userType, string accessToken);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Member Regist(string email, string password);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool IsExistName(string userName);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool CanBind(string userName, string passWord, string userType);
    }
}
