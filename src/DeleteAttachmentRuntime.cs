/*
 * Deletes one named attachment from an item in a list on the server the binder points to.
 * ExecuteStep reads the list, item and attachment names from the binder, logs them, resolves the
 * server, and hands the delete to ThreadExecution.Execute. An abort passes straight through, while
 * any other failure is given to GetException with the activity label and site address.
 */
using System;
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
    [ActivityRuntime(Executes = typeof(DeleteAttachmentActivity))]
    public class DeleteAttachmentRuntime : SharePointRuntime
    {

        #region Runtime Actions
        /// <summary>
        /// Raised when the Am.Studio executes this Activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            //get current activity binder
            DeleteAttachmentBinder binder = arg.Binder as DeleteAttachmentBinder;
            string listName = binder.RTitle;
            string itemId = binder.RId;
            string attachment = binder.RAttachment;
            Log(R.ActivityRunningSharePointDeleteAttachment, attachment, itemId, listName);


            //setup the server
            ServerConstruct construct = GetSharePointServer(binder);
            Progress = 30;


            //delete the attachment
            try
            {
                // The client is created inside the try, so a failure to build it is reported
                // through the same error path as a failed delete.
                ISharePoint sharePoint = GetISharePoint(construct);
                ThreadExecution.Execute(() =>
                sharePoint.DeleteAttachment(attachment, listName, itemId),
                this);
            }
            catch (AmAbortException)
            {
                // A bare throw keeps the original stack, and this catch must come before the
                // general one or the abort would be handled as an ordinary error.
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs error = new ErrorArgs();
                error.Activity = R.ActivityLabelSharePointDeleteAttachment;
                error.Url = construct.SiteURL;

                GetException(ex, error);
            }

            Progress = 90;
        }

        #endregion
    }
}
