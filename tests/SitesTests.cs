/*
 * Drives the site activities (create, list, update, delete and search) against the shared server,
 * checking results in the returned datasets or through sp.Server.FindWeb. Create builds a
 * CreateSite step from a URL and title and merges any extra settings over it. Each test uses its
 * own "sites-" URL because a taken address is refused.
 */
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    [Collection("SharePoint")]
    public class SitesTests
    {
        private readonly SharePointFixture sp;

        public SitesTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        private JObject Create(string url, string title, object settings = null)
        {
            var step = sp.Step("CreateSite", new { URL = url, Title = title });
            // Json.NET's default merge ignores null values, so a null setting leaves the step as
            // it was and the site falls back to its defaults.
            if (settings != null)
                step.Merge(JObject.FromObject(settings));
            return step;
        }

        [Fact]
        public void CreateSiteReturnsTheNewSite()
        {
            var site = sp.Run(Create("sites-create", "Created", new { Dataset = "site" })).Datasets["site"];
            Assert.Equal(sp.Url + "sites-create", site.Get(site.Rows.Single(), "Url"));
            // A site made by CreateSite has unique permissions.
            Assert.True(sp.Server.FindWeb("/sites-create").UniquePermissions);
        }

        [Fact]
        public void GetSitesListsTheSubsites()
        {
            var sites = sp.Run(Create("sites-get", "Listed"), sp.Step("GetSites", new { Dataset = "sites" })).Datasets["sites"];
            Assert.Contains(sites.Rows, r => (string)sites.Get(r, "Title") == "Listed");
        }

        [Fact]
        public void UpdateSiteRetitlesTheSiteAtAnAbsoluteUrl()
        {
            // UpdateSite accepts an absolute URL, while DeleteSite below accepts a server-relative
            // one.
            sp.Run(Create("sites-update", "Old"), sp.Step("UpdateSite", new { URL = sp.Url + "sites-update", Title = "New", Description = "d" }));
            Assert.Equal("New", sp.Server.FindWeb("/sites-update").Title);
        }

        [Fact]
        public void DeleteSiteRemovesTheSiteAtAServerRelativeUrl()
        {
            sp.Run(Create("sites-delete", "Gone"), sp.Step("DeleteSite", new { URL = "/sites-delete" }));
            Assert.Null(sp.Server.FindWeb("/sites-delete"));
        }

        [Fact]
        public void SearchSitesFindsASiteByAWordOfItsTitle()
        {
            // The lowercase query still matches "Quixotic", and Path comes back as an absolute
            // URL.
            var found = sp.Run(Create("sites-search", "Quixotic Hub"),
                sp.Step("SearchSites", new { Query = "quixotic", RowLimit = "5", ResultDataset = "found" })).Datasets["found"];
            Assert.Equal(sp.Url + "sites-search", found.Get(found.Rows.Single(), "Path"));
        }

        [Theory]
        [InlineData("Team Site : STS#0", "1031", "STS#0", "1031")]
        [InlineData("STS#2", "", "STS#2", "1033")]
        [InlineData(null, null, "STS#1", "1033")]
        public void CreateSiteTakesTheTemplateCodeAndDefaults(string template, string language, string code, string lcid)
        {
            // The URL is built from the expected code and LCID so each case is unique, e.g.
            // "STS#0" and "1031" give "sites-template-STS01031". The code is taken after " : ", an
            // empty language gives 1033, and with neither set the site gets STS#1.
            var url = "sites-template-" + code.Replace("#", "") + lcid;
            sp.Run(Create(url, "T", new { TemplateType = template, Language = language }));
            var web = sp.Server.FindWeb("/" + url);
            Assert.Equal(code, web.WebTemplate);
            Assert.Equal(lcid, web.Language);
        }

        [Fact]
        public void CreateSiteOnATakenUrlEndsInTheServersText()
        {
            // The second CreateSite on the same URL fails with ErrorSPError carrying the server's
            // own message.
            var e = Assert.Throws<ActivityException>(() => sp.Run(Create("sites-taken", "A"), Create("sites-taken", "B")));
            Assert.Equal(SharePointError.ErrorSPError, e.Code);
            Assert.Contains("The Web site address \"/sites-taken\" is already in use.", e.Message);
        }

        [Fact]
        public void SearchSitesStopsAtTheRowLimit()
        {
            sp.Run(Create("sites-limit1", "Zanzibar one"), Create("sites-limit2", "Zanzibar two"), Create("sites-limit3", "Zanzibar three"));
            // Three titles match, but RowLimit "2" caps the rows.
            var found = sp.Run(sp.Step("SearchSites", new { Query = "zanzibar", RowLimit = "2", ResultDataset = "found" })).Datasets["found"];
            Assert.Equal(2, found.Rows.Count);
        }
    }
}
