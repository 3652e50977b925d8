/*
 * Creates a list view. A ViewConstruct is filled from the binder's default flag, view title,
 * column list, query and row limit, and then passed with the list name to the client that
 * GetISharePoint returns. The call runs through ThreadExecution between Progress 30 and 90. Aborts
 * are rethrown as they are, and other exceptions are translated by GetException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(AddViewActivity))]
    public class AddViewRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            AddViewBinder binder = arg.Binder as AddViewBinder;

            Log(Resources.Plugins.SharePoint.R.ActivityRunningSharePointAddView, binder.RView, binder.RList);

            // The view is described in full before the server is resolved. The client then
            // receives one finished construct and never reads the binder.
            ViewConstruct viewConstruct = new ViewConstruct();
            viewConstruct.IsDefaultView = binder.IsDefault;
            viewConstruct.Title = binder.RView;
            viewConstruct.ViewFields = binder.RColumns;
            viewConstruct.Query = binder.Query;
            viewConstruct.RowLimit = binder.RRowLimit;

            ServerConstruct server = GetSharePointServer(binder);

            Progress = 30;

            try
            {
                ISharePoint sharePoint = GetISharePoint(server);
                ThreadExecution.Execute(() => sharePoint.AddView(binder.RList, viewConstruct), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Activity = Resources.Plugins.SharePoint.R.ActivityLabelSharePointAddView;
                // Setting Title to the list name means a list-not-found message is reported with
                // the list and site URL rather than the raw server text. It also means a
                // name-in-use message is reported as a duplicate list.
                args.Title = binder.RList;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }

            Progress = 90;
        }
    }
}
