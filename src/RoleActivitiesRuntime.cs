/*
 * Runs the SharePoint role activities that create, update and delete a role, using the same
 * pattern as the group runtimes. Each one casts the binder, logs, resolves the server with
 * GetSharePointServer and fills a RoleConstruct where needed, then calls ISharePoint inside
 * ThreadExecution.Execute. AmAbortException is rethrown unchanged, and any other failure goes to
 * GetException with an ErrorArgs naming the role, the activity label and the site URL. Roles are
 * addressed by name, so no id conversion happens inside the delegates.
 */
using System;
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    [ActivityRuntime(Executes = typeof(CreateRoleActivity))]
    public class CreateRoleRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as CreateRoleBinder;
            string name = binder.RName;
            string permission = binder.RPermission;
            string description = binder.Description;
            // Converted before the try: a null Order gives 0, but an empty or non-numeric one
            // makes Convert.ToInt32 throw here, outside the catch that calls GetException.
            int order = Convert.ToInt32(binder.Order);

            Log(R.ActivityRunningSharePointCreateRole, name, permission);

            ServerConstruct server = GetSharePointServer(binder);
            Progress = 30;

            RoleConstruct role = new RoleConstruct();
            role.Name = name;
            role.Description = description;
            // Permissions takes the binder's RPermission text unchanged.
            role.Permissions = permission;
            role.Order = order;

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        sharePoint.CreateRole(role);
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Role = name;
                args.Activity = R.ActivityLabelSharePointCreateRole;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 90;
        }
    }

    /// <summary>
    /// Deletes the role whose name is in RName; the name is passed to DeleteRole as is.
    /// </summary>
    [ActivityRuntime(Executes = typeof(DeleteRoleActivity))]
    public class DeleteRoleRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as DeleteRoleBinder;
            string roleName = binder.RName;

            Log(R.ActivityRunningSharePointDeleteRole, roleName);

            ServerConstruct server = GetSharePointServer(binder);
            Progress = 30;

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        sharePoint.DeleteRole(roleName);
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Role = roleName;
                args.Activity = R.ActivityLabelSharePointDeleteRole;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 90;
        }

    }

    [ActivityRuntime(Executes = typeof(UpdateRoleActivity))]
    public class UpdateRoleRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as UpdateRoleBinder;
            string roleName = binder.RName;
            string newName = binder.NewName;
            // Permission is turned into text with ToString here, where CreateRoleRuntime reads a
            // string property instead.
            string permission = binder.Permission.ToString();
            string description = binder.Description;
            int order = 0;
            // A null, empty or whitespace Order leaves order at 0 instead of letting
            // Convert.ToInt32 throw; "3" becomes 3.
            if (!string.IsNullOrWhiteSpace(binder.Order))
                order = Convert.ToInt32(binder.Order);

            Log(R.ActivityRunningSharePointUpdateRole, roleName);

            ServerConstruct server = GetSharePointServer(binder);
            Progress = 30;

            // The construct carries the new name, while roleName, the current name, goes
            // separately to UpdateRole to pick the role. For example, renaming Editors to
            // Reviewers sends Editors plus a construct named Reviewers.
            RoleConstruct role = new RoleConstruct();
            role.Name = newName;
            role.Description = description;
            role.Permissions = permission;
            role.Order = order;

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        sharePoint.UpdateRole(roleName, role);
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                // A failure is tagged with the current role name, not NewName.
                args.Role = roleName;
                args.Activity = R.ActivityLabelSharePointUpdateRole;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 90;
        }
    }
}
