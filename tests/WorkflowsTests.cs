/*
 * Exercises the SharePoint workflow activities: listing workflows, starting them, querying
 * instances and changing an instance's status, all against the server object held by the shared
 * fixture. Steps are built with sp.Step and run through sp.Run or a TaskRunner. Assertions then
 * read the runner's variables and datasets, or inspect the server's WorkflowInstances directly.
 * Every test in the SharePoint collection shares one fixture, so items and instances pile up
 * across tests. That is why tests make fresh items with NewItem and check site-wide results with
 * Contains or Subset rather than exact equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Runtime;
using BelveNex.Plugins.Types;
using Newtonsoft.Json.Linq;
using SharePointServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An xUnit collection: its tests share one SharePointFixture instance and do not run in
    /// parallel with one another.
    /// </summary>
    [Collection("SharePoint")]
    public class WorkflowsTests
    {
        private readonly SharePointFixture sp;

        public WorkflowsTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        /// <summary>A new item of the root site's Documents library, on which its list workflow runs.</summary>
        private int NewItem()
        {
            var list = sp.Server.GetList(sp.Server.Root, "Documents");
            // NextId++ hands out the current value and then advances the counter, so successive
            // calls get distinct IDs; with NextId at 5 the item gets 5 and the next call gets 6.
            var item = new Item { Id = list.NextId++ };
            list.Items.Add(item);
            return item.Id;
        }

        /// <summary>Starts a site workflow where item is 0, else a workflow on the Documents item.</summary>
        private JObject Start(string workflow, int item, string variable, params object[] parameters)
        {
            // A site workflow still sends List Documents and ItemID "0"; only WorkflowType
            // differs. Each element of parameters is an object shaped by Parameter.
            return sp.Step("StartWorkflow", new
            {
                WorkflowType = item == 0 ? "Site" : "ListItem", WorkflowName = workflow, List = "Documents", ItemID = item.ToString(),
                WorkflowParameters = parameters, ResultVariable = variable
            });
        }

        private static object Parameter(string name, string type, string value)
        {
            return new { Name = name, Type = type, Value = value };
        }

        private WorkflowInstance Instance(TaskRunner runner, string variable)
        {
            // The variable holds the instance ID that StartWorkflow stored through ResultVariable;
            // Single fails the test unless exactly one root-site instance has that ID.
            return sp.Server.Root.WorkflowInstances.Single(i => i.ID == (string)runner.Variables[variable]);
        }

        private static string[] IDs(DataSet instances)
        {
            // Reads the ID column of each row, in row order.
            return instances.Rows.Select(r => (string)instances.Get(r, "ID")).ToArray();
        }

        [Fact]
        public void GetWorkflowsOfTheSiteAndOfAList()
        {
            var runner = sp.Run(sp.Step("GetWorkflows", new { WorkflowType = "Site", ResultDataset = "site" }),
                sp.Step("GetWorkflows", new { WorkflowType = "ListItem", List = "Documents", ResultDataset = "list" }));
            var site = runner.Datasets["site"];
            var list = runner.Datasets["list"];
            // Single makes the test fail unless the site and the Documents list each report
            // exactly one workflow.
            Assert.Equal("Site Cleanup", site.Get(site.Rows.Single(), "Name"));
            Assert.Equal(new object[] { "Approval", "ListItem", "SharePoint2010" },
                new[] { "Name", "WorkflowType", "PlatformType" }.Select(c => list.Get(list.Rows.Single(), c)));
        }

        [Fact]
        public void StartAListItemWorkflowAndASiteWorkflow()
        {
            var item = NewItem();
            // A runner is built directly instead of through sp.Run, so the flow variable can be
            // set before any step runs.
            var runner = new TaskRunner(typeof(SharePointPluginRuntime).Assembly);
            runner.Variables["flow"] = "Site Cleanup";
            runner.RunStep(Start("Approval", item, "onItem", Parameter("Owner", "String", "ann"), Parameter("Days", "Integer", "3")));
            // "%flow%" is expanded from the runner's variables into "Site Cleanup", which the last
            // assertion checks.
            runner.RunStep(Start("%flow%", 0, "onSite"));
            var onItem = Instance(runner, "onItem");
            // Days is given as the text "3" with type Integer and must come back as the number 3.
            Assert.Equal(new object[] { "Approval", item, "Started", "ann", 3 },
                new object[] { onItem.WorkflowName, onItem.ItemId, onItem.Status, (string)onItem.InitiationData["Owner"], (int)onItem.InitiationData["Days"] });
            Assert.Equal("Site Cleanup", Instance(runner, "onSite").WorkflowName);
        }

        [Fact]
        public void GetWorkflowInstancesOnAnItemOfOneWorkflowAndInTheSite()
        {
            var item = NewItem();
            var cleanup = sp.Server.Workflows.Single(w => w.Name == "Site Cleanup").ID;
            var runner = sp.Run(Start("Approval", item, "a"), Start("Site Cleanup", 0, "b"),
                sp.Step("GetWorkflowInstances", new { Scope = "ListItem", ListTitle = "Documents", ItemID = item.ToString(), ResultDataset = "item" }),
                sp.Step("GetWorkflowInstances", new { Scope = "Specific", WorkflowID = cleanup, ResultDataset = "specific" }),
                sp.Step("GetWorkflowInstances", new { Scope = "Site", ResultDataset = "site" }));
            string a = (string)runner.Variables["a"], b = (string)runner.Variables["b"];
            var onItem = runner.Datasets["item"];
            // The item was just created, so the ListItem scope must yield only instance a.
            Assert.Equal(new[] { a }, IDs(onItem));
            Assert.Equal("Started", onItem.Get(onItem.Rows[0], "Status"));
            // The Specific scope holds instances of Site Cleanup only. It includes b and excludes
            // the Approval instance a; instances from other tests may also appear, hence Contains.
            Assert.Contains(b, IDs(runner.Datasets["specific"]));
            Assert.DoesNotContain(a, IDs(runner.Datasets["specific"]));
            // Subset checks that both a and b appear among all instances of the site.
            Assert.Subset(IDs(runner.Datasets["site"]).ToHashSet(), new[] { a, b }.ToHashSet());
        }

        [Theory]
        [InlineData("SuspendWorkflow", "Started", "Suspended")]
        [InlineData("ResumeWorkflow", "Suspended", "Started")]
        [InlineData("TerminateWorkflow", "Started", "Terminated")]
        [InlineData("CancelWorkflow", "Started", "Canceled")]
        public void EachCallMovesTheInstanceOn(string activity, string from, string to)
        {
            // The instance goes straight into the root site with the starting status, so no
            // StartWorkflow step is needed.
            var instance = new WorkflowInstance { Status = from };
            sp.Server.Root.WorkflowInstances.Add(instance);
            sp.Run(sp.Step(activity, new { InstanceID = instance.ID }));
            Assert.Equal(to, instance.Status);
        }

        [Fact]
        public void InitiationDataIsTypedAndTheFirstOfARepeatedNameIsKept()
        {
            // Count is passed twice, and its first value, 42, is the one that must be kept.
            var runner = sp.Run(Start("Approval", NewItem(), "id", Parameter("Flag", "boolean", "true"), Parameter("Count", "Integer", "42"),
                Parameter("Note", "String", "x"), Parameter("Due", "DateTime", "2020-01-02"), Parameter("Count", "Integer", "7"),
                Parameter("Odd", "Decimal", "1.5")));
            var data = Instance(runner, "id").InitiationData;
            // The lowercase "boolean" must still yield a Boolean token, and the Decimal parameter
            // must be stored as a Null token.
            Assert.Equal(new[] { JTokenType.Boolean, JTokenType.Integer, JTokenType.String, JTokenType.Date, JTokenType.Null },
                new[] { "Flag", "Count", "Note", "Due", "Odd" }.Select(n => data[n].Type).ToArray());
            Assert.Equal(42, (int)data["Count"]);
            Assert.Equal(new DateTime(2020, 1, 2), (DateTime)data["Due"]);
        }

        [Theory]
        [InlineData("StartWorkflow", "{WorkflowType: 'Site', WorkflowName: '%unknown%', WorkflowParameters: []}", SharePointError.ErrorWorkflowNotExist, "No Such Flow")]
        [InlineData("SuspendWorkflow", "{InstanceID: '%unknown%'}", SharePointError.ErrorInvalidWorkflowInstanceID, "no-such-instance")]
        [InlineData("ResumeWorkflow", "{InstanceID: '%unknown%'}", SharePointError.ErrorInvalidWorkflowInstanceID, "no-such-instance")]
        [InlineData("TerminateWorkflow", "{InstanceID: '%unknown%'}", SharePointError.ErrorInvalidWorkflowInstanceID, "no-such-instance")]
        [InlineData("CancelWorkflow", "{InstanceID: '%unknown%'}", SharePointError.ErrorInvalidWorkflowInstanceID, "no-such-instance")]
        [InlineData("GetWorkflowInstances", "{Scope: 'Specific', WorkflowID: '%unknown%', ResultDataset: 'x'}", SharePointError.ErrorInvalidWorkflowID, "no-such-flow")]
        public void ErrorsNameWhatIsUnknown(string activity, string settings, SharePointError code, string name)
        {
            // The unknown name reaches the settings only through %unknown% expansion. The message
            // check therefore shows the error quotes the expanded value, such as 'No Such Flow',
            // not '%unknown%'.
            var variables = new Dictionary<string, object> { ["unknown"] = name };
            var e = Assert.Throws<ActivityException>(() => sp.Run(variables, sp.Step(activity, JObject.Parse(settings))));
            Assert.Equal(code, e.Code);
            Assert.Contains("'" + name + "'", e.Message);
        }
    }
}
