/*
 * Contract that accepts an ErrorLog and returns a bool result.
 */
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface IError
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool Log(ErrorLog error);
    }
}
