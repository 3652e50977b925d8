/*
 * Runs the add-attachment activity. It reads the list title, item id and local file path from the
 * binder, logs them, and stops early if the file is not on the local disk. It then resolves the
 * server settings through the base class, builds a client and runs the upload inside
 * ThreadExecution, setting Progress to 30 before the call and 90 after it. An AmAbortException is
 * rethrown unchanged. Any other failure goes to GetException, tagged with the activity label and
 * site URL.
 */
using System;
using System.Diagnostics;
using System.IO;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(AddAttachmentActivity))]
    public class AddAttachmentRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            AddAttachmentBinder binder = arg.Binder as AddAttachmentBinder;
            string listName = binder.RTitle;
            string itemId = binder.RId;
            string attachment = binder.RAttachment;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointAddAttachment, attachment, itemId, listName);
            
            // The file check comes before any server lookup, so a missing local file fails with
            // ErrorFileNotExist and no connection is attempted.
            if (!File.Exists(attachment))
            {
                throw new ActivityException(SharePointError.ErrorFileNotExist,
                    Resources.Plugins.SharePoint.R.ErrorFileNotExist_f, attachment);
            }

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            try
            {
                ISharePoint sharePoint = GetISharePoint(server);
                ThreadExecution.Execute(() => sharePoint.AddAttachment(attachment, listName, itemId, true), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointAddAttachment;
                args.Url = server.SiteURL;
                // GetException throws on every path, so the Progress = 90 line below is reached
                // only when the upload succeeded.
                GetException(ex, args);
            }

            Progress = 90;
        }
    }
}
