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
        public List<GroupConstruct> GetGroups()
        {
            throw new NotImplementedException();
        }

        public List<UserConstruct> GetUsers(int groupId)
        {
            throw new NotImplementedException();
        }

        public void CreateGroup(GroupConstruct group)
        {
            throw new NotImplementedException();
        }

        public void UpdateGroup(int groupId, GroupConstruct group)
        {
            throw new NotImplementedException();
        }

        public void DeleteGroup(int groupId)
        {
            throw new NotImplementedException();
        }

        public void AddUserToGroup(int groupId, UserConstruct user)
        {
            throw new NotImplementedException();
        }

        public void RemoveUserFromGroup(int groupId, UserConstruct user)
        {
            throw new NotImplementedException();
        }
    }
}
