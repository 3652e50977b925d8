/*
 * Builds a PermissionConstruct from the RemoveFromRoleBinder and asks the SharePoint server taken
 * from the binder to remove a permission for a user login or a group id, reporting progress at 30
 * and 90. Aborts are rethrown, and other failures go to GetException with the activity label and
 * site URL.
 */
using System;
using System.Collections.Generic;

using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint;
using BelveNex.Resources.Plugins.SharePoint;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(RemoveFromRoleActivity))]

	public class RemoveFromRoleRuntime : SharePointRuntime
	{
		protected override void ExecuteStep(ExecuteArgs arg)
		{
			AmlParam parms = arg.Parameters;
            RemoveFromRoleBinder binder = arg.Binder as RemoveFromRoleBinder;
            
		    var construct = new PermissionConstruct();

            // Uses the same scope rule as adding: Site by default, List with a list title, and
            // Item with both a list title and an item id.
            construct.AddTo = Actions.PermissionObject.Site;
            if (!string.IsNullOrWhiteSpace(binder.List))
            {
                if (!string.IsNullOrWhiteSpace(binder.ItemId))
                    construct.AddTo = Actions.PermissionObject.Item;
                else
                    construct.AddTo = Actions.PermissionObject.List;

            }

            construct.ListTitle = binder.List;
            // Convert.ToInt32 throws FormatException on text like "abc", unlike GetInt in the add
            // runtime. This runs before the try block, so such a failure bypasses GetException.
            if (!string.IsNullOrWhiteSpace(binder.ItemId))
                construct.ListItemId = Convert.ToInt32(binder.ItemId);
            else
                construct.ListItemId = 0;
            construct.LoginName = binder.RLogin;

            // The group id comes from its own Id field, independent of RLogin, and a blank value
            // gives 0.
            if (!string.IsNullOrWhiteSpace(binder.Id))
                construct.GroupId = Convert.ToInt32(binder.Id);
            else
                construct.GroupId = 0;

            // The group branch logs the raw "ID" parameter from arg.Parameters, not the parsed
            // GroupId.
            if (!string.IsNullOrEmpty(construct.LoginName))
                Log(R.ActivityRunningSharePointRemoveFromRole, "user", construct.LoginName);
            else
                Log(R.ActivityRunningSharePointRemoveFromRole, "group with id", parms.GetString("ID"));

            var server = GetSharePointServer(binder);

			Progress = 30;

            try
            {
                var sharePoint = GetISharePoint(server);

                ThreadExecution.Execute(() => sharePoint.RemovePermission(construct), this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var errArgs = new ErrorArgs
                {
                    Activity = R.ActivityLabelSharePointRemoveFromRole,
                    Url = server.SiteURL
                };

                GetException(ex, errArgs);
            }

            Progress = 90;
		}
	}
}
