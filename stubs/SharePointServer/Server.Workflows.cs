// Workflows of the stand-in: definitions from the seed file, offered on every site (a list
// workflow names its list by title), and each site's instances with their status and initiation data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SharePointServer
{
    /// <summary>A workflow definition: WorkflowType "Site", or "ListItem" with the title of its List.</summary>
    public class Workflow
    {
        public string ID = Guid.NewGuid().ToString(), Name, Description, WorkflowType, List, PlatformType;
    }

    /// <summary>A started workflow; ListId and ItemId are set for a list item workflow.</summary>
    public class WorkflowInstance
    {
        /// <summary>
        /// Status changes only through Suspend, Resume, Terminate or Cancel, because the stub runs
        /// no workflow logic; SharePoint instances also move on by themselves, for example to
        /// Completed.
        /// </summary>
        public string ID = Guid.NewGuid().ToString(), WorkflowId, WorkflowName, ListId, Status = "Started";
        public int ItemId;
        public DateTime InstanceCreated = DateTime.Now, LastUpdated = DateTime.Now;
        public JObject InitiationData;
    }

    public partial class Web
    {
        public List<WorkflowInstance> WorkflowInstances = new List<WorkflowInstance>();
    }

    public partial class Server
    {
        public List<Workflow> Workflows = new List<Workflow>();

        private static readonly Dictionary<string, string> workflowStatuses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Suspend", "Suspended" }, { "Resume", "Started" }, { "Terminate", "Terminated" }, { "Cancel", "Canceled" }
        };

        partial void Seed(string seedFile)
        {
            if (seedFile != null)
                Workflows.AddRange(JsonConvert.DeserializeObject<List<Workflow>>(File.ReadAllText(seedFile)));
        }

        partial void MapWorkflows()
        {
            const string list = @"web/lists/GetByTitle\('(?<list>[^']*)'\)", item = list + @"/items\((?<id>\d+)\)";
            Map("GET", "web/workflowassociations", c => Workflows.Where(w => OffersWorkflow(w, null)));
            Map("GET", list + "/workflowassociations", c =>
            {
                var spList = GetList(c.Web, c["list"]);
                return Workflows.Where(w => OffersWorkflow(w, spList));
            });
            Map("GET", "web/workflowinstances", c =>
            {
                var id = c.Query("workflowId");
                if (id != null && !Workflows.Any(w => w.ID == id))
                    throw new SPException("Unknown Error");
                return c.Web.WorkflowInstances.Where(i => id == null || i.WorkflowId == id);
            });
            Map("GET", item + "/workflowinstances", c =>
            {
                var spList = GetList(c.Web, c["list"]);
                var id = GetItem(spList, int.Parse(c["id"])).Id;
                return c.Web.WorkflowInstances.Where(i => i.ListId == spList.Id && i.ItemId == id);
            });
            Map("POST", "web/StartWorkflow", c => StartWorkflow(c, null, 0));
            Map("POST", item + "/StartWorkflow", c =>
            {
                var spList = GetList(c.Web, c["list"]);
                return StartWorkflow(c, spList, GetItem(spList, int.Parse(c["id"])).Id);
            });
            Map("POST", @"web/workflowinstances\('(?<id>[^']*)'\)/(?<op>Suspend|Resume|Terminate|Cancel)", c =>
            {
                var instance = c.Web.WorkflowInstances.FirstOrDefault(i => string.Equals(i.ID, c["id"], StringComparison.OrdinalIgnoreCase));
                if (instance == null)
                    throw new SPException("Workflow instance not found. Parameter name: instanceId", 404);
                var status = workflowStatuses[c["op"]];
                if (status == "Started" ? instance.Status != "Suspended" : status == "Suspended" && (instance.Status == "Terminated" || instance.Status == "Canceled"))
                    throw new SPException("The operation '" + c["op"] + "' is not valid for a workflow instance in state '" + instance.Status + "'.", 400);
                instance.Status = status;
                instance.LastUpdated = DateTime.Now;
                return null;
            });
        }

        /// <summary>Whether the workflow is a site workflow (no list) or one of the list's workflows.</summary>
        private static bool OffersWorkflow(Workflow workflow, SpList list)
        {
            return list == null ? workflow.WorkflowType == "Site"
                : workflow.WorkflowType == "ListItem" && string.Equals(workflow.List, list.Title, StringComparison.OrdinalIgnoreCase);
        }

        private string StartWorkflow(Call c, SpList list, int item)
        {
            var name = (string)c.Body["Name"];
            var workflow = Workflows.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase) && OffersWorkflow(w, list));
            if (workflow == null)
                throw new SPException("The specified workflow does not exist.", 404);
            var instance = new WorkflowInstance
            {
                WorkflowId = workflow.ID, WorkflowName = workflow.Name, ListId = list?.Id, ItemId = item, InitiationData = c.Body["InitiationData"] as JObject
            };
            c.Web.WorkflowInstances.Add(instance);
            return instance.ID;
        }
    }
}
