/*
 * Renames a folder in a SharePoint library as a workflow step: library, folder, new name and
 * folder URL come from the binder, and the rename runs through ThreadExecution.Execute between
 * progress marks 30 and 90.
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
    [ActivityRuntime(Executes = typeof(RenameFolderActivity))]
    public class RenameFolderRuntime : SharePointRuntime
	{
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
		{
            #region Initialization

			// Must be a RenameFolderBinder; otherwise the as-cast gives null and reading RLibrary
			// throws.
			RenameFolderBinder binder = arg.Binder as RenameFolderBinder;
			
			string libTitle = binder.RLibrary;

			string folder = binder.RFolder;
            
			string newName = binder.RNewName;
            
            // Read from URL, not an R-prefixed property like the other three values.
            string folderUrl = binder.URL;

            Log(R.ActivityRunningSharePointRenameFolder, folder, newName, libTitle);

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            #endregion

            #region SharePoint

            try
            {
                // Argument order is library, folder, new name, URL, which differs from the folder,
                // new name, library order of the log line.
                ThreadExecution.Execute(() => this.GetISharePoint(server).RenameFolder(libTitle, folder, newName, folderUrl), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Title names the library.
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Title = libTitle,
                    Activity = R.ActivityLabelSharePointRenameFolder,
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
