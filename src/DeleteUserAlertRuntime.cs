/*
 * Deletes a user alert by its ID. It hands the site URL, RID and one user identity to a new
 * SharePointServer2013 through ThreadExecution.Execute. Aborts are rethrown; other failures go to
 * GetException with the site URL. Progress is set to 30 before the call and 90 after it.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Server2013;
using BelveNex.Resources.Plugins.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(DeleteUserAlertActivity))]
	public class DeleteUserAlertRuntime : SharePointRuntime
	{
		protected override void ExecuteStep(ExecuteArgs arg)
		{
			DeleteUserAlertBinder binder =
				arg.Binder as DeleteUserAlertBinder;
			
			Log(R.ActivityRunningSharePointDeleteUserAlert, binder.RID, binder.RUser);
			Progress = 30;
			
			try
			{
				ISharePointServer sharePoint =
					new SharePointServer2013();
				// Both strings start empty and only one receives RUser. The server gets the user
				// in the login or e-mail position, chosen by UserFilter, and an empty string in
				// the other.
				string userEmail = string.Empty;
				string userLogin = string.Empty;
				if (binder.UserFilter == UserAlertFilter.Login)
					userLogin = binder.RUser;
				else
					userEmail = binder.RUser;

				ThreadExecution.Execute(
					() => sharePoint.DeleteUserAlert(
						binder.SiteURL, binder.RID,
						userLogin, userEmail), this);
			}
			catch (AmAbortException)
			{
				// This catch comes first so that the general handler below does not report an
				// abort as a failure.
				throw;
			}
			catch (Exception ex)
			{
				ErrorArgs error = new ErrorArgs();
				error.Activity = R.ActivityLabelSharePointDeleteUserAlert;
				error.Url = binder.SiteURL;
				GetException(ex, error);
			}
			
			Progress = 90;
		}
	}
}
