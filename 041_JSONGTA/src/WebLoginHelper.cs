/*
 * Gets shop-site cookies or page source in two ways. Login starts JSON.Geckofx.exe with the URL,
 * waits for it to exit, then reads Firefox\cookie.txt under the executable path. The other methods
 * work through the static CaptureWebSocket: they set its ShopType, call IsShowDialog to show the
 * WebLoginConfirm window on the UI thread, then poll its shared Result string for a new JSON
 * message whose "method" field matches. LoginSmt and WebSiteSourceCode block on that poll, while
 * Cookie reads Result once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA
{
     public static class WebLoginHelper
    {
         public static string Login(string uriString)
         {
             // i tracks progress: 0 before start, 1 once started, 2 after exit.
             int i = 0;
             try
             {
                 var path = Path.Combine(AppUtility.ExecPath, @"JSON.Geckofx.exe");
                 var processStartInfo = new ProcessStartInfo(path) { Arguments = uriString };
                 var process = Process.Start(processStartInfo);
                 i = 1;
                 // Blocks the calling thread until the browser process ends.
                 process.WaitForExit();
                 i = 2;
                 var cookiePath = Path.Combine(AppUtility.ExecPath, @"Firefox", @"cookie.txt");
                 // A missing cookie file gives null, not an error.
                 if (File.Exists(cookiePath))
                     return File.ReadAllText(cookiePath);

             }
             catch (Exception ex)
             {

                 // The step number is prefixed, so a failure while waiting shows "1System…".
                 MessageBoxHelper.ShowDialogMessage(i + ex.ToString());
             }
             
             return null;
         }
         public static CookieContainer LoginSmt(string uriString, ShopType shop = ShopType.Shopee)
         {
             // Set before the dialog, so the window and socket both use this shop.
             CaptureWebSocket.ShopType = shop;
             // IsShowDialog returns true only for an unconnected socket plus an accepted dialog,
             // so an existing connection also throws here.
             if (!IsShowDialog(uriString, shop))
             {
                 throw new Exception("如需采集请打开确认界面");
             }
             // The snapshot keeps a message already present from being taken as the reply.
             string oldResult = CaptureWebSocket.Result;
             string txt;
             JObject jObject;
             // continue jumps to while(true), so the loop spins with no delay until a return or
             // exception.
             do
             {
                 txt = CaptureWebSocket.Result;
                 if (string.IsNullOrWhiteSpace(txt) || txt.Contains("链接成功"))
                     continue;
                 if (oldResult == txt)
                     continue;

                 CookieContainer cc = new CookieContainer();
                 // Non-JSON text makes Parse throw, and nothing here catches it.
                 jObject = JObject.Parse(txt);

                 // oldResult is not updated, so a skipped message is parsed again on each pass
                 // until Result changes.
                 if (jObject.Value<string>("method") != "GetCookies")
                     continue;
                 var cookies = jObject.Value<JArray>("cookies");
                 if (cookies != null)
                 {
                     foreach (JToken cookieObj in cookies)
                     {
                         // Each element's name, value, path and domain become one Cookie.
                         cc.Add(new Cookie(cookieObj.Value<string>("name"), cookieObj.Value<string>("value"),
                                           cookieObj.Value<string>("path"), cookieObj.Value<string>("domain")));
                     }
                     return cc;
                 }
                 else
                     MessageBoxHelper.ShowMessage("登陆失败，请重新采集！");

                 // A GetCookies message without a cookies array ends with a message and null.
                 return null;

             } while (true);
         }
        

         public static CookieContainer Cookie()
         {
             try
             {
                 // No waiting: a blank Result returns null at once.
                 if (string.IsNullOrWhiteSpace(CaptureWebSocket.Result))
                     return null;
                 CookieContainer cc = new CookieContainer();
                 var jObject = JObject.Parse(CaptureWebSocket.Result);
                 if (jObject.Value<string>("method") == "GetCookies")
                 {
                     var cookies = jObject.Value<JArray>("cookies");
                     if (cookies != null)
                     {
                         foreach (JToken cookieObj in cookies)
                         {
                             cc.Add(new Cookie(cookieObj.Value<string>("name"), cookieObj.Value<string>("value"),
                                               cookieObj.Value<string>("path"), cookieObj.Value<string>("domain")));
                         }
                         return cc;
                     }

                 }
                 return null;
             }
             catch
             {
                 
                 // Any parse or cookie error also gives null.
                 return null;
             }
         }

         public static bool IsShowDialog(string uriString, ShopType shop)
         {
             // Off the UI thread, the method calls itself synchronously through the Dispatcher and
             // unboxes the result.
             if (ApplicationExt.IsUIThread(Application.Current))
             {
                 WebLoginConfirm wlc = new WebLoginConfirm(uriString, shop);
                 bool isShowDialog = false;
                 if (!CaptureWebSocket.IsConnect())
                 {
                     var r = wlc.ShowDialog();
                     // A ShowDialog result of false or null leaves isShowDialog false.
                     if (r == true)
                         isShowDialog = true;
                 }
                 return isShowDialog;
             }
             return (bool) Application.Current.Dispatcher.Invoke(
                 (Func<string, ShopType, bool>)IsShowDialog, uriString, shop);
         }
        /// <summary>
        /// An empty Method asks for page source, and any other value waits for cookies.
        /// </summary>
        public class JsonParameter
        {
            public string Method { get; set; }
            public string UriString { get; set; }
        }
         public static string WebSiteSourceCode(JsonParameter jsonParameter, ShopType shop)
         {

             CaptureWebSocket.ShopType = shop;

             // Unlike LoginSmt, an existing connection lets this continue.
             if (!IsShowDialog(jsonParameter.UriString, shop) && !CaptureWebSocket.IsConnect())
             {
                 throw new Exception("如需采集请打开确认界面");
             }
             string oldResult = CaptureWebSocket.Result;

             // With Method null this sends {"ShopName":…,"url":…,"method":null}, because
             // Newtonsoft includes nulls by default.
             CaptureWebSocket
                    .WebSocketRequest(
                        JsonConvert.SerializeObject(new
                                                        {
                                                            ShopName = shop.GetDisplayName(),
                                                            url = jsonParameter.UriString,
                                                            method = jsonParameter.Method
                                                        }));
             string txt;
             JObject jObject;
             do
             {
                 txt = CaptureWebSocket.Result;
                 if (string.IsNullOrWhiteSpace(txt) || oldResult == txt || txt.Contains("链接成功"))
                     continue;
                 jObject = JObject.Parse(txt);
                 // For page source the reply must be "Request": responseText is returned, or else
                 // err is shown.
                 if (string.IsNullOrWhiteSpace(jsonParameter.Method))
                 {
                     if (jObject.Value<string>("method") != "Request")
                         continue;
                     var responseText = jObject.Value<string>("responseText");
                     if (!string.IsNullOrWhiteSpace(responseText))
                         return responseText;
                     if (!string.IsNullOrWhiteSpace(jObject.Value<string>("err")))
                     {
                         MessageBoxHelper.ShowMessage(jObject.Value<string>("err"));
                         return null;
                     }
                     MessageBoxHelper.ShowMessage("登陆失败，请重新采集！");
                 }
                 else
                 {
                     // The raw message text is returned, not a CookieContainer.
                     if (jObject.Value<string>("method") != "GetCookies")
                         continue;
                     var cookies = jObject.Value<JArray>("cookies");
                     if (cookies == null)
                         MessageBoxHelper.ShowMessage("登陆失败，请重新采集！");
                     else
                         return txt;
                 }

                 // Reached only after a failure message has been shown.
                 return null;

             } while (true);
         }
       
      
    }
}
