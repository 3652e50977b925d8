/*
 * Restores a site from a local backup file. It checks that the file exists, then calls RestoreSite
 * on a new SharePointServer2013 through ThreadExecution.Execute. The call receives the source site
 * URL, the restore URL, the backup path, the content database and the overwrite flag. Aborts are
 * rethrown; other failures go to GetException with the site URL.
 */
using System;
using System.IO;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Server2013;
using BelveNex.Resources.Plugins.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(RestoreSiteActivity))]
	public class RestoreSiteRuntime : SharePointRuntime
	{
		protected override void ExecuteStep(ExecuteArgs arg)
		{
			RestoreSiteBinder binder =
				arg.Binder as RestoreSiteBinder;

			Log(R.ActivityRunningSharePointRestoreSite, binder.RRestoreURL, binder.RBackupFile);
			Progress = 30;
			
			// The backup is checked before any server object is made and outside the try. A
			// missing file therefore raises FileNotExist directly, without the GetException
			// wrapping.
			if (!File.Exists(binder.RBackupFile))
				throw new ActivityException(
					SharePointError.FileNotExist,
					R.ErrorFileNotExist_f, binder.RBackupFile);

			try
			{
				ISharePointServer sharePoint =
					new SharePointServer2013();

				ThreadExecution.Execute(
					() => sharePoint.RestoreSite(
						binder.SiteURL, binder.RRestoreURL,
						binder.RBackupFile, binder.ContentDatabase,
						binder.Overwrite), this);
			}
			catch (AmAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorArgs error = new ErrorArgs();
				error.Activity =
					R.ActivityLabelSharePointRestoreSite;
				error.Url = binder.SiteURL;
				GetException(ex, error);
			}
			
			// Progress is set to 90 after the try, both on success and when GetException returns.
			Progress = 90;
		}
	}
}
