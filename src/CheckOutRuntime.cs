/*
 * Checks out a SharePoint file given by its URL. The blocking call runs through ThreadExecution,
 * so messages are pumped and aborts are honoured while it waits. Aborts pass straight through.
 * Other exceptions are handed to GetException along with the check-out activity label and the site
 * URL. Progress moves from 30 to 90 around the call.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using System;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(CheckOutActivity))]
    public class CheckOutRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            CheckOutBinder binder = arg.Binder as CheckOutBinder;

            var fileUrl = binder.RURL;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointCheckOut, fileUrl);
            // Server resolution happens before the try block, so its failures are not wrapped with
            // ErrorArgs.
            var sharePointServer = base.GetSharePointServer(binder);

            Progress = 30;
            try
            {
                var sharePoint = base.GetISharePoint(sharePointServer);
                ThreadExecution.Execute(() =>
                {
                    sharePoint.CheckOut(fileUrl);

                }, this);
            }
            catch (AmAbortException)
            {
                // The abort must bypass the general catch below, otherwise it would be treated as
                // a failed check-out.
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs errorArgs = new ErrorArgs()
                {
                    Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointCheckOut,
                    Url = sharePointServer.SiteURL,
                };
                GetException(ex, errorArgs);
            }
            base.Progress = 90;
        }
    }
}
