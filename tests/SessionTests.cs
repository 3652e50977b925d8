/*
 * Checks how sessions and direct connections reach the server. CreateSession stores a
 * ServerConstruct in runner.Action.Sessions under its SessionName, a later step with ProviderType
 * "Session" connects through it, and EndSession removes it. The other tests compare a session's
 * credentials with a direct connection's, check the proxy and timeout mapping, and check which
 * SharePointError each connection failure gives.
 */
using System.Linq;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;
using Xunit;

namespace Tests
{
    [Collection("SharePoint")]
    public class SessionTests
    {
        private readonly SharePointFixture sp;

        public SessionTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        [Fact]
        public void GetListsThroughASessionUntilItEnds()
        {
            var session = sp.Step("CreateSession", new { SessionName = "s1" });
            // Create, use and end run in this order within one Run, so GetLists finds the session
            // still open.
            var runner = sp.Run(session, sp.Step("GetLists", new { ProviderType = "Session", SessionName = "s1", Dataset = "lists" }),
                sp.Step("EndSession", new { SessionName = "s1" }));
            var lists = runner.Datasets["lists"];
            Assert.Contains(lists.Rows, r => (string)lists.Get(r, "Title") == "Documents");
            Assert.Empty(runner.Action.Sessions);
        }

        [Fact]
        public void GetListsWithItsOwnSettings()
        {
            var lists = sp.Run(sp.Step("GetLists", new { Dataset = "lists" })).Datasets["lists"];
            // GetLists without a session connects on its own settings and yields nine columns.
            Assert.Equal(9, lists.Columns.Count);
            Assert.Contains(lists.Rows, r => (string)lists.Get(r, "BaseTemplate") == "DocumentLibrary");
        }

        [Theory]
        [InlineData("ObjectModel", "UseCredentials", "UseDefaultCreds", true)]
        [InlineData("ObjectModel", "CredentialsWithKdc", "UseDefaultCreds", true)]
        [InlineData("ObjectModel", "UseDefaultCreds", "UseCredentials", false)]
        [InlineData("SharePointOnline", "UseDefaultCreds", "UseDefaultCreds", true)]
        [InlineData("SharePoint2013Classic", "UseDefaultCreds", "UseCredentials", true)]
        [InlineData("SharePoint2013Classic", "UseCredentials", "UseDefaultCreds", false)]
        public void ASessionKeepsTheCredentialsThatADirectConnectionKeeps(string version, string objAuth, string webAuth, bool kept)
        {
            // ObjectModel servers follow ObjAuthMode and SharePoint2013Classic servers follow
            // WebAuthMode; for them UseDefaultCreds drops the username. SharePointOnline keeps it
            // even with default credentials in both modes.
            var settings = new { ServerVersion = version, ObjAuthMode = objAuth, WebAuthMode = webAuth, SessionName = "c", Domain = "corp" };
            var session = (ServerConstruct)sp.Run(sp.Step("CreateSession", settings)).Action.Sessions["c"];
            var binder = sp.Step("GetLists", settings).ToObject<GetListsBinder>();
            // Copying the plain user, password and domain into their R-prefixed fields gives the
            // direct connection the same credentials the session was created with.
            binder.RUserName = binder.UserName;
            binder.RUserPassword = binder.UserPassword;
            binder.RDomain = binder.Domain;
            var direct = new ProbeRuntime().Server(binder);
            Assert.Equal(kept ? "admin" : "", session.Username);
            Assert.Equal(direct.Username, session.Username);
            Assert.Equal(direct.Password, session.Password);
        }

        [Fact]
        public void ASessionMapsItsProxyAndTimeout()
        {
            var runner = sp.Run(sp.Step("CreateSession", new { SessionName = "p", ProxyType = "SystemDefault", Timeout = " " }),
                sp.Step("CreateSession", new { SessionName = "q", ProxyType = "Custom", ProxyServer = "proxy", ProxyPort = "", ProxyUser = "u" }));
            var system = (ServerConstruct)runner.Action.Sessions["p"];
            var custom = (ServerConstruct)runner.Action.Sessions["q"];
            // SystemDefault maps to ProxyType.None and a blank Timeout to 0, while a Custom proxy
            // with an empty ProxyPort gets port 808.
            Assert.Equal(ProxyType.None, system.Proxy.Type);
            Assert.Equal(0, system.Timeout);
            Assert.Equal(new object[] { ProxyType.Custom, "proxy", 808, null }, new object[] { custom.Proxy.Type, custom.Proxy.Server, custom.Proxy.Port, custom.Proxy.Username });
        }

        [Theory]
        [InlineData("", "secret", "", null)]
        [InlineData("Forms", "secret", "", null)]
        [InlineData("", "wrong", "", SharePointError.ErrorUnAuthorized)]
        [InlineData("Forms", "wrong", "", SharePointError.ErrorUnAuthorized)]
        [InlineData("", "secret", "nosuch/", SharePointError.ErrorWrongUrl)]
        [InlineData("", "secret", "closed", SharePointError.ErrorConnectionFailed)]
        public void ConnectionErrorsAreMapped(string authType, string password, string path, SharePointError? code)
        {
            // Port 9 on the loopback address is the closed endpoint and "nosuch/" a path with no
            // site. "secret" is the password the server accepts, so only the "wrong" cases fail on
            // credentials.
            var url = path == "closed" ? "http://127.0.0.1:9/" : sp.Url + path;
            var step = sp.Step("GetLists", new { AuthType = authType, UserPassword = password, SiteUrl = url, Dataset = "l" });
            // A null code means the step must finish without throwing; otherwise the thrown
            // exception's code must match.
            if (code == null)
                sp.Run(step);
            else
                Assert.Equal(code, Assert.Throws<ActivityException>(() => sp.Run(step)).Code as SharePointError?);
        }
    }
}
