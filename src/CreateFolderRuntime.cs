/*
 * Creates a folder in a SharePoint library as a workflow step: library title, folder name and URL
 * come from the binder, and the create call runs through ThreadExecution.Execute between progress
 * marks 30 and 90.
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
    [ActivityRuntime(Executes = typeof(CreateFolderActivity))]
    public class CreateFolderRuntime : SharePointRuntime
    {
        #region Methods (2) 

        // Protected Methods (1) 

        protected override void ExecuteStep(ExecuteArgs arg)
        {
            #region Initialization

            // Must be a CreateFolderBinder; otherwise the as-cast gives null and reading RLibrary
            // throws.
            CreateFolderBinder binder = arg.Binder as CreateFolderBinder;

            string libTitle = binder.RLibrary;
            string folder = binder.RFolder;
            string url = binder.URL;

            Log(R.ActivityRunningSharePointCreateFolder, folder, libTitle);

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            #endregion

            #region SharePoint

            try
            {
                // Argument order is library title, URL, then folder name, which differs from the
                // folder-then-library order used in the log line above.
                ThreadExecution.Execute(() => this.GetISharePoint(server).CreateFolder(libTitle, url, folder), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Title carries the library title so the reported error names the library the
                // folder was meant for.
                ErrorArgs errorArgs = new ErrorArgs
                {
                    Title = libTitle,
                    Activity = R.ActivityLabelSharePointCreateFolder,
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
