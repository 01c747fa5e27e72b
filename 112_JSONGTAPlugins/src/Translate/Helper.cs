/*
 * Shared by the translate providers: one check decides whether a request is worth sending, and the
 * other rewrites a service URL to point at a configured server.
 */
using System;
using System.Configuration;
using System.Text.RegularExpressions;

namespace JSON.GTA.Plugins.Translate
{
    internal static class Helper
    {

        public static bool NeedTranslate(string source, string toLanguage)
        {
            // && binds tighter than ||, so the request is skipped for blank text or for "EN" (any
            // case) when every character is within U+0000–U+00FF. "Hello" to "en" is skipped,
            // while "Hello" to "fr" is sent.
            if (string.IsNullOrWhiteSpace(source) 
                || string.Compare("EN", toLanguage, true) == 0 
                && !Regex.IsMatch(source, @"[^\x00-\xff]"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 翻译服务的地址：设置 TranslateServerUri（如 http://127.0.0.1:5090/）给出时，
        /// 用它换掉 url 的协议、主机和端口，路径和查询不变
        /// </summary>
        public static string GetServerUri(string url)
        {
            string server = ConfigurationManager.AppSettings["TranslateServerUri"];
            if (string.IsNullOrEmpty(server))
            {
                return url;
            }
            // Trimming the trailing slash avoids a doubled slash, since PathAndQuery begins with
            // "/".
            return server.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
