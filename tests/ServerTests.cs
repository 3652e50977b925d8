/*
 * Runs the server-side activities (site backup and restore, user alerts and audit logs) through
 * the shared SharePointFixture, then checks either the server's objects or the datasets the runner
 * returns. Each test builds a subsite with Site, holding a "Tasks" list whose one item sits in a
 * "sub" folder. It then passes steps made by Step to sp.Run, which runs them in order. Every test
 * uses its own site path because the server is shared across the collection and a taken path is
 * refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using Newtonsoft.Json.Linq;
using SharePointServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Membership in the "SharePoint" collection shares the fixture instance with the other classes
    /// in it, and xUnit runs those classes one after another rather than in parallel.
    /// </summary>
    [Collection("SharePoint")]
    public class ServerTests
    {
        private readonly SharePointFixture sp;

        public ServerTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        /// <summary>A subsite at the path with a list "Tasks" holding one item in a folder.</summary>
        private Web Site(string path)
        {
            // The path doubles as the title, which the overwrite test uses to tell a restored site
            // from the one it replaced.
            var web = sp.Server.NewWeb(path, path, "", "STS#0", "1033");
            var list = sp.Server.NewList(web, "Tasks", "", "GenericList", 0);
            // The tests read Tasks back at index 1, so the new web already holds one list. Folder
            // and FileRef start with the root folder so the restore test can check that they move
            // to the new site.
            list.Items.Add(new Item { Id = list.NextId++, Folder = list.RootFolder + "/sub", Values = { ["Title"] = "one", ["FileRef"] = list.RootFolder + "/1_.000" } });
            web.Lists.Add(list);
            sp.Server.Root.Webs.Add(web);
            return web;
        }

        /// <summary>A step of a server-side activity on the site at the path.</summary>
        private JObject Step(string activity, string site, object settings)
        {
            var step = JObject.FromObject(settings);
            step["Activity"] = activity;
            // A leading slash means a path on the fixture's server, so "/srvbackup" becomes sp.Url
            // + "srvbackup"; "%site%" or an absolute URL is kept as given.
            step["SiteURL"] = site.StartsWith("/") ? sp.Url + site.Substring(1) : site;
            return step;
        }

        private static string NewFile()
        {
            // Deleting the empty temp file leaves a unique path with nothing at it, because
            // BackupSite refuses a file that already exists.
            var file = Path.GetTempFileName();
            File.Delete(file);
            return file;
        }

        private static string AlertId(int n)
        {
            // With n = 1 this is 00000001-0000-0000-0000-000000000000, the ID the tests expect the
            // server to give the first alert on a site.
            return new Guid(n, 0, 0, new byte[8]).ToString();
        }

        [Fact]
        public void BackupSiteWritesItsListsAndItems()
        {
            Site("/srvbackup");
            var file = NewFile();
            sp.Run(Step("BackupSite", "/srvbackup", new { BackupFile = file }));
            Assert.Equal("one", (string)JObject.Parse(File.ReadAllText(file))["Lists"][1]["Items"][0]["Values"]["Title"]);
        }

        [Fact]
        public void RestoreSiteMakesItAgainWithItsUrlsAtTheNewPlace()
        {
            Site("/srvsource");
            var file = NewFile();
            sp.Run(Step("BackupSite", "/srvsource", new { BackupFile = file }),
                Step("RestoreSite", "/srvsource", new { BackupFile = file, RestoreURL = sp.Url + "srvcopy" }));
            var list = sp.Server.FindWeb("/srvcopy").Lists[1];
            var item = list.Items.Single();
            // The root folder, item folder and file reference must all move from /srvsource to
            // /srvcopy, while the source keeps its own.
            Assert.Equal(new[] { "/srvcopy/Lists/Tasks", "/srvcopy/Lists/Tasks/sub", "/srvcopy/Lists/Tasks/1_.000", "one" },
                new[] { list.RootFolder, item.Folder, (string)item.Values["fileref"], (string)item.Values["Title"] });
            Assert.Equal("/srvsource/Lists/Tasks", sp.Server.FindWeb("/srvsource").Lists[1].RootFolder);
        }

        [Fact]
        public void BackupAndRestoreCheckTheirFilesBeforeAnyCall()
        {
            var file = Path.GetTempFileName();
            // The temp file is left in place, so the backup target exists, and the site is a
            // loopback port instead of sp.Url. Getting ErrorFileAlreadyExist rather than a
            // connection error shows the file is checked before any call.
            var e = Assert.Throws<ActivityException>(() => sp.Run(Step("BackupSite", "http://127.0.0.1:1/", new { BackupFile = file })));
            Assert.Equal(SharePointError.ErrorFileAlreadyExist, e.Code);
            // Length 0 confirms nothing was written to the existing file.
            Assert.Equal(0, new FileInfo(file).Length);
            File.Delete(file);
            e = Assert.Throws<ActivityException>(() => sp.Run(Step("RestoreSite", "http://127.0.0.1:1/", new { BackupFile = file, RestoreURL = "/x" })));
            Assert.Equal(SharePointError.FileNotExist, e.Code);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RestoreReplacesAnExistingSiteOnlyWithOverwrite(bool overwrite)
        {
            // The flag gives each case its own paths, e.g. "/srvfromFalse", so the two cases do
            // not collide.
            Site("/srvfrom" + overwrite);
            var target = "/srvtarget" + overwrite;
            sp.Server.Root.Webs.Add(sp.Server.NewWeb(target, "old", "", "STS#0", "1033"));
            var file = NewFile();
            var restore = Step("RestoreSite", "/srvfrom" + overwrite, new { BackupFile = file, RestoreURL = target, Overwrite = overwrite });
            // The exception is captured rather than failing the test, so the title check runs in
            // both cases; its message is read only without Overwrite.
            var run = Record.Exception(() => sp.Run(Step("BackupSite", "/srvfrom" + overwrite, new { BackupFile = file }), restore)) as ActivityException;
            // With Overwrite the target takes the source's title, which Site set to
            // "/srvfromTrue"; without it "old" stays.
            Assert.Equal(overwrite ? "/srvfrom" + overwrite : "old", sp.Server.Root.Webs.Single(w => w.Path == target).Title);
            if (!overwrite)
                Assert.Equal("SharePoint error: The Web site address \"" + target + "\" is already in use.", run.Message);
        }

        [Fact]
        public void ServerStepsTakeTheirFilesUsersAndIdsFromVariables()
        {
            var web = Site("/srvvariables");
            var file = NewFile();
            var variables = new Dictionary<string, object>
            {
                ["site"] = sp.Url + "srvvariables", ["file"] = file, ["copy"] = sp.Url + "srvvarcopy", ["user"] = "ann@example.com", ["id"] = AlertId(1), ["title"] = "mine"
            };
            // Order matters: the restore reads the file the backup wrote, and the alert is
            // created, updated by AlertId(1) and listed before the last step deletes it.
            var runner = sp.Run(variables, Step("BackupSite", "%site%", new { BackupFile = "%file%" }),
                Step("RestoreSite", "/srvvariables", new { BackupFile = "%file%", RestoreURL = "%copy%" }),
                Step("CreateUserAlert", "/srvvariables", new { User = "%user%", UserFilter = "Email", List = "Tasks", Title = "%title%" }),
                Step("UpdateUserAlert", "/srvvariables", new { User = "%user%", UserFilter = "Email", ID = "%id%", AlertFrequency = "Weekly" }),
                Step("ListUserAlerts", "/srvvariables", new { User = "%user%", UserFilter = "Email", ResultDataset = "alerts" }),
                Step("ListAuditLogs", "%site%", new { ResultDataset = "audit" }),
                Step("DeleteUserAlert", "/srvvariables", new { User = "%user%", UserFilter = "Email", ID = "%id%" }));
            Assert.NotNull(sp.Server.FindWeb("/srvvarcopy"));
            var alerts = runner.Datasets["alerts"];
            var alert = alerts.Rows.Single();
            Assert.Equal(new object[] { "mine", "Weekly", "ann@example.com" }, new[] { alerts.Get(alert, "Title"), alerts.Get(alert, "AlertFrequency"), alerts.Get(alert, "User") });
            Assert.NotEmpty(runner.Datasets["audit"].Rows);
            Assert.Empty(web.Alerts);
        }

        [Fact]
        public void ListAuditLogsHasAnEntryForEachChange()
        {
            Site("/srvaudit");
            var audit = sp.Run(Step("CreateUserAlert", "/srvaudit", new { User = "admin", List = "Tasks", Title = "a" }),
                Step("DeleteUserAlert", "/srvaudit", new { User = "admin", ID = AlertId(1) }),
                Step("ListAuditLogs", "/srvaudit", new { ResultDataset = "audit" })).Datasets["audit"];
            // Creating the alert is logged as an "Update" event, and both entries carry the system
            // account, not the "admin" named in the steps.
            Assert.Equal(new[] { "Update", "Delete" }, audit.Rows.Select(r => (string)audit.Get(r, "Event")));
            Assert.All(audit.Rows, r => Assert.Equal("SHAREPOINT\\system", audit.Get(r, "UserId")));
        }

        [Fact]
        public void CreateUserAlertOnAnItemForAnEmail()
        {
            var web = Site("/srvcreate");
            // ItemID makes this a "ListItem" alert on item 1, the one item Site made; AlertType
            // lands in DeliveryChannels and AlertEvent in EventType.
            sp.Run(Step("CreateUserAlert", "/srvcreate", new
            {
                User = "ann@example.com", UserFilter = "Email", List = "Tasks", ItemID = "1", Title = "t",
                AlertType = "Sms", AlertEvent = "Modify", AlertFrequency = "Daily"
            }));
            var a = web.Alerts.Single();
            Assert.Equal(new object[] { "ann@example.com", "ListItem", 1, "Sms", "Modify", "Daily", "t", AlertId(1) },
                new object[] { a.User, a.AlertType, a.ItemID, a.DeliveryChannels, a.EventType, a.AlertFrequency, a.Title, a.ID });
        }

        [Fact]
        public void UpdateUserAlertChangesOnlyWhatIsSet()
        {
            var web = Site("/srvupdate");
            web.Alerts.Add(new Alert { ID = "a1", User = "admin", Title = "t", DeliveryChannels = "Sms", EventType = "Add", AlertFrequency = "Daily" });
            // Only AlertFrequency is given, so the seeded title, channel and event survive.
            sp.Run(Step("UpdateUserAlert", "/srvupdate", new { User = "admin", ID = "a1", AlertFrequency = "Weekly" }));
            var a = web.Alerts.Single();
            Assert.Equal(new[] { "t", "Sms", "Add", "Weekly" }, new[] { a.Title, a.DeliveryChannels, a.EventType, a.AlertFrequency });
        }

        [Fact]
        public void DeleteUserAlertLeavesTheOthers()
        {
            var web = Site("/srvdelete");
            web.Alerts.Add(new Alert { ID = "a1", User = "admin" });
            web.Alerts.Add(new Alert { ID = "a2", User = "admin" });
            sp.Run(Step("DeleteUserAlert", "/srvdelete", new { User = "admin", ID = "a1" }));
            Assert.Equal("a2", web.Alerts.Single().ID);
        }

        [Fact]
        public void ListUserAlertsShowsThatUsersAlerts()
        {
            var web = Site("/srvlist");
            web.Alerts.Add(new Alert { ID = "a1", User = "ann@example.com", Title = "mine" });
            web.Alerts.Add(new Alert { ID = "a2", User = "bob@example.com", Title = "his" });
            // The Email filter picks the given address's alerts and leaves the other user's out.
            var alerts = sp.Run(Step("ListUserAlerts", "/srvlist", new { User = "ann@example.com", UserFilter = "Email", ResultDataset = "alerts" })).Datasets["alerts"];
            Assert.Equal("mine", alerts.Get(alerts.Rows.Single(), "Title"));
        }
    }
}
