/*
 * Deletes a SharePoint list by title as a workflow step, running the delete through
 * ThreadExecution.Execute between progress marks 30 and 90 and reporting failures through
 * GetException.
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
    [ActivityRuntime(Executes = typeof(DeleteListActivity))]
    public class DeleteListRuntime : SharePointRuntime
    {
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
        {
            #region Initialization

            // Must be a DeleteListBinder; otherwise the as-cast gives null and reading RList
            // throws.
            DeleteListBinder binder = arg.Binder as DeleteListBinder;

            string listTitle = binder.RList;

            Log(R.ActivityRunningSharePointDeleteList, listTitle);

            // Resolved outside the try, so a failure here bypasses the ErrorArgs handling.
            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            #endregion

            #region SharePoint

            try
            {
                ThreadExecution.Execute(() => this.GetISharePoint(server).DeleteList(listTitle), this);
            }
            catch (AmAbortException)
            {
                // Rethrown unchanged so an abort is not reported as a failed list deletion.
                throw;
            }
            catch (Exception ex)
            {
                // Title carries the list title so the error names the list.
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Title = listTitle,
                    Activity = R.ActivityLabelSharePointDeleteList,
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
