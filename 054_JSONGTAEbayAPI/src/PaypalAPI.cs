/*
 * Calls the PayPal API over HTTP POST for the account passed as Subject. One method turns a
 * transaction's shipping fields into an EbayAddress. The other reports whether a TransactionSearch
 * request is acknowledged. Both take base parameters from Helper.GetAcctAndConfig, encode them
 * with Helper.BuildPaypalData, post them to Helper.paypalURL, decode the reply with
 * Helper.DecodeData and split it into a key-value dictionary with Helper.GetPaypalData. Only an
 * ACK of Success or SuccessWithWarning counts as success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.Entity;
using System.Net;
using System.Web;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.API
{
    public class PaypalAPI
    {
        public PaypalAPI(OnlineShop currentShop) {
            this.CurrentShop = currentShop;
        }
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Returns null when the reply is blank or ACK is neither success value; errors from the
        /// request, a missing ACK key or an unparsable country code are rethrown to the caller.
        /// </summary>
        public EbayAddress GetTransactionDetails(string transactionID, string PaypalEmail)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters = Helper.GetAcctAndConfig();
                // Subject is set to the passed PayPal email; Dictionary.Add throws
                // ArgumentException if the config dictionary already holds any of these keys.
                parameters.Add("Subject", PaypalEmail);
                parameters.Add("METHOD", "GetTransactionDetails");
                parameters.Add("TRANSACTIONID", transactionID);
                parameters.Add("version", "119");
                using (WebClient wc = new WebClient())
                {
                    // The encoded parameters are sent as the POST body, and the reply bytes are
                    // read as UTF-8 and passed through Helper.DecodeData before parsing.
                    string response = Helper.DecodeData(Encoding.UTF8.GetString(wc.UploadData(Helper.paypalURL, "POST", Encoding.UTF8.GetBytes(Helper.BuildPaypalData(parameters)))));
                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        Dictionary<string, string> paypalData = Helper.GetPaypalData(response);
                        // The indexer throws KeyNotFoundException when the parsed reply has no ACK
                        // field.
                        string ack = paypalData["ACK"];
                        if (ack == "Success" || ack == "SuccessWithWarning")
                        {
                            EbayAddress address = new EbayAddress();
                            // A field absent from the reply leaves its address property unset, and
                            // keys not listed below fall to the default branch and are ignored.
                            foreach (KeyValuePair<string, string> pair in paypalData)
                            {
                                switch (pair.Key)
                                {
                                    case "EMAIL":
                                        address.Email = paypalData["EMAIL"];
                                        break;
                                    case "SHIPTOCITY":
                                        address.CityName = paypalData["SHIPTOCITY"];
                                        break;
                                    case "SHIPTOCOUNTRYCODE":
                                        // Enum.Parse needs the code to match an
                                        // EbayCountryCodeType member name exactly, case included;
                                        // any other value throws ArgumentException and aborts the
                                        // whole lookup.
                                        address.Country = (EbayCountryCodeType)Enum.Parse(typeof(EbayCountryCodeType), paypalData["SHIPTOCOUNTRYCODE"]);
                                        break;
                                    case "SHIPTOCOUNTRYNAME":
                                        address.CountryName = paypalData["SHIPTOCOUNTRYNAME"];
                                        break;
                                    case "SHIPTONAME":
                                        address.Name = paypalData["SHIPTONAME"];
                                        break;
                                    case "SHIPTOPHONENUM":
                                        address.Phone = paypalData["SHIPTOPHONENUM"];
                                        break;
                                    case "SHIPTOZIP":
                                        address.PostalCode = paypalData["SHIPTOZIP"];
                                        break;
                                    case "SHIPTOSTATE":
                                        address.StateOrProvince = paypalData["SHIPTOSTATE"];
                                        break;
                                    case "SHIPTOSTREET":
                                        address.Street1 = paypalData["SHIPTOSTREET"];
                                        break;
                                    case "SHIPTOSTREET2":
                                        address.Street2 = paypalData["SHIPTOSTREET2"];
                                        break;
                                    default:
                                        break;
                                }
                            }
                            return address;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// True only when the TransactionSearch call is acknowledged with a success value; a blank
        /// reply or any other ACK gives false, while network and parsing errors are rethrown.
        /// </summary>
        public bool ValidationPaypal(string paypalEmail)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters = Helper.GetAcctAndConfig();
                parameters.Add("Subject", paypalEmail);
                parameters.Add("METHOD", "TransactionSearch");
                parameters.Add("version", "119");
                // The start date is the current UTC time with a literal Z suffix, so the search
                // window begins now and the result rests on ACK, not on any transactions found.
                parameters.Add("STARTDATE", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                using (WebClient wc = new WebClient())
                {
                    string response = Helper.DecodeData(Encoding.UTF8.GetString(wc.UploadData(Helper.paypalURL, "POST", Encoding.UTF8.GetBytes(Helper.BuildPaypalData(parameters)))));
                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        Dictionary<string, string> paypalData = Helper.GetPaypalData(response);
                        string ack = paypalData["ACK"];
                        if (ack == "Success" || ack == "SuccessWithWarning") return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
