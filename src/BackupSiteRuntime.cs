/*
 * Backs up a site to a file. Unlike the other activities here, it does not use GetSharePointServer
 * or a session. It creates a SharePointServer2013 directly and passes it only the binder's site
 * URL and backup path. An existing target file is rejected unless Overwrite is set. Failures other
 * than aborts are passed to GetException with the site URL.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.SharePoint.Server2013;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(BackupSiteActivity))]
    public class BackupSiteRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            BackupSiteBinder binder = arg.Binder as BackupSiteBinder;
            string siteURL = binder.RSiteURL;
            string backupFile = binder.RBackupFile;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointBackupSite, siteURL, backupFile);

            Progress = 30;

            // The existing-file check runs after Progress is already 30, so this failure is
            // reported at that progress value. When Overwrite is true, an existing file does not
            // stop the call.
            if (!binder.Overwrite && File.Exists(backupFile))
            {
                throw new ActivityException(SharePointError.ErrorFileAlreadyExist,
                    Resources.Plugins.SharePoint.R.ErrorFileAlreadyExist_f, backupFile);
            }

            try
            {
                ISharePointServer sharePoint = new SharePointServer2013();
                ThreadExecution.Execute(() => sharePoint.BackupSite(siteURL, backupFile), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointBackupSite;
                args.Url = siteURL;
                // No Title is set here, so any list-related server message falls back to the
                // raw-message form in GetException.
                GetException(ex, args);
            }

            Progress = 90;
        }
    }
}
