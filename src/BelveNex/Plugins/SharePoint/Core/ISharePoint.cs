/*
 * Declares the operations on one site, grouped as sites and search, lists and items, views and
 * attachments, files and folders, workflows, roles and permissions, and groups and users.
 * ObjectModelClient implements it over the REST interface, and WebServiceClient inherits that
 * implementation. Several calls feed others: IDs and names returned by a read are what the
 * matching changes take.
 */
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10.Filter;

namespace BelveNex.Plugins.SharePoint.Core
{
    /// <summary>A connection to one SharePoint site; URLs of files and folders are server-relative.</summary>
    public interface ISharePoint
    {
        List<ListDataset> GetLists();

        List<SiteConstruct> GetSites();
        List<SearchResultConstruct> Search(SearchConstruct search);
        SiteConstruct CreateSite(SiteConstruct site);
        void UpdateSite(SiteConstruct site);
        void DeleteSite(string url);

        void CreateList(ListConstruct list);
        void UpdateList(ListConstruct list);
        void DeleteList(string title);
        List<FieldConstruct> DescribeList(string title);
        /// <summary>
        /// In ObjectModelClient a null caml is sent as empty view XML.
        /// </summary>
        DataSet GetListItems(string title, string caml);
        void AddListItem(string title, List<CellDataConstruct> cells);
        void UpdateListItem(string title, string id, List<CellDataConstruct> cells);
        /// <summary>
        /// ids is one string such as "3,5", not a list.
        /// </summary>
        void RemoveListItem(string title, string ids, string caml);

        List<ViewDataset> GetViews(string list);
        void AddView(string list, ViewConstruct view);
        /// <summary>
        /// view is the current title; UpdateViewConstruct.Title is the new one.
        /// </summary>
        void UpdateView(string list, string view, UpdateViewConstruct update);
        void DeleteView(string list, string view);
        List<AttachmentDataset> GetAttachments(string list, string itemId);
        /// <summary>
        /// The local file's name, without its folder, becomes the attachment's name.
        /// </summary>
        void AddAttachment(string localFile, string list, string itemId, bool overwrite);
        void DeleteAttachment(string name, string list, string itemId);
        void DownloadAttachment(string destinationFile, string name, string list, string itemId);

        string GetLibraryRelativeUrl(string library);
        bool FolderExist(string folder);
        void CreateNestedFolder(string library, string folder);
        bool FileExist(string url);
        void UploadFile(string localFile, string url, bool overwrite);
        List<FileConstruct> GetRemoteFileList(string library, string folder, FilterConstruct filter);
        void DownloadFile(string url, string localFile);

        DataSet GetFolders(string library);
        void CreateFolder(string library, string url, string folder);
        void DeleteFolder(string folderUrl);
        void RenameFolder(string library, string folder, string newName, string url);
        DataSet GetFiles(string library, string caml);
        void DeleteFile(string url);
        void Copy(string url, string destination, bool overwrite);
        void Move(string url, string destination, string moveOperation);
        void CheckOut(string url);
        void UndoCheckOut(string url);
        void CheckIn(string source, string url, string comment, string checkinType);

        List<WorkflowDataset> GetWorkflows(WorkflowType workflowType, string listTitle);
        /// <summary>
        /// listTitle and itemId are read only for ListItem scope, and workflowId only for Specific
        /// scope.
        /// </summary>
        List<WorkflowInstanceDataset> GetWorkflowInstances(WorkflowInstanceScope scope, string listTitle, int itemId, string workflowId);
        /// <summary>
        /// SuspendWorkflow, ResumeWorkflow, TerminateWorkflow and CancelWorkflow take the returned
        /// instance ID; itemId counts only for a ListItem workflow.
        /// </summary>
        string StartWorkflow(WorkflowType workflowType, string workflowName, string listTitle, int itemId, Dictionary<string, object> initiationData);
        void SuspendWorkflow(string instanceId);
        void ResumeWorkflow(string instanceId);
        void TerminateWorkflow(string instanceId);
        void CancelWorkflow(string instanceId);

        List<RoleConstruct> GetRoles();
        void CreateRole(RoleConstruct role);
        /// <summary>
        /// roleName is the current name; role.Name, unless blank, is the new one.
        /// </summary>
        void UpdateRole(string roleName, RoleConstruct role);
        void DeleteRole(string roleName);
        /// <summary>
        /// PermissionConstruct.AddTo decides whether the site, a list or a list item receives the
        /// assignment.
        /// </summary>
        void AddPermission(PermissionConstruct permission);
        void RemovePermission(PermissionConstruct permission);

        List<GroupConstruct> GetGroups();
        /// <summary>
        /// The Id values returned here are the member IDs that RemoveUserFromGroup accepts.
        /// </summary>
        List<UserConstruct> GetUsers(int groupId);
        void CreateGroup(GroupConstruct group);
        void UpdateGroup(int groupId, GroupConstruct group);
        /// <summary>
        /// groupId is the numeric Id that GetGroups returns.
        /// </summary>
        void DeleteGroup(int groupId);
        void AddUserToGroup(int groupId, UserConstruct user);
        void RemoveUserFromGroup(int groupId, UserConstruct user);
    }
}
