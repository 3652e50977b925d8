/*
 * Copies one SharePoint file to a destination URL as a workflow step: source, destination and
 * overwrite flag come from the binder, the copy runs through ThreadExecution.Execute, and progress
 * moves from 30 to 90.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.Types;
using R = BelveNex.Resources.Plugins.SharePoint.R;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(CopyFileActivity))]
    public class CopyFileRuntime : SharePointRuntime
	{
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
		{
            #region Initialization

            // Must be a CopyFileBinder; any other type makes the as-cast null and the next line
            // throw.
            CopyFileBinder binder = arg.Binder as CopyFileBinder;

            string fileUrl = binder.RURL;

            string destUrl = binder.RDestination;

            var overwrite = binder.EnableOverwrite;

            Log(R.ActivityRunningSharePointCopyFile, fileUrl, destUrl);

            // Resolved outside the try, so a failure here bypasses the ErrorArgs handling.
            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            #endregion

            #region SharePoint

            try
            {
                ThreadExecution.Execute(() => this.GetISharePoint(server).Copy(fileUrl, destUrl, overwrite), this);
            }
            catch (AmAbortException)
            {
                // Rethrown unchanged so the general handler below never reports an abort as an
                // activity error.
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Activity = R.ActivityLabelSharePointCopyFile,
                    Url = server.SiteURL
                };

                GetException(ex, errorArgs);
            }

            Progress = 90;

            #endregion
		}

        #endregion

    }
}
