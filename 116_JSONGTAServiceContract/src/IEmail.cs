/*
 * Contract that returns the host, port and SSL setting for a given email type.
 */
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface IEmail
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        EmailSetting GetSetting(string emailType);
    }
}
