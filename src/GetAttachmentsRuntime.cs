/*
 * Lists the attachments of one list item and stores them as a dataset named by the binder.
 * ExecuteStep resolves the server, fetches the attachments through ThreadExecution.Execute into a
 * local list, then copies each entry's name, server-relative URL, created and modified values into
 * a row. Aborts are rethrown; other failures are handed to GetException with the activity label
 * and site address.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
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
    [ActivityRuntime(Executes = typeof(GetAttachmentsActivity))]
    public class GetAttachmentsRuntime : SharePointRuntime
    {

        #region Runtime Actions
        /// <summary>
        /// Raised when the Am.Studio executes this Activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            //get current activity binder
            GetAttachmentsBinder binder = arg.Binder as GetAttachmentsBinder;
            string listName = binder.RTitle;
            string itemId = binder.RId;
            string resultDataset = binder.RDataset;
            Log(R.ActivityRunningSharePointGetAttachments, itemId, listName, resultDataset);


            //setup the server
            ServerConstruct construct = GetSharePointServer(binder);
            Progress = 30;

            
            //get attachments
            List<AttachmentDataset> attachments = new List<AttachmentDataset>();

            try
            {
                ISharePoint sharePoint = GetISharePoint(construct);
                // The assignment in the lambda replaces the empty list with the server's result.
                ThreadExecution.Execute(() =>
                                        attachments = sharePoint.GetAttachments(listName, itemId), 
                                        this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs error = new ErrorArgs();
                error.Activity = R.ActivityLabelSharePointGetAttachments;
                error.Url = construct.SiteURL;

                GetException(ex, error);
            }

            Progress = 85;


            //build the data
            DataSet data = new DataSet(new string[] { "Name", "ServerRelativeUrl", "Created", "Modified" });

            foreach (AttachmentDataset attachment in attachments)
            {
                // Values are passed in the same order as the column names above; changing one list
                // without the other shifts every column.
                data.Rows.Add(data.CreateRow(attachment.Name, attachment.ServerRelativeUrl, attachment.Created, attachment.Modified));
            }

            CreateDataset(resultDataset, data);

            Progress = 90;
        }

        #endregion
    }
}
