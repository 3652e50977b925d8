/*
 * Lists workflow associations and instances, starts workflows and moves running instances on, each
 * through one REST request on the site or on a list or list item. WorkflowListPath builds the list
 * or item path, and the four instance actions share MoveWorkflowInstance. StartWorkflow returns
 * the instance ID that those actions then take.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Datasets;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        public List<WorkflowDataset> GetWorkflows(WorkflowType workflowType, string listTitle)
        {
            // Only ListItem reads the list's associations; any other type reads the site's, and
            // listTitle is then unused.
            var path = workflowType == WorkflowType.ListItem ? WorkflowListPath(listTitle) : "_api/web";
            return Request("GET", path + "/workflowassociations").ToObject<List<WorkflowDataset>>();
        }

        public List<WorkflowInstanceDataset> GetWorkflowInstances(WorkflowInstanceScope scope, string listTitle, int itemId, string workflowId)
        {
            // Example: ListItem scope, list Tasks and item 7 give
            // "_api/web/lists/GetByTitle('Tasks')/items(7)/workflowinstances"; Specific scope with
            // workflowId "a b" gives "_api/web/workflowinstances?workflowId=a%20b".
            var path = scope == WorkflowInstanceScope.ListItem ? WorkflowListPath(listTitle, itemId) : "_api/web";
            path += "/workflowinstances";
            if (scope == WorkflowInstanceScope.Specific)
                path += "?workflowId=" + Uri.EscapeDataString(workflowId ?? string.Empty);
            return Request("GET", path).ToObject<List<WorkflowInstanceDataset>>();
        }

        /// <summary>Starts the workflow (on the item for a list item workflow) and returns the new instance's ID.</summary>
        public string StartWorkflow(WorkflowType workflowType, string workflowName, string listTitle, int itemId, Dictionary<string, object> initiationData)
        {
            var path = workflowType == WorkflowType.ListItem ? WorkflowListPath(listTitle, itemId) : "_api/web";
            // itemId is used only for a list item workflow; the JSON token in the answer is cast
            // straight to a string.
            return (string)Request("POST", path + "/StartWorkflow", new { Name = workflowName, InitiationData = initiationData });
        }

        public void SuspendWorkflow(string instanceId)
        {
            MoveWorkflowInstance(instanceId, "Suspend");
        }

        public void ResumeWorkflow(string instanceId)
        {
            MoveWorkflowInstance(instanceId, "Resume");
        }

        public void TerminateWorkflow(string instanceId)
        {
            MoveWorkflowInstance(instanceId, "Terminate");
        }

        public void CancelWorkflow(string instanceId)
        {
            MoveWorkflowInstance(instanceId, "Cancel");
        }

        /// <summary>The path of the list, or of its item where an item ID is given.</summary>
        private static string WorkflowListPath(string listTitle, int? itemId = null)
        {
            return ListPath(listTitle) + (itemId == null ? "" : "/items(" + itemId + ")");
        }

        /// <summary>Moves the instance on with Suspend, Resume, Terminate or Cancel.</summary>
        private void MoveWorkflowInstance(string instanceId, string action)
        {
            // The empty object is serialized as {} and sent as a JSON body, so the POST carries
            // content instead of a zero length.
            Request("POST", "_api/web/workflowinstances('" + Escape(instanceId) + "')/" + action, new { });
        }
    }
}
