/*
 * Reads every view of a SharePoint list and publishes them as a named dataset. The views are
 * fetched through ThreadExecution, and each one becomes a row of an eight-column table handed to
 * CreateDataset under the name in RResultDataset.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.Types;
using r = BelveNex.Resources.Plugins.SharePoint.R;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Datasets;
using System.Collections.Generic;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(GetViewsActivity))]
    public class GetViewsRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as GetViewsBinder;
            // RResultDataset is both the name the table is published under and a value written to
            // the log line.
            var result = binder.RResultDataset;

            Log(r.ActivityRunningSharePointGetViews, binder.RList, result);

            var server = GetSharePointServer(binder);
            Progress = 30;

            // Starts empty, so if the fetch does not assign it, the loop below adds no rows and an
            // empty table is still produced.
            List<ViewDataset> viewResults = new List<ViewDataset>();

            try
            {
                var sharePoint = GetISharePoint(server);
                ThreadExecution.Execute(() =>
                    {
                        viewResults = sharePoint.GetViews(binder.RList);
                    }, this);
            }
            catch (AmAbortException) { throw; }
            catch (Exception ex)
            {
                var details = new ErrorArgs() { Activity = r.ActivityLabelSharePointGetViews, Title = binder.RList, Url = server.SiteURL };
                GetException(ex, details);
            }

            Progress = 85;

            // The column order here must match the argument order of CreateRow below; for example,
            // a view's RowLimit lands in the third column.
            var ds = new DataSet("ID,IsDefaultView,RowLimit,Scope,Title,ViewFields,ViewQuery,ViewType".Split(new char[] { ',' }));
            foreach (var row in viewResults)
            {
                ds.Rows.Add(ds.CreateRow(row.ID, row.IsDefaultView, row.RowLimit, row.Scope, row.Title,
                    row.ViewFields, row.ViewQuery, row.ViewType));
            }

            CreateDataset(result, ds);
            Progress = 90;
        }
    }

}
