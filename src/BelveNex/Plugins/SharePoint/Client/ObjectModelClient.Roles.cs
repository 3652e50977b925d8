/*
 * Manages the site's role definitions and the role assignments on the site, a list or a list item
 * through REST paths of the web. Role definitions are found by name through RolePath.
 * AddPermission and RemovePermission share AssignmentsPath, which picks the scope from the
 * construct and ends in a slash, so each action name is appended directly.
 */
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        public List<RoleConstruct> GetRoles()
        {
            return Request("GET", "_api/web/roledefinitions").ToObject<List<RoleConstruct>>();
        }

        public void CreateRole(RoleConstruct role)
        {
            Request("POST", "_api/web/roledefinitions", role);
        }

        /// <summary>The role found by its current name takes the construct's values; a blank new name keeps the current one.</summary>
        public void UpdateRole(string roleName, RoleConstruct role)
        {
            // Only Name, Description, Permissions and Order are sent, so RoleType plays no part in
            // an update; a blank or whitespace Name falls back to roleName.
            Request("POST", RolePath(roleName), new { Name = string.IsNullOrWhiteSpace(role.Name) ? roleName : role.Name, role.Description, role.Permissions, role.Order });
        }

        public void DeleteRole(string roleName)
        {
            Request("DELETE", RolePath(roleName));
        }

        private static string RolePath(string roleName)
        {
            return "_api/web/roledefinitions/getbyname('" + Escape(roleName) + "')";
        }

        public void AddPermission(PermissionConstruct permission)
        {
            Request("POST", AssignmentsPath(permission) + "addroleassignment", permission);
        }

        public void RemovePermission(PermissionConstruct permission)
        {
            Request("POST", AssignmentsPath(permission) + "removeroleassignment", permission);
        }

        /// <summary>The role assignments of the site, the list or the list item that the construct names.</summary>
        private static string AssignmentsPath(PermissionConstruct permission)
        {
            // Example: AddTo Item, ListTitle Docs and ListItemId 4 give
            // "_api/web/lists/GetByTitle('Docs')/items(4)/roleassignments/"; ListTitle is read for
            // every scope but Site.
            var path = permission.AddTo == PermissionObject.Site ? "_api/web" : ListPath(permission.ListTitle);
            if (permission.AddTo == PermissionObject.Item)
                path += "/items(" + permission.ListItemId + ")";
            return path + "/roleassignments/";
        }
    }
}
