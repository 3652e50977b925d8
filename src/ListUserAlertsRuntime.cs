/*
 * Lists the alerts of one user and stores them as a named dataset. RUser is passed as a login or
 * an e-mail depending on UserFilter. ListUserAlerts runs on a new SharePointServer2013 through
 * ThreadExecution.Execute, and its result replaces alertResults. Each UserAlertDatasetConstruct
 * becomes one row, and CreateDataset saves the rows under RResultDataset. Aborts are rethrown;
 * other failures go to GetException with the site URL.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Server2013;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(ListUserAlertsActivity))]
	public class ListUserAlertsRuntime : SharePointRuntime
	{
		protected override void ExecuteStep(ExecuteArgs arg)
		{
			ListUserAlertsBinder binder =
				arg.Binder as ListUserAlertsBinder;
			string DStable = binder.RResultDataset;
			
			Log(R.ActivityRunningSharePointListUserAlerts, binder.RUser, DStable);
			Progress = 30;
			
			// Starting with an empty list means a failed call that GetException lets through still
			// produces a dataset with no rows.
			List<UserAlertDatasetConstruct> alertResults =
				new List<UserAlertDatasetConstruct>();
			try
			{
				ISharePointServer sharePoint =
					new SharePointServer2013();
				string userEmail = string.Empty;
				string userLogin = string.Empty;
				// Only one of userLogin and userEmail receives RUser; the other stays an empty
				// string.
				if (binder.UserFilter == UserAlertFilter.Login)
					userLogin = binder.RUser;
				else
					userEmail = binder.RUser;

				// The lambda replaces alertResults, so the result is read only after Execute
				// returns.
				ThreadExecution.Execute(
					() => alertResults = sharePoint.ListUserAlerts(
						binder.SiteURL, userLogin, userEmail), this);
			}
			catch (AmAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorArgs error = new ErrorArgs();
				error.Activity =
					R.ActivityLabelSharePointListUserAlerts;
				error.Url = binder.SiteURL;
				GetException(ex, error);
			}

			// Columns are taken from the UserAlertDatasetConstruct type rather than named one by
			// one as in the audit-log runtime.
			DataSet DS = new DataSet(
				typeof(UserAlertDatasetConstruct)
			);

			foreach (UserAlertDatasetConstruct alert in alertResults)			
				DS.Rows.Add(DS.CreateRow(

					alert.AlertFrequency,
					alert.AlertType,
					alert.AlwaysNotify,
					alert.DeliveryChannels,
					alert.EventType,
					alert.Filter,
					alert.ID,
					alert.Item,
					alert.ItemID,
					alert.List,
					alert.ListID,
					alert.Status,
					alert.Title,
					alert.User
				));

			// Progress goes straight from 30 to 90 here, with no step at 85.
			CreateDataset(DStable, DS);
			Progress = 90;
		}
	}
}
