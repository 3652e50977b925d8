using System.Linq;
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
            var runner = sp.Run(session, sp.Step("GetLists", new { ProviderType = "Session", SessionName = "s1", Dataset = "lists" }),
                sp.Step("EndSession", new { SessionName = "s1" }));
            var lists = runner.Datasets["lists"];
            Assert.Equal("Documents", lists.Get(lists.Rows.Single(), "Title"));
            Assert.Empty(runner.Action.Sessions);
        }

        [Fact]
        public void GetListsWithItsOwnSettings()
        {
            var lists = sp.Run(sp.Step("GetLists", new { Dataset = "lists" })).Datasets["lists"];
            Assert.Equal(9, lists.Columns.Count);
            Assert.Contains(lists.Rows, r => (string)lists.Get(r, "BaseTemplate") == "DocumentLibrary");
        }
    }
}
