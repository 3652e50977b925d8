using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins.SharePoint.Constructs;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        private const string SiteGroups = "_api/web/sitegroups";

        public List<GroupConstruct> GetGroups()
        {
            return Request("GET", SiteGroups).ToObject<List<GroupConstruct>>();
        }

        public List<UserConstruct> GetUsers(int groupId)
        {
            return Request("GET", GroupPath(groupId) + "/users").ToObject<List<UserConstruct>>();
        }

        /// <summary>The new group gets the permission level named by RoleType on the site.</summary>
        public void CreateGroup(GroupConstruct group)
        {
            Request("POST", SiteGroups, group);
        }

        public void UpdateGroup(int groupId, GroupConstruct group)
        {
            Request("POST", GroupPath(groupId), group);
        }

        public void DeleteGroup(int groupId)
        {
            Request("DELETE", GroupPath(groupId));
        }

        public void AddUserToGroup(int groupId, UserConstruct user)
        {
            Request("POST", GroupPath(groupId) + "/users", user);
        }

        /// <summary>
        /// Removes the member given by Id, else by LoginName, else by the display name that the
        /// runtime carries in Email (the member with that title, removed by its ID).
        /// </summary>
        public void RemoveUserFromGroup(int groupId, UserConstruct user)
        {
            var id = user.Id;
            if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(user.LoginName))
                id = GetUsers(groupId).Where(u => u.Title == user.Email).Select(u => u.Id).FirstOrDefault() ?? "0";
            var member = string.IsNullOrEmpty(id) ? "GetByLoginName('" + Escape(user.LoginName) + "')" : "GetById(" + int.Parse(id) + ")";
            Request("DELETE", GroupPath(groupId) + "/users/" + member);
        }

        private static string GroupPath(int groupId)
        {
            return SiteGroups + "/GetById(" + groupId + ")";
        }
    }
}
