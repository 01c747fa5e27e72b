/*
 * Checks the login configuration and two network calls. OAuth providers are read from the test
 * program's configuration file. Sina's code exchange and a shop authorization's code fetch each
 * run against an HttpListener on a free loopback port, which is written into the configuration
 * file before the call and replaced by port 1 in a finally block. SetConfiguration edits the file
 * with a regex and makes the running process reload it, so every test here sees the file as the
 * previous one left it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using JSON.GTA.LoginCore;
using JSON.GTA.LoginCore.Config;
using Authorization = JSON.GTA.Entity.Authorization;
using ShopType = JSON.GTA.API.Contract.ShopType;
using Xunit;

namespace Basic.Tests
{
    public class LoginConfigurationTests
    {
        [Fact]
        public void OAuthProvidersAreReadFromTheProgramConfiguration()
        {
            var logins = LoginConfiguration.GetSection().OAuthLogins;

            // Providers are found by display name, and an absent name gives null rather than an
            // exception. GetByType finds a provider by its assembly-qualified type string.
            Assert.Equal("qq-key", logins["腾讯QQ"].AppKey);
            Assert.True(logins["腾讯QQ"].Enable);
            Assert.False(logins["新浪微博"].Enable);
            Assert.Equal("新浪微博", logins.GetByType("JSON.GTA.LoginCore.SinaLogin, JSON.GTA.LoginCore").Name);
            Assert.Null(logins["淘宝"]);
        }

        [Fact]
        public void SinaExchangesTheAuthorizationCodeForTheUser()
        {
            // A TcpListener on port 0 gets a free port from the system; the port is read and
            // released so the HttpListener can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var http = new HttpListener();
            http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            http.Start();
            string body = null;
            // Serves one request: it keeps the posted form body for the asserts and answers with a
            // JSON reply holding the token, uid and refresh token.
            var server = Task.Run(() =>
            {
                var context = http.GetContext();
                body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var reply = Encoding.UTF8.GetBytes("{\"access_token\":\"T-1\",\"uid\":\"5001\",\"refresh_token\":\"R-1\"}");
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });
            try
            {
                SetSinaPort(port);

                // As 124's third-party login calls it, through ILogin.
                var user = ((ILogin)new SinaLogin()).Authorize("C0DE", string.Empty);

                // Waits up to five seconds for the server task so that body is set before it is
                // checked.
                server.Wait(5000);
                Assert.Contains("code=C0DE", body);
                Assert.Contains("client_secret=sina-secret", body);
                // The user's identity comes from the reply's uid, the token from access_token, and
                // the user type is the provider's display name.
                Assert.Equal("5001", user.Identity);
                Assert.Equal("T-1", user.AccessToken);
                Assert.Equal("新浪微博", user.UserType);
            }
            finally
            {
                http.Stop();
                SetSinaPort(1);
            }
        }

        [Fact]
        public void AShopAuthorizationFetchesTheCodeOfItsOwnPage()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var http = new HttpListener();
            http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            http.Start();
            string codeFor = null;
            var server = Task.Run(() =>
            {
                // Serves two requests. The first GetCode arrives while codeFor is still null and
                // gets 404; the second carries the page's id and gets the code with a trailing
                // CRLF.
                for (int i = 0; i < 2; i++)
                {
                    var context = http.GetContext();
                    if (context.Request.Url.AbsolutePath == "/Authorize/GetCode" && context.Request.QueryString["id"] == codeFor)
                    {
                        var reply = Encoding.UTF8.GetBytes("CODE-7\r\n");
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            });
            try
            {
                SetApiPort(port);

                // The page address is ApiUri plus Authorize/Index, with the shop type as a number
                // (7 here), a fresh Identification, and the extra text URL-escaped ("Site A"
                // becomes Site%20A).
                string page = Authorization.OpenUrl((int)ShopType.Wish, "Site A");
                long id = Authorization.Identification;
                Assert.True(id > 0);
                Assert.Equal(string.Format("http://127.0.0.1:{0}/Authorize/Index?type=7&id={1}&extra=Site%20A", port, id), page);
                // A 404 reply makes GetCode return an empty string. Once the server answers for
                // this id, the trailing CRLF is trimmed to leave CODE-7.
                Assert.Equal(string.Empty, Authorization.GetCode());
                codeFor = id.ToString();
                Assert.Equal("CODE-7", Authorization.GetCode());
                server.Wait(5000);
            }
            finally
            {
                http.Stop();
                SetApiPort(1);
            }
        }

        [Fact]
        public void ProvidersWithoutSettingsRefuseToAuthorize()
        {
            // TopLogin has no entry in the configuration, so Authorize throws. A provider built
            // without an authorization code reports that the code cannot be empty through Error.
            Assert.Throws<OAuthElementNoExistException>(() => new TopLogin().Authorize());
            Assert.Equal("授权码不能为空", new OAuthLoginProvider("新浪微博", "JSON.GTA.LoginCore.SinaLogin,JSON.GTA.LoginCore").Error);
        }

        /// <summary>
        /// Points the Sina token address of the test's configuration file at a port and reloads it
        /// (Mono keeps the loaded configuration, so that copy is dropped too).
        /// </summary>
        private static void SetSinaPort(int port)
        {
            // The pattern takes any port before /oauth2, so repeated calls work whatever port was
            // written last.
            SetConfiguration(@"127\.0\.0\.1:\d+/oauth2", "127.0.0.1:" + port + "/oauth2", LoginConfiguration.SectionName);
        }

        /// <summary>
        /// Points the program's ApiUri setting at a port (the tests of this class run one after
        /// another, so they share the configuration file safely).
        /// </summary>
        private static void SetApiPort(int port)
        {
            // The port is matched only where it is followed by a slash and a closing quote, as the
            // ApiUri value ends inside its XML attribute.
            SetConfiguration(@"127\.0\.0\.1:\d+/""", "127.0.0.1:" + port + "/\"", "appSettings");
        }

        private static void SetConfiguration(string pattern, string replacement, string section)
        {
            // The configuration file the current AppDomain loaded, which is rewritten in place.
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            string text = System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(file), pattern, replacement);
            File.WriteAllText(file, text);
            // RefreshSection drops the cached section, so the next read parses the edited file.
            ConfigurationManager.RefreshSection(section);
            // The private configSystem and its cfg field are reached by reflection. Where either
            // does not exist, the method stops after the refresh.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var loaded = system == null ? null : system.GetValue(null);
            var cfg = loaded == null ? null : loaded.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
            if (cfg != null)
                cfg.SetValue(loaded, null);
        }
    }
}
