/*
 * Wraps the IAccount contract as one shared client: callers get it through EnsureInstance, which
 * builds a new one only when none exists or its State is Faulted, and every method forwards to
 * Channel. ChangePassWord turns any exception into false and GetUserShops turns any exception into
 * null, while GetUserInfo and EnsureBindAccount let exceptions reach the caller.
 */
using NORSALIO.Service.Contract;
using System;
using System.Collections.Generic;

using System.ServiceModel;
namespace JSON.GTA.Service
{
    public class AccountClient : GTAClientBase<IAccount>, IAccount
    {
        static AccountClient client;

        /// <summary>
        /// Private, so instances come only through EnsureInstance.
        /// </summary>
        private AccountClient()
        {

        }

        public static AccountClient EnsureInstance()
        {
            if (client == null || client.State == CommunicationState.Faulted)
            {
                client = new AccountClient();
            }
            return client;
        }

        public bool ChangePassWord(string oldPassword, string newPassword)
        {
            try
            {
                return Channel.ChangePassWord(oldPassword, newPassword);
            }
            catch (TimeoutException)
            {
                // Timeouts, missing endpoints and every other exception all yield false, the same
                // value as a refused change.
                return false;
            }
            catch (EndpointNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public User_Info GetUserInfo()
        {
            return Channel.GetUserInfo();
        }

        public List<NORSALIO_E_SHOP> GetUserShops()
        {
            try
            {
                return Channel.GetUserShops();
            }
            catch
            {
                return null;
            }
            
        }

        public User_Info EnsureBindAccount(string openId, string userType, string accessToken)
        {
            return Channel.EnsureBindAccount(openId, userType, accessToken);
        }
    }
}
