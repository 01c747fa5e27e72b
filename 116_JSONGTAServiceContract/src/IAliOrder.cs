/*
 * Order service contract. It offers a chunked download that returns BatchInfo by batch id and
 * index, a lookup by order ids, and an upload of one BatchInfo chunk with a full-coverage flag.
 */
using System;
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface IAliOrder
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        BatchInfo DownloadAll(int shopId, Guid batchId, int batchIndex);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        AliOrder[] DownloadByOrderIds(int shopId, long[] orderIds);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        void UploadDatas(int shopId, BatchInfo info, bool isCompleteCoverage);
    }
}
