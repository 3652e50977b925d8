/*
 * Lists workflows of the type set in the binder and stores them as a dataset with name,
 * description, type, ID and platform columns. ExecuteStep resolves the server, picks a list title
 * only for list-item workflows, queries through ThreadExecution.Execute and copies each result
 * into a row. Aborts pass through; other failures go to GetException with the activity label, list
 * title and site address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    [ActivityRuntime(Executes = typeof(GetWorkflowsActivity))]
    public class GetWorkflowsRuntime : SharePointRuntime
    {

        #region Runtime Actions
        /// <summary>
        /// Raised when the Am.Studio executes this Activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
           
            //get current activity binder
            GetWorkflowsBinder binder = arg.Binder as GetWorkflowsBinder;
            string resultDataset = binder.RResultDataset;
            Log(R.ActivityRunningSharePointGetWorkflows, binder.WorkflowType, resultDataset);


            //setup the server
            ServerConstruct construct = GetSharePointServer(binder);

            //get information
            string listTitle = String.Empty;

            // For any other workflow type the title stays empty, and that empty string is what
            // GetWorkflows and the error details receive.
            if (binder.WorkflowType == WorkflowType.ListItem)
                listTitle = binder.RList;

            Progress = 30;


            //get list workflows
            List<WorkflowDataset> workflowResults = new List<WorkflowDataset>();

            try
            {
                ISharePoint sharePoint = GetISharePoint(construct);
                ThreadExecution.Execute(() =>
                 workflowResults = sharePoint.GetWorkflows(binder.WorkflowType, listTitle), 
                 this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs error = new ErrorArgs();
                error.Activity = R.ActivityLabelSharePointGetWorkflows;
                error.Title = listTitle;
                error.Url = construct.SiteURL;

                GetException(ex, error);
            }

            Progress = 85;


            //build the data
            DataSet data = new DataSet(new string[] { "Name", "Description", "WorkflowType", "ID", "PlatformType" });

            // Starting from an empty list means no rows, rather than a null error, when the fetch
            // fails and GetException returns.
            foreach (WorkflowDataset workflow in workflowResults)
            {
                data.Rows.Add(data.CreateRow(workflow.Name, workflow.Description, workflow.WorkflowType, workflow.ID, workflow.PlatformType));
            }

            // The dataset is written even when it has no rows.
            CreateDataset(resultDataset, data);


            Progress = 90;
        }

        #endregion
    }
}
