// Stand-in: a site's role definitions (permission levels), groups and site users, and the role
// assignments of sites, lists and items.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SharePointServer
{
    public partial class Web
    {
        // Replaced, not added to, when a backup is read back.
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<RoleDefinition> Roles = new[]
        {
            "Full Control|Administrator|1|Has full control.",
            "Design|WebDesigner|32|Can view, add, update, delete, approve, and customize.",
            "Edit|Editor|48|Can add, edit and delete lists; can view, add, update and delete list items and documents.",
            "Contribute|Contributor|64|Can view, add, update, and delete list items and documents.",
            "Read|Reader|128|Can view pages and list items and download documents.",
            "Limited Access|Guest|160|Can view specific lists, document libraries, list items, folders, or documents when given permissions."
        }.Select(s => s.Split('|')).Select(p => new RoleDefinition { Name = p[0], RoleType = p[1], Order = int.Parse(p[2]), Description = p[3] }).ToList();
        public List<SiteGroup> Groups = new List<SiteGroup>();
        public List<SiteUser> Users = new List<SiteUser>();
        public int NextPrincipalId = 1;
    }

    public class RoleDefinition
    {
        public string Name, Description, Permissions, RoleType = "None";
        public int Order;
    }

    /// <summary>A site group; Members are the logins of its site users.</summary>
    public class SiteGroup
    {
        public int Id;
        public string Title, Description, Owner;
        public List<string> Members = new List<string>();
    }

    public class SiteUser
    {
        public int Id;
        public string Title, LoginName, Email;
    }

    public partial class Server
    {
        partial void MapRoles()
        {
            Map("GET", @"web/roledefinitions", c => c.Web.Roles.OrderBy(r => r.Order).Select(r => new { r.Name, r.Description, r.RoleType, r.Order }));
            Map("POST", @"web/roledefinitions(/getbyname\('(?<role>(''|[^'])*)'\))?", SetRole);
            Map("DELETE", @"web/roledefinitions/getbyname\('(?<role>(''|[^'])*)'\)", c =>
            {
                var role = GetRoleDefinition(c.Web, c["role"]);
                c.Web.Roles.Remove(role);
                RenameRole(c.Web, role.Name, null);
                return null;
            });
            Map("POST", @"web(/lists/GetByTitle\('(?<list>[^']*)'\)(/items\((?<item>\d+)\))?)?/roleassignments/(?<op>add|remove)roleassignment", AssignRole);
        }

        partial void MapGroups()
        {
            const string group = @"web/sitegroups/GetById\((?<id>-?\d+)\)";
            Map("GET", @"web/sitegroups", c => c.Web.Groups.Select(g => new { g.Id, g.Title, g.Description, OwnerTitle = g.Owner }));
            Map("POST", @"web/sitegroups", c =>
            {
                var title = (string)c.Body["Title"];
                CheckNameFree(c.Web.Groups.Where(g => Alike(g.Title, title)));
                var role = GetRoleDefinition(c.Web, (string)c.Body["RoleType"]).Name;
                var created = new SiteGroup { Id = c.Web.NextPrincipalId++, Title = title, Description = (string)c.Body["Description"], Owner = EnsureSiteUser(c.Web, c.User, null, null).Title };
                c.Web.Groups.Add(created);
                c.Web.Assignments.Add(new Assignment { Principal = "group:" + created.Id, Roles = { role } });
                return new { created.Id };
            });
            Map("POST", group, c =>
            {
                var found = GetSiteGroup(c);
                var title = (string)c.Body["Title"];
                if (!string.IsNullOrWhiteSpace(title))
                {
                    CheckNameFree(c.Web.Groups.Where(g => g != found && Alike(g.Title, title)));
                    found.Title = title;
                }
                found.Description = (string)c.Body["Description"];
                return null;
            });
            Map("DELETE", group, c =>
            {
                var found = GetSiteGroup(c);
                c.Web.Groups.Remove(found);
                foreach (var scope in AssignmentScopes(c.Web))
                    scope.RemoveAll(a => a.Principal == "group:" + found.Id);
                return null;
            });
            Map("GET", group + "/users", c => GetSiteGroup(c).Members.Select(m => c.Web.Users.First(u => Alike(u.LoginName, m))));
            Map("POST", group + "/users", c =>
            {
                var found = GetSiteGroup(c);
                var user = EnsureSiteUser(c.Web, (string)c.Body["LoginName"], (string)c.Body["Title"], (string)c.Body["Email"]);
                if (!found.Members.Any(m => Alike(m, user.LoginName)))
                    found.Members.Add(user.LoginName);
                return null;
            });
            Map("DELETE", group + @"/users/GetBy(Id\((?<user>-?\d+)\)|LoginName\('(?<login>[^']*)'\))", c =>
            {
                var found = GetSiteGroup(c);
                var user = c.Web.Users.FirstOrDefault(u => c["login"] == "" ? u.Id.ToString() == c["user"] : Alike(u.LoginName, c["login"]));
                if (user == null || found.Members.RemoveAll(m => Alike(m, user.LoginName)) == 0)
                    throw new SPException("User cannot be found.", 404);
                return null;
            });
        }

        /// <summary>
        /// Gives a role to, or takes every role from, a user or group (by ID when it has one) at the
        /// site, a list or an item; a grant breaks an inheriting scope's inheritance where asked.
        /// </summary>
        private object AssignRole(Call c)
        {
            var web = c.Web;
            var list = c["list"] == "" ? null : GetList(web, c["list"]);
            var item = c["item"] == "" ? null : GetItem(list, int.Parse(c["item"]));
            var add = c["op"] == "add";
            var role = add ? GetRoleDefinition(web, (string)c.Body["RoleName"]).Name : null;
            var id = (int)c.Body["GroupId"];
            var login = (string)c.Body["LoginName"];
            var principal = id != 0 ? "group:" + GetSiteGroup(web, id).Id : add ? EnsureSiteUser(web, login, null, null).LoginName : login;
            var unique = item != null ? item.UniquePermissions : list == null || list.UniquePermissions;
            if (add && !unique && (bool)c.Body["BreakRoleInheritance"])
            {
                var inherited = item != null && list.UniquePermissions ? list.Assignments : SiteAssignments(web);
                var copy = (bool)c.Body["CopyRoleAssignments"] ? CopyOf(inherited) : new List<Assignment>();
                if (item != null)
                {
                    item.UniquePermissions = true;
                    item.Assignments = copy;
                }
                else
                {
                    list.UniquePermissions = true;
                    list.Assignments = copy;
                    if ((bool)c.Body["ClearSubscopes"])
                        foreach (var child in list.Items)
                        {
                            child.UniquePermissions = false;
                            child.Assignments = new List<Assignment>();
                        }
                }
                unique = true;
            }
            if (!unique)
                throw new SPException("This operation is not allowed on an object that inherits permissions.", 400);
            var own = item != null ? item.Assignments : list != null ? list.Assignments : web.Assignments;
            var assignment = own.FirstOrDefault(a => Alike(a.Principal, principal));
            // A removal here drops the principal's whole assignment, with every role in it, and a
            // principal with no assignment passes without error. SharePoint's removeroleassignment
            // takes away only the one role definition it is given.
            if (!add)
                own.Remove(assignment);
            else if (assignment == null)
                own.Add(new Assignment { Principal = principal, Roles = { role } });
            else
                assignment.Roles = assignment.Roles.Union(new[] { role }).ToList();
            return null;
        }

        /// <summary>Creates a role from the body, or gives the role named in the path the body's values.</summary>
        private object SetRole(Call c)
        {
            var role = c["role"] == "" ? new RoleDefinition() : GetRoleDefinition(c.Web, c["role"]);
            var name = (string)c.Body["Name"];
            CheckNameFree(c.Web.Roles.Where(r => r != role && Alike(r.Name, name)));
            if (role.Name == null)
                c.Web.Roles.Add(role);
            RenameRole(c.Web, role.Name, name);
            role.Name = name;
            role.Description = (string)c.Body["Description"];
            role.Permissions = (string)c.Body["Permissions"];
            role.Order = (int)c.Body["Order"];
            return null;
        }

        /// <summary>Renames a role in every assignment, or takes it out where the new name is null.</summary>
        private static void RenameRole(Web web, string name, string newName)
        {
            foreach (var assignment in AssignmentScopes(web).SelectMany(s => s))
                assignment.Roles = assignment.Roles.Where(r => r != name || newName != null).Select(r => r == name ? newName : r).ToList();
        }

        private static void CheckNameFree(IEnumerable<object> taken)
        {
            if (taken.Any())
                throw new SPException("The specified name is already in use.", 409);
        }

        private static RoleDefinition GetRoleDefinition(Web web, string name)
        {
            var role = web.Roles.FirstOrDefault(r => Alike(r.Name, name));
            if (role == null)
                throw new SPException("Permission level cannot be found.", 404);
            return role;
        }

        private static SiteGroup GetSiteGroup(Call c)
        {
            return GetSiteGroup(c.Web, int.Parse(c["id"]));
        }

        private static SiteGroup GetSiteGroup(Web web, int id)
        {
            var group = web.Groups.FirstOrDefault(g => g.Id == id);
            if (group == null)
                throw new SPException("Group cannot be found.", 404);
            return group;
        }

        /// <summary>The site user of a login, made on its first use.</summary>
        private static SiteUser EnsureSiteUser(Web web, string login, string title, string email)
        {
            var user = web.Users.FirstOrDefault(u => Alike(u.LoginName, login));
            // Any login at all becomes a site user here, unlike SharePoint's EnsureUser, which
            // resolves the login against its user directory and fails for a user it cannot find.
            if (user == null)
                web.Users.Add(user = new SiteUser { Id = web.NextPrincipalId++, LoginName = login, Title = string.IsNullOrEmpty(title) ? login : title, Email = email });
            return user;
        }

        /// <summary>The assignments of the site, each of its lists and each of their items.</summary>
        private static IEnumerable<List<Assignment>> AssignmentScopes(Web web)
        {
            return new[] { web.Assignments }.Concat(web.Lists.SelectMany(l => new[] { l.Assignments }.Concat(l.Items.Select(i => i.Assignments))));
        }

        private static bool Alike(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
