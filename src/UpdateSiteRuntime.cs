/*
 * Updates a SharePoint site's title and description. A SiteConstruct holding the binder's URL,
 * Title and Description is sent to the server's UpdateSite, with progress reported at 30 and 90
 * and no output dataset.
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
    [ActivityRuntimeAttribute(Executes = typeof(UpdateSiteActivity))]
    public class UpdateSiteRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            UpdateSiteBinder binder = arg.Binder as UpdateSiteBinder;

            // The title is read from binder.Title, not from an R-prefixed member as in the other
            // site steps.
            string title = binder.Title;
            string description = binder.Description;
            string rurl = binder.RURL;

            Log(R.ActivityRunningSharePointUpdateSite, rurl);
            var server = GetSharePointServer(binder);

            //create construct.
            var spSite = new SiteConstruct();
            // Only Url, Title and Description are set; the other construct members keep their
            // defaults.
            spSite.Url = rurl;
            spSite.Title = title;
            spSite.Description = description;

            Progress = 30;

            try
            {
                ThreadExecution.Execute(
                    () => GetISharePoint(server).UpdateSite(spSite), this);

            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // ErrorArgs carries no Title here; only the activity label and site URL are
                // passed.
                var args = new ErrorArgs();
                args.Activity = R.ActivityLabelSharePointUpdateSite;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }
            Progress = 90;
        }
    }
}
