/*
 * Saves one attachment of a list item to a local file path taken from the binder. ExecuteStep
 * first refuses to run when the target file exists and overwriting is off. It then resolves the
 * server and runs the download through ThreadExecution.Execute. An abort is rethrown as is; any
 * other failure goes to GetException with the activity label and site address.
 */
using System;
using System.IO;
using BelveNex.Plugins;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Resources.Plugins.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(DownloadAttachmentActivity))]
    public class DownloadAttachmentRuntime : SharePointRuntime
    {

        #region Runtime Actions
        /// <summary>
        /// Raised when the Am.Studio executes this Activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            //get current activity binder
            DownloadAttachmentBinder binder = arg.Binder as DownloadAttachmentBinder;
            string listName = binder.RTitle;
            string itemId = binder.RId;
            string attachment = binder.RAttachment;
            string destFile = binder.RDestination;
            bool overwrite = binder.IsOverwrite;
            Log(R.ActivityRunningSharePointDownloadAttachment, attachment, destFile, itemId, listName);


            //handle overwriting a file mgmt
            if (!overwrite && File.Exists(destFile))
            {
                // Thrown outside the try, so this error does not pass through GetException.
                throw new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist_f, destFile);
            }
            

            //setup the server
            ServerConstruct construct = GetSharePointServer(binder);
            Progress = 30;


            //download the attachment
            try
            {
                ISharePoint sharePoint = GetISharePoint(construct);
                // The destination path is passed first, ahead of the attachment, list and item
                // that name the source.
                ThreadExecution.Execute(() => 
                                        sharePoint.DownloadAttachment(destFile, attachment, listName, itemId), 
                                this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs error = new ErrorArgs();
                error.Activity = R.ActivityLabelSharePointDownloadAttachment;
                error.Url = construct.SiteURL;

                GetException(ex, error);
            }

            Progress = 90;
        }

        #endregion
    }
}
