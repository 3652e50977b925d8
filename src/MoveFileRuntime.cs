/*
 * Moves a SharePoint file to a destination URL as a workflow step, with the move mode taken from
 * the binder; the call runs through ThreadExecution.Execute between progress marks 30 and 90.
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
    [ActivityRuntime(Executes = typeof(MoveFileActivity))]
    public class MoveFileRuntime : SharePointRuntime
	{
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
		{
            #region Initialization

            MoveFileBinder binder = arg.Binder as MoveFileBinder;

            string fileUrl = binder.RURL;
            string destUrl = binder.RDestination;
            // MoveOperation is passed as its ToString text rather than as its own type.
            string moveOptions = binder.MoveOperation.ToString();

            Log(R.ActivityRunningSharePointMoveFile, fileUrl, destUrl);

            // Resolved outside the try, so a failure here bypasses the ErrorArgs handling.
            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            #endregion

            #region SharePoint

            try
            {
                ThreadExecution.Execute(() => this.GetISharePoint(server).Move(fileUrl, destUrl, moveOptions), this);
            }
            catch (AmAbortException)
            {
                // Rethrown unchanged so an abort is not reported as a failed move.
                throw;
            }
            catch (Exception ex)
            {
                // No Title is set; the error carries the activity label and site URL only.
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Activity = R.ActivityLabelSharePointMoveFile,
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
