/*
 * Reads a site's audit entries and saves them as a named dataset. ListSiteAuditLogs runs on a new
 * SharePointServer2013 through ThreadExecution.Execute, and its list replaces auditResults. Each
 * AuditConstruct becomes one row of a 14-column DataSet, which CreateDataset stores under
 * RResultDataset. Aborts are rethrown; other failures go to GetException with the site URL.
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
	[ActivityRuntime(Executes = typeof(ListAuditLogsActivity))]
	public class ListAuditLogsRuntime : SharePointRuntime
	{
		protected override void ExecuteStep(ExecuteArgs arg)
		{
			ListAuditLogsBinder binder =
				arg.Binder as ListAuditLogsBinder;
			string DStable = binder.RResultDataset;
			
			Log(R.ActivityRunningSharePointListAuditLogs, binder.RSiteURL, DStable);
			Progress = 30;
			
			// The list starts empty, so if the call fails and GetException returns, the dataset is
			// still created, with no rows.
			List<AuditConstruct> auditResults =
				new List<AuditConstruct>();
			try
			{
				ISharePointServer sharePoint =
					new SharePointServer2013();

				ThreadExecution.Execute(
					() => auditResults =
						sharePoint.ListSiteAuditLogs(
						binder.RSiteURL), this);
			}
			catch (AmAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorArgs error = new ErrorArgs();
				error.Activity =
					R.ActivityLabelSharePointListAuditLogs;
				error.Url = binder.RSiteURL;
				GetException(ex, error);
			}

			Progress = 85;
			// The column names are listed in the same order as the values passed to CreateRow
			// below. Adding or moving a column means changing both lists.
			DataSet DS = new DataSet(
				"DocumentLocation",
				"Event",
				"EventData",
				"EventName",
				"EventSource",
				"ItemId",
				"ItemType",
				"LocationType",
				"MachineIP",
				"MachineName",
				"Occurred",
				"SiteId",
				"SourceName",
				"UserId"
			);
			foreach (AuditConstruct audit in auditResults)
				DS.Rows.Add(DS.CreateRow(
					audit.DocumentLocation,
					audit.Event,
					audit.EventData,
					audit.EventName,
					audit.EventSource,
					audit.ItemId,
					audit.ItemType,
					audit.LocationType,
					audit.MachineIP,
					audit.MachineName,
					audit.Occurred,
					audit.SiteId,
					audit.SourceName,
					audit.UserId
				));

			// The dataset is created even when the server returned no entries.
			CreateDataset(DStable, DS);
			Progress = 90;
		}
	}
}
