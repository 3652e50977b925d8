/*
 * Runs the SharePoint group activities: listing groups and their members, creating, updating and
 * deleting groups, and adding or removing a user in a group. Each class is bound to its activity
 * by the ActivityRuntime attribute and overrides ExecuteStep. ExecuteStep casts the step's binder,
 * logs, resolves the server with GetSharePointServer and builds any construct it needs, then calls
 * the ISharePoint method inside ThreadExecution.Execute. AmAbortException is rethrown unchanged,
 * and any other failure goes to GetException with an ErrorArgs carrying the activity label, site
 * URL and usually the group. Progress is set to 30 before the call and to 90 at the end; the two
 * listing activities copy their results into a DataSet stored under the binder's dataset name.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.SharePoint;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
    /// <summary>
    /// Lists the groups returned by GetGroups into a four-column dataset named by the binder's
    /// RDataset.
    /// </summary>
    [ActivityRuntime(Executes = typeof(GetGroupsActivity))]
    public class GetGroupsRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as GetGroupsBinder;
            string rDataset = binder.RDataset;

            Log(R.ActivityRunningSharePointGetGroups, rDataset);

            ServerConstruct server = GetSharePointServer(binder);
            Progress = 30;

            // Starts as an empty list so the row loop below still has something to walk if
            // GetException returns instead of throwing; in that case the dataset is created with
            // no rows.
            List<GroupConstruct> groups = new List<GroupConstruct>();

            try
            {
                // The delegate assigns the outer groups variable, so the list used below is the
                // one set while Execute ran the delegate.
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        groups = sharePoint.GetGroups();
                    }, this);
            }
            catch (AmAbortException)
            {
                // Rethrown as is so an abort is not handed to GetException like the other failures
                // caught below.
                throw;
            }
            catch (Exception ex)
            {
                // No Group is set because the listing is not tied to one group; only the activity
                // label and site URL identify the failure.
                ErrorArgs args = new ErrorArgs();
                args.Activity = R.ActivityLabelSharePointGetGroups;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 85;

            // Column names must stay in the same order as the CreateRow arguments below, or values
            // land under the wrong heading.
            DataSet ds = new DataSet(new string[] { "Id", "Title", "Description", "OwnerTitle" });
            foreach (var group in groups)
            {
                ds.Rows.Add(ds.CreateRow(group.Id, group.Title, group.Description, group.OwnerTitle));
            }
            CreateDataset(rDataset, ds);
            Progress = 90;
        }
    }

    /// <summary>
    /// Lists the members of one group, found by the numeric id in RId, into a dataset with Id,
    /// Title, LoginName and Email columns.
    /// </summary>
    [ActivityRuntime(Executes = typeof(GetUsersActivity))]
    public class GetUsersRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as GetUsersBinder;
            string groupId = binder.RId;
            string rDataset = binder.RDataset;

            Log(R.ActivityRunningSharePointGetUsers, groupId, rDataset);

            ServerConstruct server = GetSharePointServer(binder);
            Progress = 30;

            List<UserConstruct> users = new List<UserConstruct>();

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        // RId is converted inside the delegate, so a non-numeric id fails here and
                        // reaches the catch below with the raw text as Group; a null RId converts
                        // to 0.
                        users = sharePoint.GetUsers(Convert.ToInt32(groupId));
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Group = groupId;
                args.Activity = R.ActivityLabelSharePointGetUsers;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            // Set to 80 here, against 85 in GetGroupsRuntime; both finish at 90.
            Progress = 80;

            DataSet ds = new DataSet(new string[] { "Id", "Title", "LoginName", "Email" });
            foreach (var user in users)
            {
                ds.Rows.Add(ds.CreateRow(user.Id, user.Title, user.LoginName, user.Email));
            }
            CreateDataset(rDataset, ds);
            Progress = 90;

        }
    }

    /// <summary>
    /// Creates one group; no id exists yet, so a failure is tagged with the group title in
    /// ErrorArgs.Group.
    /// </summary>
    [ActivityRuntime(Executes = typeof(CreateGroupActivity))]
    public class CreateGroupRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as CreateGroupBinder;
            string title = binder.RTitle;
            string description = binder.Description;
            string roleType = binder.RRoleType;

            // A null or empty role type becomes Read before logging, so the log line and the new
            // group show the same value.
            if (string.IsNullOrEmpty(roleType)) roleType = "Read";
            Log(R.ActivityRunningSharePointCreateGroup, title, roleType);

            ServerConstruct server = GetSharePointServer(binder);
            // Built before the delegate runs and read by capture inside it; only Title,
            // Description and RoleType are filled.
            GroupConstruct group = new GroupConstruct();
            group.Title = title;
            group.Description = description;
            group.RoleType = roleType;
            Progress = 30;

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        sharePoint.CreateGroup(group);
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Group = title;
                args.Activity = R.ActivityLabelSharePointCreateGroup;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 90;
        }
    }

    /// <summary>
    /// Deletes the group whose numeric id is in RId.
    /// </summary>
    [ActivityRuntime(Executes = typeof(DeleteGroupActivity))]
    public class DeleteGroupRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as DeleteGroupBinder;
            string groupId = binder.RId;

            Log(R.ActivityRunningSharePointDeleteGroup, groupId);

            ServerConstruct server = GetSharePointServer(binder);
            Progress = 30;

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        // The conversion sits inside the delegate, so a bad id reaches
                        // GetException with the raw text as Group.
                        sharePoint.DeleteGroup(Convert.ToInt32(groupId));
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Group = groupId;
                args.Activity = R.ActivityLabelSharePointDeleteGroup;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 90;
        }

    }

    /// <summary>
    /// Updates a group by id: the id goes to UpdateGroup as its own argument and the construct
    /// carries only Title and Description, leaving RoleType unset.
    /// </summary>
    [ActivityRuntime(Executes = typeof(UpdateGroupActivity))]
    public class UpdateGroupRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as UpdateGroupBinder;
            string groupId = binder.RID;
            string title = binder.Title;
            string description = binder.Description;

            Log(R.ActivityRunningSharePointUpdateGroup, groupId);

            ServerConstruct server = GetSharePointServer(binder);
            GroupConstruct group = new GroupConstruct();
            group.Title = title;
            group.Description = description;
            Progress = 30;

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        sharePoint.UpdateGroup(Convert.ToInt32(groupId), group);
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Group = groupId;
                args.Activity = R.ActivityLabelSharePointUpdateGroup;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 90;
        }
    }

    /// <summary>
    /// Adds a user, described by display title, login and e-mail, to the group whose numeric id is
    /// in RId.
    /// </summary>
    [ActivityRuntime(Executes = typeof(AddUserToGroupActivity))]
    public class AddUserToGroupRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as AddUserToGroupBinder;
            string groupId = binder.RId;
            string title = binder.RTitle;
            string login = binder.RLogin;
            string email = binder.Email;

            // The log shows the user's title and the group id, not the login.
            Log(R.ActivityRunningSharePointAddUserToGroup, title, groupId);

            ServerConstruct server = GetSharePointServer(binder);
            // Id is left unset; the user is described only by title, login and e-mail.
            UserConstruct user = new UserConstruct();
            user.Title = title;
            user.LoginName = login;
            user.Email = email;
            Progress = 30;

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        sharePoint.AddUserToGroup(Convert.ToInt32(groupId), user);
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Group = groupId;
                args.Activity = R.ActivityLabelSharePointAddUserToGroup;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 90;
        }
    }

    /// <summary>
    /// Removes a user from a group, with userFilter choosing which UserConstruct field carries the
    /// binder's User text.
    /// </summary>
    [ActivityRuntime(Executes = typeof(RemoveUserFromGroupActivity))]
    public class RemoveUserFromGroupRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as RemoveUserFromGroupBinder;
            string groupId = binder.RID;
            string userId = string.Empty;
            string userLogin = string.Empty;
            string userEmail = string.Empty;
            // One local receives binder.User and the other two stay empty: Id fills userId,
            // UserDisplayName fills userEmail, any other value fills userLogin. For example,
            // filter Id with User 12 gives user.Id 12 and empty LoginName and Email.
            if (binder.userFilter == RemoveUsing.Id)
                userId = binder.User;
            else if (binder.userFilter == RemoveUsing.UserDisplayName)
                userEmail = binder.User;
            else
                userLogin = binder.User;

            // At most one field is non-empty, so one branch logs it; if binder.User itself is null
            // or empty, nothing is logged.
            if (!string.IsNullOrEmpty(userId))
                Log(R.ActivityRunningSharePointRemoveUserFromGroup, userId, groupId);
            else if (!string.IsNullOrEmpty(userLogin))
                Log(R.ActivityRunningSharePointRemoveUserFromGroup, userLogin, groupId);
            else if (!string.IsNullOrEmpty(userEmail))
                Log(R.ActivityRunningSharePointRemoveUserFromGroup, userEmail, groupId);

            ServerConstruct server = GetSharePointServer(binder);
            // Unused fields are passed to RemoveUserFromGroup as empty strings, not nulls.
            UserConstruct user = new UserConstruct();
            user.Id = userId;
            user.LoginName = userLogin;
            user.Email = userEmail;
            Progress = 30;

            try
            {
                ThreadExecution.Execute(() =>
                    {
                        var sharePoint = GetISharePoint(server);
                        sharePoint.RemoveUserFromGroup(Convert.ToInt32(groupId), user);
                    }, this);
            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorArgs args = new ErrorArgs();
                args.Group = groupId;
                args.Activity = R.ActivityLabelSharePointRemoveUserFromGroup;
                args.Url = server.SiteURL;
                GetException(ex, args);
            }
            Progress = 90;
        }
    }
}
