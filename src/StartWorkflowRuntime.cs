/*
 * Starts a workflow named in the binder and stores the returned instance ID in a result variable.
 * ExecuteStep collects the list title and item ID for list-item workflows. It evaluates each
 * parameter into a dictionary of typed initiation data through CreateObject. It then resolves the
 * server and starts the workflow through ThreadExecution.Execute; aborts are rethrown and other
 * errors go to GetException.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Data;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Resources.Plugins.SharePoint;


namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(StartWorkflowActivity))]
    public class StartWorkflowRuntime : SharePointRuntime
    {

        #region Runtime Actions
        /// <summary>
        /// Raised when the Am.Studio executes this Activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            
            //get current activity binder
            StartWorkflowBinder binder = arg.Binder as StartWorkflowBinder;
            Log(R.ActivityRunningSharePointStartWorkflow, binder.RWorkflowName, binder.WorkflowType);


            //get information
            string listTitle = String.Empty;
            int itemID = 0;

            // For other workflow types the title stays empty and the item ID stays 0.
            if (binder.WorkflowType == WorkflowType.ListItem)
            {
                listTitle = binder.RList;
                itemID = binder.RItemID;
            }

            Dictionary<string, Object> initiationData = new Dictionary<string, object>();

            foreach (Parameter parameter in binder.WorkflowParameters)
            {
                string name = Evaluate(parameter.Name);
                string value = Evaluate(parameter.Value);

                // Names are compared after evaluation, so when two parameters evaluate to the same
                // name only the first one's value is kept; later ones are skipped, not
                // overwritten.
                if (!initiationData.ContainsKey(name))
                {
                    // A conversion failure in CreateObject throws here, before any server is
                    // resolved and outside the try, so it bypasses GetException.
                    initiationData.Add(name, CreateObject(parameter.Type, value));
                }
            }

            ServerConstruct construct = GetSharePointServer(binder);
            Progress = 30;


            //start workflows
            string instanceID = String.Empty; //unique tracking id

            try
            {
                ISharePoint sharePoint = GetISharePoint(construct);
                ThreadExecution.Execute(() => 
                 instanceID = sharePoint.StartWorkflow(binder.WorkflowType, binder.RWorkflowName, listTitle, itemID, initiationData), 
                 this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs error = new ErrorArgs();
                error.Activity = R.ActivityLabelSharePointStartWorkflow;
                error.Title = listTitle;
                error.Workflow = binder.RWorkflowName;
                error.Url = construct.SiteURL;

                GetException(ex, error);
            }

            // instanceID stays empty if the start fails and GetException returns, and that empty
            // string is still written to the variable.
            UpdateVariable(binder.RResultVariable, instanceID);

            Progress = 90;
        }

     

        /// <summary>
        /// Converts text to a value by type name, compared without regard to case: Boolean, Integer
        /// (as Int32), String or DateTime; any other name returns null. For example Integer with 42
        /// gives the Int32 42. Text that does not parse throws from Convert.ChangeType, and a null
        /// typeName throws when Equals is called on it.
        /// </summary>
        public static Object CreateObject(string typeName, string value)
        {
            Object returnValue = null;

            if (typeName.Equals("Boolean", StringComparison.InvariantCultureIgnoreCase))
                returnValue = Convert.ChangeType(value, TypeCode.Boolean);
            else if (typeName.Equals("Integer", StringComparison.InvariantCultureIgnoreCase))
                returnValue = Convert.ChangeType(value, TypeCode.Int32);
            else if (typeName.Equals("String", StringComparison.InvariantCultureIgnoreCase))
                returnValue = Convert.ChangeType(value, TypeCode.String);
            else if (typeName.Equals("DateTime", StringComparison.InvariantCultureIgnoreCase))
                returnValue = Convert.ChangeType(value, TypeCode.DateTime);

            return returnValue;
        }
        #endregion
    }
}
