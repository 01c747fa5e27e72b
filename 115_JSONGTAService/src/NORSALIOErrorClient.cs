/*
 * Exposes the error-logging contract through one shared client, which EnsureInstance recreates
 * when it is absent or Faulted. Log sends synchronously, while BeginLog and EndLog split the call,
 * and EndLog needs the IAsyncResult that BeginLog returned to obtain the result.
 */
using NORSALIO.Service.Contract;
using System;
using System.ServiceModel;

namespace JSON.GTA.Service
{
    public class NORSALIOErrorClient : GTAClientBase<IFTHError>, IFTHError
    {
        #region Single Instance

        static NORSALIOErrorClient client;
        public static NORSALIOErrorClient EnsureInstance()
        {
            if (client == null || client.State == CommunicationState.Faulted)
            {
                client = new NORSALIOErrorClient();
            }
            return client;
        }

        #endregion

        public bool Log(NORSALIOErrorInfo error)
        {
            return Channel.Log(error);
        }

        public IAsyncResult BeginLog(NORSALIOErrorInfo error, AsyncCallback callBack, object state)
        {
           return Channel.BeginLog(error, callBack, state);
        }

        public bool EndLog(IAsyncResult result)
        {
            return Channel.EndLog(result);
        }
    }
}
