/*
 * Updates one item, identified by the binder's RID, in a SharePoint list. Field names and values
 * are evaluated and sent with the list title and id to the server's UpdateListItem, with progress
 * reported at 30 and 90.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Resources.Plugins.SharePoint;
using System;
using System.Collections.Generic;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntimeAttribute(Executes = typeof(UpdateListItemActivity))]
    public class UpdateListItemRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            UpdateListItemBinder binder = arg.Binder as UpdateListItemBinder;

            String title = binder.RList;
            // RID is passed on unchanged as a string.
            String id = binder.RID;

            Log(R.ActivityRunningSharePointUpdateListItem, id, title);
            var server = GetSharePointServer(binder);

            var cellData = new List<CellDataConstruct>();

            //Evaluate Strings
            foreach (var item in binder.DataList)
            {
                // Assigning members of the loop variable compiles only for a reference type, so
                // the evaluated values replace those stored in the binder's DataList items.
                item.Name = Evaluate(item.Name);
                item.Value = Evaluate(item.Value);

                cellData.Add(item);
            }
            Progress = 30;

            try
            {
                ThreadExecution.Execute(
                    () => GetISharePoint(server).UpdateListItem(title, id, cellData), this);
            }
            catch (AmAbortException)
            {
                // Aborts are rethrown unchanged, so GetException sees only other failures.
                throw;
            }
            catch (Exception ex)
            {
                var args = new ErrorArgs();
                args.Title = title;
                args.Activity = R.ActivityLabelSharePointUpdateListItem;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }
            Progress = 90;
        }
    }
}
