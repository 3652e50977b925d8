/*
 * Checks a SharePoint file back in. It reads the source, file URL, comment and check-in type from
 * the binder, resolves the server, and runs the blocking check-in through ThreadExecution so that
 * abort and progress keep working. An abort is rethrown unchanged. Any other failure goes to
 * GetException together with the activity label and site URL. Progress is set to 30 before the
 * call and 90 after it.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using System;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(CheckInActivity))]
    public class CheckInRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            CheckInBinder binder = arg.Binder as CheckInBinder;

            var source = binder.Source;
            var fileUrl = binder.RURL;
            var comment = binder.Comment;
            // The check-in type is passed to the SharePoint call by its enum name.
            var checkinType = binder.CheckinType.ToString();

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointCheckIn1, fileUrl);
            // The server is resolved outside the try block, so failures here skip the ErrorArgs
            // handling below.
            var sharePointServer = base.GetSharePointServer(binder);
            Progress = 30;

            try
            {
                var sharePoint = base.GetISharePoint(sharePointServer);
                ThreadExecution.Execute(() =>
                {
                    sharePoint.CheckIn(source, fileUrl, comment, checkinType);

                }, this);
            }
            catch (AmAbortException)
            {
                // The abort is rethrown before the general handler so that it is not reported as a
                // SharePoint error.
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs errorArgs = new ErrorArgs()
                {
                    Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointCheckIn,
                    Url = sharePointServer.SiteURL,
                };
                GetException(ex, errorArgs);
            }

            base.Progress = 90;
        }
    }
}
