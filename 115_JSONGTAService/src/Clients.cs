/*
 * Typed WCF clients for the module licensing, member and logistics services. Each method hands its
 * arguments to the contract through ClientBase's Channel and returns the reply as is. Validation,
 * paging and counting therefore happen on the service side, and communication errors surface as
 * WCF exceptions from the call. ModuleClient is the only one that keeps a shared static instance.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using JSON.GTA.Service.Contract;
using NORSALIO.Service.Contract;

namespace JSON.GTA.Service
{
    /// <summary>
    /// 功能模块授权服务的客户端
    /// </summary>
    public class ModuleClient : GTAClientBase<INorsalioModule>
    {
        /// <summary>
        /// Shared by all callers of EnsureInstance; it stays null until the first call.
        /// </summary>
        static ModuleClient client;

        public static ModuleClient EnsureInstance()
        {
            // A faulted channel cannot carry further calls, so a new client replaces it; an
            // instance in any other state is returned as is.
            if (client == null || client.State == CommunicationState.Faulted)
                client = new ModuleClient();
            return client;
        }

        public License Verify(Guid moduleId, bool isCount)
        {
            return Channel.Verify(moduleId, isCount);
        }

        /// <summary>
        /// 记一次计次授权的使用，返回服务器上剩余的次数
        /// </summary>
        public int AddTrialCount(Guid moduleId)
        {
            return Channel.AddTrialCount(moduleId);
        }

        public NorsalioUserModule GetUserModule(Guid moduleId)
        {
            return Channel.GetUserModule(moduleId);
        }

        public NorsalioModule GetModuleInfo(Guid moduleId)
        {
            return Channel.GetModuleInfo(moduleId);
        }

        public bool CanTry(Guid moduleId)
        {
            return Channel.CanTry(moduleId);
        }

        public bool ApplyForTry(Guid moduleId)
        {
            return Channel.ApplyForTry(moduleId);
        }

        public bool ShouldUpdate(Guid moduleId, string version, string localMD5)
        {
            // Sends the version and the local MD5 to the service, which decides whether the
            // installed package is out of date.
            return Channel.ShouldUpdate(moduleId, version, localMD5);
        }

        public string GetPackageUrl(Guid moduleId)
        {
            return Channel.GetPackageUrl(moduleId);
        }
    }

    /// <summary>
    /// 会员服务的客户端（密码、绑定第三方账号）
    /// </summary>
    public class MemberClient : GTAClientBase<IMember>
    {
        public bool ChangePassword(string oldPassword, string newPassword)
        {
            return Channel.ChangePassword(oldPassword, newPassword);
        }

        public bool ChangeSecondaryPassword(string oldPassword, string newPassword)
        {
            return Channel.ChangeSecondaryPassword(oldPassword, newPassword);
        }

        public Member EnsureBindAccount(string openId, string userType, string accessToken)
        {
            return Channel.EnsureBindAccount(openId, userType, accessToken);
        }
    }

    /// <summary>
    /// 物流服务的客户端（中邮跟踪号池与物流账号）
    /// </summary>
    public class LogisticsClient : GTAClientBase<ILogistics>
    {
        public int UploadNumbers(int accountId, LogisticsNumberType numberType, string[] numberList)
        {
            // Returns the service's count; the number list is sent whole in a single request.
            return Channel.UploadNumbers(accountId, numberType, numberList);
        }

        public LogisticsNumberCollection QueryNumberList(int accountId, LogisticsNumberType numberType, bool isUsed, int pageIndex, int pageSize)
        {
            // pageIndex and pageSize are passed straight to the service; no paging happens on the
            // client.
            return Channel.QueryNumberList(accountId, numberType, isUsed, pageIndex, pageSize);
        }

        public bool DeleteAllNumber(int accountId, LogisticsNumberType numberType, bool isUsed)
        {
            // Removes every number of the given type and used state for the account in one call,
            // unlike DeleteNumberList, which names the numbers to remove.
            return Channel.DeleteAllNumber(accountId, numberType, isUsed);
        }

        public bool DeleteNumberList(int accountId, string[] numberList)
        {
            return Channel.DeleteNumberList(accountId, numberList);
        }

        public List<LogisticsAccount> QueryAccountList()
        {
            return Channel.QueryAccountList();
        }

        public int UpdateAccount(LogisticsAccount account)
        {
            return Channel.UpdateAccount(account);
        }
    }
}
