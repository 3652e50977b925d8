/*
 * Creates a SharePoint user alert. It copies the binder's title, list, item and alert settings
 * into a UserAlertConstruct and passes that, with the site URL, to a new SharePointServer2013
 * through ThreadExecution.Execute. Progress is set to 30 before the call and 90 after it. An
 * AmAbortException is rethrown unchanged; any other exception is packed into ErrorArgs and handed
 * to GetException.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Server2013;
using BelveNex.Resources.Plugins.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(CreateUserAlertActivity))]
	public class CreateUserAlertRuntime : SharePointRuntime
	{
		protected override void ExecuteStep(ExecuteArgs arg)
		{
			CreateUserAlertBinder binder =
				arg.Binder as CreateUserAlertBinder;
			
			Log(R.ActivityRunningSharePointCreateUserAlert, binder.RUser, binder.RTitle);
			Progress = 30;
			
			try
			{
				ISharePointServer sharePoint =
					new SharePointServer2013();
				
				UserAlertConstruct userAlert =
					new UserAlertConstruct();
				userAlert.Title = binder.RTitle;
				userAlert.List = binder.RList;
				userAlert.ItemID = binder.ItemID;
				// The three enum settings are stored by their ToString names, so the construct
				// carries the member name as text rather than a number.
				userAlert.DeliveryChannel =
					binder.AlertType.ToString();
				userAlert.EventType =
					binder.AlertEvent.ToString();
				userAlert.AlertFrequency =
					binder.AlertFrequency.ToString();
				// RUser fills only one identity field: the login when the filter is Login, the
				// e-mail otherwise.
				if (binder.UserFilter == UserAlertFilter.Login)
					userAlert.UserLogin = binder.RUser;
				else
					userAlert.UserEmail = binder.RUser;
				
				ThreadExecution.Execute(
					() => sharePoint.CreateUserAlert(
						binder.SiteURL, userAlert), this);
			}
			catch (AmAbortException)
			{
				// This catch comes before the general one so that an abort passes through instead
				// of being reported as an activity error.
				throw;
			}
			catch (Exception ex)
			{
				ErrorArgs error = new ErrorArgs();
				error.Activity = R.ActivityLabelSharePointCreateUserAlert;
				// The error's Title gets the list name here, not the alert title.
				error.Title = binder.RList;
				error.Url = binder.SiteURL;
				GetException(ex, error);
			}
			
			Progress = 90;
		}
	}
}
