/*
 * Logs into the seller's feedback pages, checks that the logged-in shop is the expected one, and
 * reads the count of feedback awaiting the seller. The constructor runs first: it wires the web
 * client's skipped-request handler and then downloads the feedback page to read a CSRF token from
 * a hidden input. Every later POST reuses that token. When a request is redirected to a login or
 * security host, the handler runs a login and copies the resulting cookies into the client. If the
 * token could not be read, shop validation stops early.
 */
using HtmlAgilityPack;
using JSON.GTA.BLL;
using JSON.GTA.Ali.BLL;
using System;
using System.Collections.Specialized;
using System.Linq;
using JSON.GTA.Entity;
using System.Text.RegularExpressions;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.CaptureData
{
    public class CaptureAliEvaluationViewModel
    {
        private readonly GtaWebClient _webClient;
        private readonly Random _myRandom;
        private Action<string> _setMessage;

        private JSON.GTA.Ali.BLL.Order _orderBLL;
        private JSON.GTA.Ali.BLL.MSOrderBLL _msOrderBLL;
        private string _token;

        const string shopInfoUrl = @"https://myae.aliexpress.com/seller/account/accountPortal.htm";
        const string evaluationUrl = @"https://feedback.aliexpress.com/management/feedbackSellerList.htm";

        public CaptureAliEvaluationViewModel(object orderBll, Action<string> setMessage = null)
        {
            _myRandom = new Random();
            _webClient = new GtaWebClient();
            // Subscribed before GetToken runs, so a login redirect during the first download can
            // already be handled.
            _webClient.Skipped += _webClient_Skipped;
            _setMessage = setMessage;
            // Each `as` cast yields null for a different type. If neither cast matches,
            // ValidationShop keeps false and reports a mismatch.
            _orderBLL = orderBll as Order;
            _msOrderBLL = orderBll as MSOrderBLL;
            // This makes a network request during construction and needs _webClient to be created
            // first. A null result makes ValidationShop fail.
            _token = GetToken();
        }

        private void _webClient_Skipped(object sender, RequsetSkippedEventArgs e)
        {
            // Only reacts to events raised by this instance's own client.
            if (_webClient == sender)
            {
                if (string.Compare(e.SkippedUri.Host, "login.aliexpress.com", true) == 0
                    || string.Compare(e.SkippedUri.Host, "cnsec.aliexpress.com", true) == 0)
                {
                    string loginUrl = string.Empty;
                    try
                    {
                        loginUrl = WebLoginHelper.Login(e.SkippedUri.OriginalString);
                    }
                    catch (Exception ex)
                    {

                    }

                    // An empty result, whether from a failed or throwing login, leaves IsHandle
                    // unset and only shows a message.
                    if (!string.IsNullOrEmpty(loginUrl))
                    {
                        _webClient.SetCookies(e.SourceValue, loginUrl);
                        e.IsHandle = true;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("登录异常！");
                    }
                }
            }
        }

        /// <summary>
        /// 获取token
        /// </summary>
        /// <returns></returns>
        private string GetToken()
        {
            string result = _webClient.DownlaodString(evaluationUrl, false);

            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(result);

            string token = string.Empty;
            try
            {
                // A missing input gives null through `?.`. A missing value attribute throws and is
                // caught below, and the method then returns null.
                token = htmlDocument.DocumentNode.SelectSingleNode("//input[@name='_csrf_token']")?.Attributes["value"].Value;

                return token;

            }
            catch (Exception ex)
            {

            }

            return null;

        }

        private NameValueCollection CreateEvaluationPostData(string token, int page)
        {

            // Always queries tab 1 with no order filter. The page number is sent as text.
            NameValueCollection paramss = new NameValueCollection()
            {
                {"_csrf_token",token},
                {"tabNo","1"},
                {"queryOrderId",""},
                {"page",page.ToString()},
            };
            return paramss;
        }

        public bool ValidationShop()
        {
            bool validation = false;
            if (string.IsNullOrWhiteSpace(_token))
            {
                MessageBoxHelper.ShowMessage("未登陆或请求失败!");
                return false;
            }

            string result = _webClient.PostDownLoadString(shopInfoUrl, new NameValueCollection()
            {
                {"_csrf_token",_token }
            });


            if (string.IsNullOrWhiteSpace(result))
            {
                return false;
            }


            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(result);


            // Reads the first cell of the first row of the verif-detail table inside the first
            // me-ui-box div.
            string shopIdinfo = htmlDocument.DocumentNode.SelectSingleNode(@"//div[@class='me-ui-box'][1]/table[@id='verif-detail']/tr[1]/td[1]").InnerText;


            if (this._orderBLL != null)
            {
                // Both sides are trimmed, so whitespace around InnerText does not affect the
                // match.
                validation = this._orderBLL.CurrentShop.ShopIdentity.Trim() == shopIdinfo.Trim();
            }
            else if (this._msOrderBLL != null)
            {
                // True when any shop in the list has a matching identity.
                validation = CollectionExt.Contains<OnlineShop>(this._msOrderBLL.Shops, p => p.ShopIdentity.Trim() == shopIdinfo.Trim());
            }

            if (!validation)
            {
                MessageBoxHelper.ShowMessage("登录的店铺不匹配!");
            }

            return validation;


        }

        private int GetEvaluationOrderNumber(string token)
        {
            var postData = CreateEvaluationPostData(token, 1);
            string html = _webClient.PostDownLoadString(evaluationUrl, postData);
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);
            int number = 0;
            try
            {
                // For a tab label such as "Awaiting (12)", the first digit run "12" gives 12. With
                // no digits the match is empty, TryParse fails and number stays 0. A missing node
                // throws, and the catch leads to returning 0.
                int.TryParse(Regex.Match(htmlDocument.DocumentNode.SelectSingleNode("//ul/li[@id='awaiting_supplier_tab']/a").InnerText, @"\d+").Value, out number);
                return number;
            }
            catch (Exception ex)
            {

            }

            return 0;


        }
    }
}
