/*
 * Declares the WCF service and data contracts the client uses to reach the program's services:
 * account and shop lookups, remote error logging (sync or Begin/End async), and module licensing,
 * trial and update checks keyed by a module Guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using JSON.GTA.Service.Contract;

// 程序自己的 WCF 服务（账号、错误日志、功能模块授权）的契约；终结点在程序配置的 system.serviceModel/client 中。
namespace NORSALIO.Service.Contract
{
    [ServiceContract]
    public interface IAccount
    {
        [OperationContract]
        bool ChangePassWord(string oldPassword, string newPassword);

        [OperationContract]
        User_Info GetUserInfo();

        [OperationContract]
        List<NORSALIO_E_SHOP> GetUserShops();

        [OperationContract]
        User_Info EnsureBindAccount(string openId, string userType, string accessToken);
    }

    /// <summary>
    /// 远程错误日志
    /// </summary>
    [ServiceContract]
    public interface IFTHError
    {
        [OperationContract]
        bool Log(NORSALIOErrorInfo error);

        /// <summary>
        /// BeginLog and EndLog form the WCF asynchronous pattern for the Log operation. EndLog
        /// needs no OperationContract of its own, because WCF pairs it with BeginLog.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginLog(NORSALIOErrorInfo error, AsyncCallback callBack, object state);

        bool EndLog(IAsyncResult result);
    }

    /// <summary>
    /// 功能模块（插件）的授权、试用与更新
    /// </summary>
    [ServiceContract]
    public interface INorsalioModule : IModule
    {
        [OperationContract]
        NorsalioUserModule GetUserModule(Guid moduleId);

        [OperationContract]
        NorsalioModule GetModuleInfo(Guid moduleId);

        [OperationContract]
        bool CanTry(Guid moduleId);

        [OperationContract]
        bool ApplyForTry(Guid moduleId);

        [OperationContract]
        bool ShouldUpdate(Guid moduleId, string version, string localMD5);

        [OperationContract]
        string GetPackageUrl(Guid moduleId);
    }

    /// <summary>
    /// This class declares no DataMember, so the serializer carries none of its fields. The same
    /// holds for NORSALIO_E_SHOP and NORSALIOErrorInfo.
    /// </summary>
    [DataContract]
    public class User_Info
    {
    }

    [DataContract]
    public class NORSALIO_E_SHOP
    {
    }

    [DataContract]
    public class NORSALIOErrorInfo
    {
    }

    /// <summary>
    /// The enum has no DataContract, so the serializer carries it by member name. Enable is 0, so a
    /// NorsalioUserModule whose MStatus was never set reads as Enable.
    /// </summary>
    public enum ModuleStatus
    {
        Enable,
        Trial,
        Disable,
    }

    /// <summary>
    /// 会员已有的一个模块
    /// </summary>
    [DataContract]
    public class NorsalioUserModule
    {
        [DataMember]
        public ModuleStatus MStatus { get; set; }
    }

    [DataContract]
    public class NorsalioModule
    {
        /// <summary>
        /// 购买页
        /// </summary>
        [DataMember]
        public string ModuleUrl { get; set; }
    }
}
