/*
 * Changes an existing view of a SharePoint list. The binder's settings are copied into an
 * UpdateViewConstruct, which is sent through ThreadExecution along with the list and the current
 * view name, while progress goes from 30 to 90.
 */
using System;

using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using r = BelveNex.Resources.Plugins.SharePoint.R;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(UpdateViewActivity))]
    public class UpdateViewRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as UpdateViewBinder;

            Log(r.ActivityRunningSharePointUpdateView, binder.RView, binder.RList);

            // The construct is filled before connecting. RView names the view to find, and NewView
            // becomes that view's title.
            var viewConstruct = new UpdateViewConstruct();
            viewConstruct.IsDefaultView = binder.IsDefault;
            viewConstruct.Title = binder.NewView;
            viewConstruct.ViewFields = binder.Columns;
            viewConstruct.Query = binder.Query;
            viewConstruct.RowLimit = binder.RRowLimit;

            var server = GetSharePointServer(binder);
            Progress = 30;

            try
            {
                var sharePoint = GetISharePoint(server);
                ThreadExecution.Execute(() =>
                    {
                        sharePoint.UpdateView(binder.RList, binder.RView, viewConstruct);
                    }, this);
            }
            catch (AmAbortException) { throw; }
            catch (Exception ex)
            {
                // Errors report the old view name from RView together with the list and the site
                // URL.
                var details = new ErrorArgs() { Activity = r.ActivityLabelSharePointUpdateView, Title = binder.RList, View = binder.RView, Url = server.SiteURL };
                GetException(ex, details);
            }

            Progress = 90;
        }
    }

}
