/*
 * Tests the group activities against the root site. NewGroup writes groups and site users straight
 * into the server's root web. A step then runs with the fixture's default root SiteUrl, and the
 * test reads the same model objects back to check the result. The root web is shared by every
 * class in the collection, so each title and login here carries a "Groups"/"groups-" prefix and is
 * distinct. Error cases are collected as code and message pairs by Failure.
 */
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using Newtonsoft.Json.Linq;
using SharePointServer;
using Xunit;

namespace Tests
{
    [Collection("SharePoint")]
    public class GroupsTests
    {
        private readonly SharePointFixture sp;

        public GroupsTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        /// <summary>A group on the root site, with a site user for each login (titled in capitals) as a member.</summary>
        private SiteGroup NewGroup(string title, params string[] logins)
        {
            var web = sp.Server.Root;
            // Groups and users take ids from the same NextPrincipalId counter. The post-increment
            // hands out the current value and advances it, so no group and user share an id.
            var group = new SiteGroup { Id = web.NextPrincipalId++, Title = title, Description = "about", Owner = "admin" };
            foreach (var login in logins)
            {
                // The Title is the login in capitals, so Title and LoginName differ and a removal
                // by display name can be told apart from one by login.
                web.Users.Add(new SiteUser { Id = web.NextPrincipalId++, LoginName = login, Title = login.ToUpper(), Email = login + "@example.com" });
                // Members holds logins, not principal ids.
                group.Members.Add(login);
            }
            web.Groups.Add(group);
            return group;
        }

        [Fact]
        public void GetGroupsListsTheSiteGroups()
        {
            var group = NewGroup("Groups Listed");
            var groups = sp.Run(sp.Step("GetGroups", new { Dataset = "groups" })).Datasets["groups"];
            // Matched by Id, since other tests also leave groups on the root site.
            var row = groups.Rows.Single(r => (int)groups.Get(r, "Id") == group.Id);
            Assert.Equal(new object[] { "Groups Listed", "about", "admin" }, new[] { groups.Get(row, "Title"), groups.Get(row, "Description"), groups.Get(row, "OwnerTitle") });
        }

        [Fact]
        public void GetUsersListsTheMembers()
        {
            var group = NewGroup("Groups Members", "groups-ann");
            var users = sp.Run(sp.Step("GetUsers", new { Id = group.Id.ToString(), Dataset = "users" })).Datasets["users"];
            // The group has exactly one member, so Single picks its row. Title shows the
            // capitalised form "GROUPS-ANN".
            Assert.Equal(new object[] { "GROUPS-ANN", "groups-ann", "groups-ann@example.com" }, new[] { "Title", "LoginName", "Email" }.Select(c => users.Get(users.Rows.Single(), c)));
        }

        [Fact]
        public void CreateGroupGivesItsRoleOnTheSite()
        {
            // No owner is given. The test expects "admin", the login the step connects with.
            sp.Run(sp.Step("CreateGroup", new { Title = "Groups Created", Description = "new", RoleType = "Contribute" }));
            var group = sp.Server.Root.Groups.Single(g => g.Title == "Groups Created");
            Assert.Equal(new[] { "new", "admin" }, new[] { group.Description, group.Owner });
            // Group assignments use the principal key "group:" followed by the group's numeric id.
            Assert.Equal(new[] { "Contribute" }, sp.Server.Root.Assignments.Single(a => a.Principal == "group:" + group.Id).Roles);
        }

        [Fact]
        public void UpdateGroupRenamesIt()
        {
            var group = NewGroup("Groups Before");
            sp.Run(sp.Step("UpdateGroup", new { ID = group.Id.ToString(), Title = "Groups After", Description = "renamed" }));
            Assert.Equal(new[] { "Groups After", "renamed" }, new[] { group.Title, group.Description });
        }

        [Fact]
        public void DeleteGroupTakesItAndItsRolesAway()
        {
            var group = NewGroup("Groups Deleted");
            // Seeds a Read assignment for the group so the test can see that DeleteGroup removes
            // it along with the group.
            sp.Server.Root.Assignments.Add(new Assignment { Principal = "group:" + group.Id, Roles = { "Read" } });
            sp.Run(sp.Step("DeleteGroup", new { Id = group.Id.ToString() }));
            Assert.DoesNotContain(group, sp.Server.Root.Groups);
            Assert.DoesNotContain(sp.Server.Root.Assignments, a => a.Principal == "group:" + group.Id);
        }

        [Fact]
        public void AddUserToGroupMakesTheSiteUser()
        {
            var group = NewGroup("Groups Joined");
            sp.Run(sp.Step("AddUserToGroup", new { Id = group.Id.ToString(), Login = "groups-ben", Title = "Ben", Email = "ben@example.com" }));
            // The group started with no members, so the added login must be its only one.
            Assert.Equal(new[] { "groups-ben" }, group.Members);
            var user = sp.Server.Root.Users.Single(u => u.LoginName == "groups-ben");
            Assert.Equal(new[] { "Ben", "ben@example.com" }, new[] { user.Title, user.Email });
        }

        [Theory]
        [InlineData(RemoveUsing.Id)]
        [InlineData(RemoveUsing.Login)]
        [InlineData(RemoveUsing.UserDisplayName)]
        public void RemoveUserFromGroupFindsTheMemberByIdLoginOrDisplayName(RemoveUsing by)
        {
            // The RemoveUsing name makes the login unique per case, for example
            // "groups-gone-Login". The "-stays" member checks that only the match is removed.
            var login = "groups-gone-" + by;
            var group = NewGroup("Groups Removal " + by, login, login + "-stays");
            var user = sp.Server.Root.Users.Single(u => u.LoginName == login);
            // Picks the value that matches the case: the user's id as text, the login, or the
            // capitalised title, for example "GROUPS-GONE-USERDISPLAYNAME".
            var value = by == RemoveUsing.Id ? user.Id.ToString() : by == RemoveUsing.Login ? login : user.Title;
            sp.Run(sp.Step("RemoveUserFromGroup", new { ID = group.Id.ToString(), User = value, userFilter = by }));
            Assert.Equal(new[] { login + "-stays" }, group.Members);
        }

        [Fact]
        public void AnUnknownGroupATakenNameAndAnIdThatIsNotANumber()
        {
            NewGroup("Groups Taken");
            // The id text given is repeated inside the not-found message.
            Assert.Equal(new object[] { SharePointError.ErrorGroupNotFound, "The group '99999' cannot be found." }, Failure(sp.Step("GetUsers", new { Id = "99999", Dataset = "users" })));
            Assert.Equal(new object[] { SharePointError.ErrorGroupAlreadyExist, "The group 'Groups Taken' already exists." }, Failure(sp.Step("CreateGroup", new { Title = "Groups Taken" })));
            // An id that is not a number does not give group-not-found. It comes back as the
            // generic SharePoint error carrying the parse failure's text.
            Assert.Equal(new object[] { SharePointError.ErrorSPError, "SharePoint error: Input string was not in a correct format." }, Failure(sp.Step("DeleteGroup", new { Id = "abc" })));
        }

        /// <summary>
        /// Returns code and message together, so each error case needs only one Assert.Equal.
        /// </summary>
        private object[] Failure(JObject step)
        {
            var e = Assert.Throws<ActivityException>(() => sp.Run(step));
            return new object[] { e.Code, e.Message };
        }
    }
}
