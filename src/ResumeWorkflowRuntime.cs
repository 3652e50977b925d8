/*
 * Resumes the SharePoint workflow instance named by the binder's RInstanceID, running the call
 * through ThreadExecution and moving progress from 30 to 90.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using r = BelveNex.Resources.Plugins.SharePoint.R;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(ResumeWorkflowActivity))]
    public class ResumeWorkflowRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as ResumeWorkflowBinder;

            Log(r.ActivityRunningSharePointResumeWorkflow, binder.RInstanceID);

            // The server is obtained outside the try so the catch can use server.SiteURL; an error
            // at this point is not wrapped in ErrorArgs.
            var server = GetSharePointServer(binder);
            Progress = 30;

            try
            {
                var sharePoint = GetISharePoint(server);
                ThreadExecution.Execute(() =>
                    {
                        sharePoint.ResumeWorkflow(binder.RInstanceID);
                    }, this);
            }
            catch (AmAbortException) { throw; }
            catch (Exception ex)
            {
                // The instance ID goes into ErrorArgs.ID rather than Title, so the error report
                // names the workflow instance and the site.
                var details = new ErrorArgs() { Activity = r.ActivityLabelSharePointResumeWorkflow, ID = binder.RInstanceID, Url = server.SiteURL };
                GetException(ex, details);
            }

            Progress = 90;
        }
    }

}
