/*
 * Declares a WCF service contract of three module operations, each able to return a typed
 * ExceptionMsg fault to the client.
 */
using JSON.GTA.Service.Contract.Entity;
using System;
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface IModule
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool IsNeedUpdateModule(Guid ModuleKey, string localMD5);

        /// <summary>
        /// The attribute order here differs from its neighbours, but WCF treats both orders the
        /// same.
        /// </summary>
        [FaultContract(typeof(ExceptionMsg))]
        [OperationContract]
        int AddTrialCount(Guid ModuleKey);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        License Verify(Guid moduleId, bool isCount);
    }
}
