/*
 * Cancels a running workflow instance, identified by the binder's RInstanceID. The server comes
 * from GetSharePointServer and the client from GetISharePoint, and the cancel call runs inside
 * ThreadExecution. Aborts are rethrown, and other errors are translated by GetException.
 */
using System;
using System.Diagnostics;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(CancelWorkflowActivity))]
    public class CancelWorkflowRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            CancelWorkflowBinder binder = arg.Binder as CancelWorkflowBinder;
            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointCancelWorkflow, binder.RInstanceID);

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            try
            {
                ISharePoint sharePoint = GetISharePoint(server);
                ThreadExecution.Execute(() => sharePoint.CancelWorkflow(binder.RInstanceID), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointCancelWorkflow;
                // Putting the instance id in args.ID lets the "unknown error" and "instanceid"
                // cases in GetException name the id that was rejected.
                args.ID = binder.RInstanceID;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }

            Progress = 90;
        }
    }
}
