using System;
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10.Filter;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        public List<RoleConstruct> GetRoles()
        {
            throw new NotImplementedException();
        }

        public void CreateRole(RoleConstruct role)
        {
            throw new NotImplementedException();
        }

        public void UpdateRole(string roleName, RoleConstruct role)
        {
            throw new NotImplementedException();
        }

        public void DeleteRole(string roleName)
        {
            throw new NotImplementedException();
        }

        public void AddPermission(PermissionConstruct permission)
        {
            throw new NotImplementedException();
        }

        public void RemovePermission(PermissionConstruct permission)
        {
            throw new NotImplementedException();
        }
    }
}
