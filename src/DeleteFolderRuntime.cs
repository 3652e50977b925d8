/*
 * Deletes a SharePoint folder named by the binder as a workflow step, running the delete through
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
    [ActivityRuntime(Executes = typeof(DeleteFolderActivity))]
    public class DeleteFolderRuntime : SharePointRuntime
    {
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
        {
            #region Initialization

            // Must be a DeleteFolderBinder; otherwise the as-cast gives null and reading RFolder
            // throws.
            DeleteFolderBinder binder = arg.Binder as DeleteFolderBinder;

            string folder = binder.RFolder;

            Log(R.ActivityRunningSharePointDeleteFolder, folder);

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            #endregion

            #region SharePoint

            try
            {
                // Only the folder value is passed; no library or URL accompanies it, unlike the
                // create and rename steps.
                ThreadExecution.Execute(() => this.GetISharePoint(server).DeleteFolder(folder), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // With no library in scope, the error carries just the activity label and site
                // URL.
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Activity = R.ActivityLabelSharePointDeleteFolder,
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
