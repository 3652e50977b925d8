/*
 * Undoes the check-out of a SharePoint file at the URL given by the binder, running the call
 * through ThreadExecution.Execute between progress marks 30 and 90 and reporting failures through
 * GetException.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using R = BelveNex.Resources.Plugins.SharePoint.R;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(UndoCheckOutActivity))]
    public class UndoCheckOutRuntime : SharePointRuntime
	{
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
		{
            #region Initialization

            // Must be an UndoCheckOutBinder; otherwise the as-cast gives null and reading RUrl
            // throws.
            UndoCheckOutBinder binder = arg.Binder as UndoCheckOutBinder;

            string fileUrl = binder.RUrl;

            Log(R.ActivityRunningSharePointUndoCheckOut, fileUrl);

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            #endregion

            #region SharePoint
            
            try
            {
                ThreadExecution.Execute(() => this.GetISharePoint(server).UndoCheckOut(fileUrl), this);
            }
            catch (AmAbortException)
            {
                // Rethrown unchanged so an abort is not reported as a failed undo.
                throw;
            }
            catch (Exception ex)
            {
                // Only the activity label and site URL are reported; the file URL is not placed in
                // ErrorArgs.
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Activity = R.ActivityLabelSharePointUndoCheckOut,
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
