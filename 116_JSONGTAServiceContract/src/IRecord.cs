/*
 * Declares a WCF service contract of four recording operations. All return void but are not marked
 * IsOneWay, so callers still wait for a reply and can receive an ExceptionMsg fault.
 */
using JSON.GTA.Service.Contract.Entity;
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface IRecord
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        void LogisticsRecord(LogisticsData data);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        void CountRecord(short type, string key, long count);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        void RecordSubmitDelivery(int shopId, int count);

        /// <summary>
        /// Carries its data as one string instead of a count, and the contract gives that string no
        /// structure.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        void RecordSubmitDelivery2(int shopId, string datas);
    }
}
