using System;
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10.Filter;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        public List<WorkflowDataset> GetWorkflows(WorkflowType workflowType, string listTitle)
        {
            throw new NotImplementedException();
        }

        public List<WorkflowInstanceDataset> GetWorkflowInstances(WorkflowInstanceScope scope, string listTitle, int itemId, string workflowId)
        {
            throw new NotImplementedException();
        }

        public string StartWorkflow(WorkflowType workflowType, string workflowName, string listTitle, int itemId, Dictionary<string, object> initiationData)
        {
            throw new NotImplementedException();
        }

        public void SuspendWorkflow(string instanceId)
        {
            throw new NotImplementedException();
        }

        public void ResumeWorkflow(string instanceId)
        {
            throw new NotImplementedException();
        }

        public void TerminateWorkflow(string instanceId)
        {
            throw new NotImplementedException();
        }

        public void CancelWorkflow(string instanceId)
        {
            throw new NotImplementedException();
        }
    }
}
