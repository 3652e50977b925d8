/*
 * Tests role definitions and role assignments on the root web and on a list and its items. Role
 * finds a definition by name, RolesOf returns the roles of one principal in any assignment list,
 * and NewList adds an empty generic list. Users are named by login and groups by "group:" plus
 * their id. Steps run with the fixture's root connection, and tests check the model objects the
 * server keeps. Names carry a "Roles"/"roles-" prefix because the root web is shared with other
 * classes.
 */
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using SharePointServer;
using Xunit;

namespace Tests
{
    [Collection("SharePoint")]
    public class RolesTests
    {
        private readonly SharePointFixture sp;

        public RolesTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        /// <summary>
        /// Reads the root web again on every use.
        /// </summary>
        private Web Web => sp.Server.Root;

        private RoleDefinition Role(string name)
        {
            // Returns null when the name is missing, which is how a deleted role is detected.
            return Web.Roles.SingleOrDefault(r => r.Name == name);
        }

        private static List<string> RolesOf(List<Assignment> scope, string principal)
        {
            // Single throws unless the principal has exactly one assignment in that scope, so
            // every use also checks there is no duplicate.
            return scope.Single(a => a.Principal == principal).Roles;
        }

        private SpList NewList(string title)
        {
            var list = sp.Server.NewList(Web, title, "", "GenericList", 0);
            Web.Lists.Add(list);
            return list;
        }

        [Fact]
        public void GetRolesListsTheUsualPermissionLevelsFirst()
        {
            var roles = sp.Run(sp.Step("GetRoles", new { Dataset = "roles" })).Datasets["roles"];
            // The first six rows must be the usual levels in this order. The first row, Full
            // Control, has RoleType "Administrator" and Order 1.
            Assert.Equal(new[] { "Full Control", "Design", "Edit", "Contribute", "Read", "Limited Access" }, roles.Rows.Take(6).Select(r => roles.Get(r, "Name")));
            Assert.Equal(new object[] { "Administrator", 1 }, new[] { roles.Get(roles.Rows[0], "RoleType"), roles.Get(roles.Rows[0], "Order") });
        }

        [Fact]
        public void CreateRoleAddsARoleDefinition()
        {
            // Permission is stored as the given text, and the Order text "210" as the number 210.
            sp.Run(sp.Step("CreateRole", new { Name = "Roles Created", Permission = "ViewListItems, AddListItems", Description = "made", Order = "210" }));
            var role = Role("Roles Created");
            Assert.Equal(new object[] { "ViewListItems, AddListItems", "made", 210 }, new object[] { role.Permissions, role.Description, role.Order });
        }

        [Fact]
        public void UpdateRoleKeepsTheNameWhenTheNewOneIsBlank()
        {
            var role = new RoleDefinition { Name = "Roles Old", Order = 300 };
            Web.Roles.Add(role);
            Web.Assignments.Add(new Assignment { Principal = "roles-ulla", Roles = { "Roles Old" } });
            // An empty NewName keeps "Roles Old", while Description and Order still change.
            sp.Run(sp.Step("UpdateRole", new { Name = "Roles Old", NewName = "", Permission = "ViewListItems", Description = "kept", Order = "220" }));
            Assert.Equal(new object[] { "Roles Old", "kept", 220 }, new object[] { role.Name, role.Description, role.Order });
            sp.Run(sp.Step("UpdateRole", new { Name = "Roles Old", NewName = "Roles New", Permission = "ViewListItems" }));
            Assert.Equal("Roles New", role.Name);
            // Assignments refer to roles by name, so the rename must reach the principal's
            // assignment too.
            Assert.Equal(new[] { "Roles New" }, RolesOf(Web.Assignments, "roles-ulla"));
        }

        [Fact]
        public void DeleteRoleTakesItFromTheAssignments()
        {
            Web.Roles.Add(new RoleDefinition { Name = "Roles Gone", Order = 300 });
            Web.Assignments.Add(new Assignment { Principal = "roles-dora", Roles = { "Roles Gone", "Read" } });
            sp.Run(sp.Step("DeleteRole", new { Name = "Roles Gone" }));
            Assert.Null(Role("Roles Gone"));
            // Only the deleted role leaves the assignment. "Read" remains.
            Assert.Equal(new[] { "Read" }, RolesOf(Web.Assignments, "roles-dora"));
        }

