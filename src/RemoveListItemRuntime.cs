/*
 * Removes items from a SharePoint list. The list title, the binder's Id string and a view query go
 * to the server's RemoveListItem, with an empty query replaced by a view that has no row limit.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Resources.Plugins.SharePoint;
using System;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntimeAttribute(Executes = typeof(RemoveListItemActivity))]
    public class RemoveListItemRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            // This step requires a RemoveListItemBinder; any other type makes the as-cast null,
            // and reading RList then throws.
            RemoveListItemBinder binder = arg.Binder as RemoveListItemBinder;

            String listTitle = binder.RList;
            // The ids are passed on as one unparsed string.
            String listIds = binder.Id;
            String query = binder.Query;

            // With no query, a view with no row limit is used, so that every id can be found.
            if (String.IsNullOrEmpty(query))
            {
                query = "<View></View>";
            }

            Log(R.ActivityRunningSharePointRemoveListItem, listTitle);
            var server = GetSharePointServer(binder);
            Progress = 30;

            try
            {
                ThreadExecution.Execute(
                    () => GetISharePoint(server).RemoveListItem(listTitle, listIds, query), this);
            }
            catch (AmAbortException)
            {
                // Aborts are rethrown unchanged; any other failure goes to GetException together
                // with the list title, the activity label and the site URL.
                throw;
            }
            catch (Exception ex)
            {
                var args = new ErrorArgs();
                args.Title = listTitle;
                args.Activity = R.ActivityLabelSharePointRemoveListItem;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }
            Progress = 90;
        }
    }
}
