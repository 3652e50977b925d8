/*
 * Deletes the SharePoint site at the binder's URL through the server's DeleteSite, logging the URL
 * first and reporting progress at 30 and 90.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Resources.Plugins.SharePoint;
using System;


namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntimeAttribute(Executes = typeof(DeleteSiteActivity))]
    public class DeleteSiteRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            // This step requires a DeleteSiteBinder; any other type makes the as-cast null, and
            // reading RURL then throws.
            DeleteSiteBinder binder = arg.Binder as DeleteSiteBinder;

            String siteUrl = binder.RURL;

            Log(R.ActivityRunningSharePointDeleteSite, siteUrl);

            var server = GetSharePointServer(binder);
            Progress = 30;

            try
            {
                ThreadExecution.Execute(
                    () => GetISharePoint(server).DeleteSite(siteUrl), this);

            }
            catch (AmAbortException)
            {
                // Aborts are rethrown unchanged; other failures go to GetException with the
                // activity label and the server's site URL, but no title.
                throw;
            }
            catch (Exception ex)
            {
                var args = new ErrorArgs();
                args.Activity = R.ActivityLabelSharePointDeleteSite;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }
            Progress = 90;
        }

    }
}
