/*
 * Adds one item to a SharePoint list. The binder's field names and values are evaluated and
 * gathered into a list, which goes to the server's AddListItem together with the list title;
 * progress is reported at 30 and then 90.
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
    [ActivityRuntimeAttribute(Executes = typeof(AddListItemActivity))]
    public class AddListItemRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            // The as-cast yields null for any other binder type, and reading RList on the next
            // line then throws.
            AddListItemBinder binder = arg.Binder as AddListItemBinder;

            String title = binder.RList;

            Log(R.ActivityRunningSharePointAddListItem, title);
            var server = GetSharePointServer(binder);

            var cellData = new List<CellDataConstruct>();

            //Evaluate Strings
            foreach (var item in binder.DataList)
            {
                // Assigning members of the loop variable compiles only for a reference type, so
                // the evaluated strings are written back into the binder's own DataList items.
                item.Name = Evaluate(item.Name);
                item.Value = Evaluate(item.Value);

                cellData.Add(item);
            }
            Progress = 30;

            try
            {
                ThreadExecution.Execute(
                    () => GetISharePoint(server).AddListItem(title, cellData), this);
            }
            catch (AmAbortException)
            {
                // Aborts are rethrown unchanged so they are not handed to GetException like other
                // failures.
                throw;
            }
            catch (Exception ex)
            {
                var args = new ErrorArgs();
                args.Title = title;
                args.Activity = R.ActivityLabelSharePointAddListItem;
                args.Url = server.SiteURL;

                GetException(ex, args);
            }
            Progress = 90;
        }
    }
}