        [Fact]
        public void AddToRoleOnAListBreaksItsInheritanceCopyingAndClearingTheItems()
        {
            var list = NewList("Roles Grant List");
            // Before the grant, the item already has unique permissions and an assignment of its
            // own.
            var item = new Item { Id = list.NextId++, UniquePermissions = true, Assignments = { new Assignment { Principal = "roles-x", Roles = { "Read" } } } };
            list.Items.Add(item);
            // Asks for three things together: break the list's inheritance, copy the inherited
            // assignments, and clear the unique permissions below it.
            sp.Run(sp.Step("AddToRole", new { Name = "Contribute", Add = "roles-carl", List = list.Title, CheckBreakRoleInheritance = true, CheckCopyRoleAssignments = true, CheckClearSubscopes = true }));
            Assert.True(list.UniquePermissions);
            // Because the assignments are copied, admin's Full Control is expected among the
            // list's own assignments.
            Assert.Equal(new[] { "Full Control" }, RolesOf(list.Assignments, "admin"));
            Assert.Equal(new[] { "Contribute" }, RolesOf(list.Assignments, "roles-carl"));
            // The grant applies only to the list, not to the web.
            Assert.DoesNotContain(Web.Assignments, a => a.Principal == "roles-carl");
            Assert.False(item.UniquePermissions);
            // Clearing the subscopes sets the item back to inheriting and empties its assignments.
            Assert.Empty(item.Assignments);
            // Granting a role to a login also adds that login as a site user.
            Assert.Contains(Web.Users, u => u.LoginName == "roles-carl");
        }

        [Fact]
        public void AnItemGrantBreaksInheritanceWithoutCopying()
        {
            var list = NewList("Roles Item List");
            var item = new Item { Id = list.NextId++ };
            list.Items.Add(item);
            // Without CheckCopyRoleAssignments, the item ends with only the new assignment, and
            // its list keeps inheriting.
            sp.Run(sp.Step("AddToRole", new { Name = "Read", Add = "roles-ida", List = list.Title, ItemId = item.Id.ToString(), CheckBreakRoleInheritance = true }));
            Assert.True(item.UniquePermissions);
            Assert.Equal("roles-ida", item.Assignments.Single().Principal);
            Assert.False(list.UniquePermissions);
        }

        [Fact]
        public void AGroupIsGivenByNumberAndAUserByLogin()
        {
            var group = new SiteGroup { Id = Web.NextPrincipalId++, Title = "Roles Numbered" };
            Web.Groups.Add(group);
            // Numeric text in Add is taken as a group id and other text as a login. Both steps run
            // in one task.
            sp.Run(sp.Step("AddToRole", new { Name = "Edit", Add = group.Id.ToString() }), sp.Step("AddToRole", new { Name = "Edit", Add = "roles-gil" }));
            Assert.Equal(new[] { "Edit" }, RolesOf(Web.Assignments, "group:" + group.Id));
            Assert.Equal(new[] { "Edit" }, RolesOf(Web.Assignments, "roles-gil"));
        }

        [Fact]
        public void RemoveFromRoleTakesEveryRoleOfTheUser()
        {
            Web.Assignments.Add(new Assignment { Principal = "roles-rita", Roles = { "Read", "Edit" } });
            // No role name is given, and the whole assignment of the login is removed.
            sp.Run(sp.Step("RemoveFromRole", new { Login = "roles-rita" }));
            Assert.DoesNotContain(Web.Assignments, a => a.Principal == "roles-rita");
        }

        [Theory]
        [InlineData("AddToRole", "Roles Missing", SharePointError.ErrorRoleNotFound, "The role 'Roles Missing' cannot be found.")]
        [InlineData("CreateRole", "Read", SharePointError.ErrorRoleAlreadyExist, "The role 'Read' already exists.")]
        public void AnUnknownOrTakenRoleName(string activity, string name, SharePointError code, string message)
        {
            // Both rows use the same settings, and the expected message repeats the role name in
            // quotes.
            var e = Assert.Throws<ActivityException>(() => sp.Run(sp.Step(activity, new { Name = name, Add = "roles-tom" })));
            Assert.Equal(new object[] { code, message }, new object[] { e.Code, e.Message });
        }
    }
}
