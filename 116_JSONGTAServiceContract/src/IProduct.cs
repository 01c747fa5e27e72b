/*
 * Declares a WCF service contract for moving Product entities between client and service, where
 * downloads and the existence check take a shop id plus product id. Download and upload each come
 * in a plain form and a WithoutSource form. UploadAndMerge returns a Product instead of a bool.
 * Every operation can fail with an ExceptionMsg fault.
 */
using JSON.GTA.Service.Contract.Entity;
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface IProduct
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Product Download(int shopId, long productId);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Product DownloadWithoutSource(int shopId, long productId);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool Upload(Product value);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool UploadWithoutSource(Product value);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Product UploadAndMerge(Product value);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool IsExist(int shopId, long productId);
    }
}
