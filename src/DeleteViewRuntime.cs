/*
 * Deletes a named view from a SharePoint list as one workflow step, reporting progress 30 before
 * the call and 90 after it. Any failure other than an abort goes to GetException with the list
 * title, view name and site URL.
 */
using System;

using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using r = BelveNex.Resources.Plugins.SharePoint.R;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(DeleteViewActivity))]
    public class DeleteViewRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as DeleteViewBinder;

            Log(r.ActivityRunningSharePointDeleteView, binder.RView, binder.RList);

            // The server is resolved before the try so the catch can read server.SiteURL; an error
            // raised here does not go through GetException.
            var server = GetSharePointServer(binder);
            Progress = 30;

            try
            {
                var sharePoint = GetISharePoint(server);
                ThreadExecution.Execute(() =>
                    {
                        sharePoint.DeleteView(binder.RList, binder.RView);
                    }, this);
            }
            catch (AmAbortException) { throw; }
            catch (Exception ex)
            {
                var details = new ErrorArgs() { Activity = r.ActivityLabelSharePointDeleteView, Title = binder.RList, View = binder.RView, Url = server.SiteURL };
                GetException(ex, details);
            }

            Progress = 90;
        }
    }

}
