/*
 * Declares one class per SharePoint activity the plug-in names, from role and file listing through
 * list, folder, view, site, session, workflow, check-in and user-alert operations. Every class is
 * empty, with no base type, field, property or method. An instance therefore holds no state and
 * carries out no work itself. Any lookup or type test against these classes can only go by the
 * class itself.
 */
namespace BelveNex.Plugins.SharePoint.Activities.SharePoint
{
    public class GetRolesActivity
    {
    }

    public class GetFilesActivity
    {
    }

    public class AddAttachmentActivity
    {
    }

    public class AddListItemActivity
    {
    }

    public class AddToRoleActivity
    {
    }

    public class AddUserToGroupActivity
    {
    }

    public class AddViewActivity
    {
    }

    public class BackupSiteActivity
    {
    }

    public class CancelWorkflowActivity
    {
    }

    public class CheckInActivity
    {
    }

    public class CheckOutActivity
    {
    }

    public class CopyFileActivity
    {
    }

    public class CreateFolderActivity
    {
    }

    public class CreateGroupActivity
    {
    }

    public class CreateListActivity
    {
    }

    public class CreateRoleActivity
    {
    }

    public class CreateSessionActivity
    {
    }

    public class CreateSiteActivity
    {
    }

    public class CreateUserAlertActivity
    {
    }

    public class DeleteAttachmentActivity
    {
    }

    public class DeleteFileActivity
    {
    }

    public class DeleteFolderActivity
    {
    }

    public class DeleteGroupActivity
    {
    }

    public class DeleteListActivity
    {
    }

    public class DeleteRoleActivity
    {
    }

    public class DeleteSiteActivity
    {
    }

    public class DeleteUserAlertActivity
    {
    }

    public class DeleteViewActivity
    {
    }

    public class DescribeListActivity
    {
    }

    public class DownloadAttachmentActivity
    {
    }

    public class DownloadFilesActivity
    {
    }

    public class EndSessionActivity
    {
    }

    public class GetAttachmentsActivity
    {
    }

    public class GetFoldersActivity
    {
    }

    public class GetGroupsActivity
    {
    }

    public class GetListItemsActivity
    {
    }

    public class GetListsActivity
    {
    }

    public class GetSitesActivity
    {
    }

    public class GetUsersActivity
    {
    }

    public class GetViewsActivity
    {
    }

    public class GetWorkflowInstancesActivity
    {
    }

    public class GetWorkflowsActivity
    {
    }

    public class ListAuditLogsActivity
    {
    }

    public class ListUserAlertsActivity
    {
    }

    public class MoveFileActivity
    {
    }

    public class RemoveFromRoleActivity
    {
    }

    public class RemoveListItemActivity
    {
    }

    public class RemoveUserFromGroupActivity
    {
    }

    public class RenameFolderActivity
    {
    }

    public class RestoreSiteActivity
    {
    }

    public class ResumeWorkflowActivity
    {
    }

    public class SearchSitesActivity
    {
    }

    public class StartWorkflowActivity
    {
    }

    public class SuspendWorkflowActivity
    {
    }

    public class TerminateWorkflowActivity
    {
    }

    public class UndoCheckOutActivity
    {
    }

    public class UpdateGroupActivity
    {
    }

    public class UpdateListActivity
    {
    }

    public class UpdateListItemActivity
    {
    }

    public class UpdateRoleActivity
    {
    }

    public class UpdateSiteActivity
    {
    }

    public class UpdateUserAlertActivity
    {
    }

    public class UpdateViewActivity
    {
    }

    public class UploadFilesActivity
    {
    }
}
