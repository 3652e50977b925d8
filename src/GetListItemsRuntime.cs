/*
 * Reads items from a SharePoint list with a view query and stores them under the binder's dataset
 * name. An empty query falls back to a 25-row view. If no dataset comes back, an empty one with Id
 * and Title columns is stored instead, so a null result never reaches CreateDataset.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.SharePoint;
using System;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntimeAttribute(Executes = typeof(GetListItemsActivity))]
    public class GetListItemsRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            GetListItemsBinder binder = arg.Binder as GetListItemsBinder;

            String listTitle = binder.RList;
            String name = binder.RDataset;
            String query = binder.Query;

            if (string.IsNullOrEmpty(query))
            {
                // Without a query, only the first 25 rows are returned; pass a query to read more.
                query = "<View><RowLimit>25</RowLimit></View>";
            }

            Log(R.ActivityRunningSharePointGetListItems, listTitle, name);
            var server = GetSharePointServer(binder);
            Progress = 30;

            DataSet resultDataset = null;
            try
            {
                // The result reaches this method through the captured local resultDataset.
                ThreadExecution.Execute(
                    () => resultDataset = GetISharePoint(server).GetListItems(listTitle, query), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var args = new ErrorArgs();
                args.Title = listTitle;
                args.Activity = R.ActivityLabelSharePointGetListItems;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }
            Progress = 85;
            // This covers both a failed call that falls through the catch and a call that returned
            // null.
            if (resultDataset == null)
            {
                resultDataset = new DataSet("Id", "Title");
            }
            CreateDataset(name, resultDataset);
            Progress = 90;
        }
    }
}
