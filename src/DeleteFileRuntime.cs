/*
 * Deletes one SharePoint file given by its URL. The delete runs through ThreadExecution so that
 * the activity stays responsive and can be aborted mid-call. An abort is rethrown unchanged. Other
 * errors are passed to GetException with the delete activity label and the site URL. Progress is
 * set to 30 before the delete and 90 after it.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using System;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(DeleteFileActivity))]
    public class DeleteFileRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as BelveNex.Plugins.SharePoint.Binders.SharePoint.DeleteFileBinder; 
            var fileUrl = binder.RURL;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointDeleteFile, fileUrl);
            // Resolved before the try block, so lookup failures are not reported through
            // ErrorArgs.
            var sharePointServer = base.GetSharePointServer(binder);
            base.Progress = 30;

            try
            {
                var sharePoint = base.GetISharePoint(sharePointServer);
                ThreadExecution.Execute(() =>
                {
                    sharePoint.DeleteFile(fileUrl);

                }, this);
            }
            catch (AmAbortException)
            {
                // The abort is kept separate so that GetException never receives it.
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs errorArgs = new ErrorArgs()
                {
                    Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointDeleteFile,
                    Url = sharePointServer.SiteURL,
                };
                GetException(ex, errorArgs);
            }

            base.Progress = 90;
        }
    }
}
