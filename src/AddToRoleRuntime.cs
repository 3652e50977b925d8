/*
 * Builds a PermissionConstruct from the AddToRoleBinder, logs the request, and asks the SharePoint
 * server taken from the binder to grant a role, reporting progress at 30 and 90. Aborts pass
 * through unchanged, and any other failure goes to GetException with the role, activity label and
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
	[ActivityRuntime(Executes = typeof(AddToRoleActivity))]

	public class AddToRoleRuntime : SharePointRuntime
	{
		protected override void ExecuteStep(ExecuteArgs arg)
		{
            AddToRoleBinder binder = arg.Binder as AddToRoleBinder;
            
		    var construct = new PermissionConstruct();

            // Scope defaults to Site. It becomes List when a list title is given, and Item only
            // when an item id is also given, so an item id without a list still targets the site.
            construct.AddTo = Actions.PermissionObject.Site;
            if (!string.IsNullOrWhiteSpace(binder.List))
            {
                if (!string.IsNullOrWhiteSpace(binder.ItemId))
                    construct.AddTo = Actions.PermissionObject.Item;
                else
                    construct.AddTo = Actions.PermissionObject.List;

            }

            construct.ListTitle = binder.List;
            construct.ListItemId = GetInt(binder.ItemId, 0);
            construct.RoleName = binder.RName;
            construct.LoginName = binder.Add;
            // binder.Add fills both LoginName and GroupId: "42" gives GroupId 42, while "jdoe"
            // gives GroupId 0 through GetInt's fallback.
            construct.GroupId = GetInt(binder.Add, 0);
            construct.BreakRoleInheritance = binder.CheckBreakRoleInheritance;
            construct.CopyRoleAssignments = binder.CheckCopyRoleAssignments;
            construct.ClearSubscopes = binder.CheckClearSubscopes;

            // LoginName is binder.Add itself, so the group message is logged only when Add is
            // empty; a numeric value like "42" is still logged as a user.
            if (!string.IsNullOrEmpty(construct.LoginName))
                Log(R.ActivityRunningSharePointAddToRole, construct.RoleName, "user", construct.LoginName);
            else
                Log(R.ActivityRunningSharePointAddToRole, construct.RoleName, "group with id", construct.GroupId);

            var server = GetSharePointServer(binder);

			Progress = 30;

            try
            {
                var sharePoint = GetISharePoint(server);

                ThreadExecution.Execute(() => sharePoint.AddPermission(construct), this);
            }
            catch (AmAbortException)
            {
                // Rethrown ahead of the general catch so an abort is not turned into an activity
                // error.
                throw;
            }
            catch (Exception ex)
            {
                var errArgs = new ErrorArgs
                {
                    Role = construct.RoleName,
                    Activity = R.ActivityLabelSharePointAddToRole,
                    Url = server.SiteURL
                };

                GetException(ex, errArgs);
            }

            Progress = 90;
		}
        /// <summary>
        /// Returns defValue for null, whitespace or any text int.TryParse rejects, including values
        /// outside the int range, so it never throws.
        /// </summary>
        public int GetInt(string name, int defValue)
        {
            if (string.IsNullOrWhiteSpace(name))
                return defValue;
            int result;
            if (!int.TryParse(name, out result))
                return defValue;
            return result;
        }
	}
}
