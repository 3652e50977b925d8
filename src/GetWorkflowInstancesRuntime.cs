/*
 * Fetches workflow instances at the scope chosen in the binder and writes them to a dataset with
 * name, status, creation time, ID and last update. ExecuteStep turns the scope into the three
 * filter values GetWorkflowInstances takes. These are list title and item ID for a list item, a
 * workflow ID for a specific instance, and blanks otherwise. The query runs through
 * ThreadExecution.Execute; aborts are rethrown and other errors go to GetException.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Resources.Plugins.SharePoint;


namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(GetWorkflowInstancesActivity))]
    public class GetWorkflowInstancesRuntime : SharePointRuntime
    {

        #region Runtime Actions
        /// <summary>
        /// Raised when the Am.Studio executes this Activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
           
            //get current activity binder
            GetWorkflowInstancesBinder binder = arg.Binder as GetWorkflowInstancesBinder;
            string resultDataset = binder.RResultDataset;
            Log(R.ActivityRunningSharePointGetWorkflowInstances, binder.Scope, resultDataset);


            //get information
            string listTitle = String.Empty;
            int itemID = 0;
            string workflowID = String.Empty;

            // Only one branch fills values; for Specific the list title stays empty and the item
            // ID stays 0, and for ListItem the workflow ID stays empty.
            if (binder.Scope == WorkflowInstanceScope.ListItem)
            {
                listTitle = binder.RListTitle;
                itemID = binder.RItemID;
            }
            else if (binder.Scope == WorkflowInstanceScope.Specific)
            {
                workflowID = binder.RWorkflowID;
            }

            ServerConstruct construct = GetSharePointServer(binder);
            Progress = 30;


            //get workflow instances
            List<WorkflowInstanceDataset> workflowResults = new List<WorkflowInstanceDataset>();

            try
            {
                ISharePoint sharePoint = GetISharePoint(construct);
                ThreadExecution.Execute(() =>
                 workflowResults = sharePoint.GetWorkflowInstances(binder.Scope, listTitle, itemID, workflowID),
                 this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs error = new ErrorArgs();
                error.Activity = R.ActivityLabelSharePointGetWorkflowInstances;
                error.Title = listTitle;
                error.Url = construct.SiteURL;
                // Title and ID carry whatever the scope set, so for other scopes both are empty in
                // the error.
                error.ID = workflowID;

                GetException(ex, error);
            }

            Progress = 85;


            //build the data
            DataSet data = new DataSet(new string[] { "WorkflowName", "Status", "InstanceCreated", "ID", "LastUpdated" });

            // workflowResults starts empty, so this loop adds no rows if the fetch fails and
            // GetException returns.
            foreach (WorkflowInstanceDataset instance in workflowResults)
            {
                data.Rows.Add(data.CreateRow(instance.WorkflowName, instance.Status, instance.InstanceCreated, instance.ID, instance.LastUpdated));
            }
            
            CreateDataset(resultDataset, data);


            Progress = 90;
        }

        #endregion
    }
}
