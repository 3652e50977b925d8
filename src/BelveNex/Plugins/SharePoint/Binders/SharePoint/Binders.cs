/*
 * Holds the settings of each SharePoint step as plain property bags, one binder class per
 * activity, with no logic of their own. Most derive from SessionControlBinder and so carry its
 * connection settings alongside their own. Eight stand alone (BackupSite, CreateUserAlert,
 * DeleteUserAlert, EndSession, ListAuditLogs, ListUserAlerts, RestoreSite and UpdateUserAlert) and
 * hold no connection settings beyond a site URL, or in EndSessionBinder a session name. Many
 * values come in pairs, a raw property and an R-prefixed twin; wherever the twin is an int, its
 * raw partner is a string. Every list, DateTimeBinder and AttributesBinder member starts as a new
 * object, so a fresh binder never holds null for them.
 */
using System.Collections.Generic;
using BelveNex.Plugins.Binders.Properties.File;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Data;

namespace BelveNex.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// A step's connection: its own settings (ProviderType New) or the session named by
    /// SessionName. Each R-property is set by the host from its raw twin.
    /// </summary>
    public class SessionControlBinder
    {
        /// <summary>
        /// Unset, this holds Provider.New, the enum's 0 value, just as every unset enum property on
        /// these binders holds its first member.
        /// </summary>
        public Provider ProviderType { get; set; }
        public string SessionName { get; set; }
        public string SiteUrl { get; set; }
        /// <summary>
        /// Defaults to ObjectModel; ObjAuthMode and WebAuthMode are both stored whatever its value,
        /// and nothing in this class picks between them.
        /// </summary>
        public ServerType ServerVersion { get; set; }
        public ObjectModelAuthMode ObjAuthMode { get; set; }
        public WebServiceAuthMode WebAuthMode { get; set; }
        /// <summary>
        /// AuthType is free text with no R twin, separate from the two auth-mode enums.
        /// </summary>
        public string AuthType { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Of the connection values only UserName, UserPassword and Domain have R twins here;
        /// SiteUrl, Certificate, Timeout and every proxy value have none, though
        /// CreateSessionBinder adds RSiteUrl and RProxyServer.
        /// </summary>
        public string RUserName { get; set; }
        public string UserPassword { get; set; }
        public string RUserPassword { get; set; }
        public string Domain { get; set; }
        public string RDomain { get; set; }
        /// <summary>
        /// False unless set, like every bool on these binders.
        /// </summary>
        public bool IgnoreServerCertificate { get; set; }
        public string Certificate { get; set; }
        /// <summary>
        /// Timeout and ProxyPort are kept as text; nothing in this class turns them into numbers or
        /// checks their range.
        /// </summary>
        public string Timeout { get; set; }
        /// <summary>
        /// Defaults to ProxyType.None; ProxyServer, ProxyPort, ProxyUser and ProxyPassword are
        /// stored whatever the type.
        /// </summary>
        public ProxyType ProxyType { get; set; }
        public string ProxyServer { get; set; }
        public string ProxyPort { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
    }

    /// <summary>
    /// Attachment, Id and Title each carry an R twin, so all three of its own inputs are held in
    /// both forms.
    /// </summary>
    public class AddAttachmentBinder : SessionControlBinder
    {
        public string Attachment { get; set; }
        public string RAttachment { get; set; }
        public string Id { get; set; }
        public string RId { get; set; }
        public string RTitle { get; set; }
        public string Title { get; set; }
    }

    public class AddListItemBinder : SessionControlBinder
    {
        /// <summary>
        /// Starts as an empty list rather than null, so cells can be added to a new binder straight
        /// away; UpdateListItemBinder does the same.
        /// </summary>
        public List<CellDataConstruct> DataList { get; set; } = new List<CellDataConstruct>();
        public string List { get; set; }
        public string RList { get; set; }
    }

    public class AddToRoleBinder : SessionControlBinder
    {
        /// <summary>
        /// Of this class's own values only Name has an R twin; Add, ItemId and List have none, and
        /// the three Check flags default to false.
        /// </summary>
        public string Add { get; set; }
        public bool CheckBreakRoleInheritance { get; set; }
        public bool CheckClearSubscopes { get; set; }
        public bool CheckCopyRoleAssignments { get; set; }
        public string ItemId { get; set; }
        public string List { get; set; }
        public string Name { get; set; }
        public string RName { get; set; }
    }

    public class AddUserToGroupBinder : SessionControlBinder
    {
        public string Email { get; set; }
        public string Id { get; set; }
        public string RId { get; set; }
        public string Login { get; set; }
        public string RLogin { get; set; }
        public string RTitle { get; set; }
        public string Title { get; set; }
    }

    public class AddViewBinder : SessionControlBinder
    {
        public string Columns { get; set; }
        public string RColumns { get; set; }
        public bool IsDefault { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
        public string Query { get; set; }
        public string RowLimit { get; set; }
        public string RView { get; set; }
        public string View { get; set; }
        /// <summary>
        /// RowLimit is a string but RRowLimit is an int, so raw text "50" pairs with RRowLimit 50,
        /// and RRowLimit stays 0 until set; Query and IsDefault have no twins.
        /// </summary>
        public int RRowLimit { get; set; }
    }

    /// <summary>
    /// Does not derive from SessionControlBinder and carries no provider, session, credential or
    /// proxy settings: only the site URL and backup file, each with an R twin, and an Overwrite
    /// flag that defaults to false.
    /// </summary>
    public class BackupSiteBinder
    {
        public string BackupFile { get; set; }
        public string RBackupFile { get; set; }
        public bool Overwrite { get; set; }
        public string RSiteURL { get; set; }
        public string SiteURL { get; set; }
    }

    public class CancelWorkflowBinder : SessionControlBinder
    {
        /// <summary>
        /// The instance ID has an R twin; ResumeWorkflowBinder, SuspendWorkflowBinder and
        /// TerminateWorkflowBinder have the same two properties.
        /// </summary>
        public string InstanceID { get; set; }
        public string RInstanceID { get; set; }
    }

    public class CheckInBinder : SessionControlBinder
    {
        /// <summary>
        /// Defaults to MinorCheckIn; ObjectModelClient.CheckIn takes its check-in type as a string
        /// and posts it unchanged as the request's Type value.
        /// </summary>
        public CheckinType CheckinType { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Source and Comment have no R twins. Where Source is passed to ObjectModelClient.CheckIn,
        /// a non-empty value is uploaded over the file at the URL before the check-in request, and
        /// null or empty skips that upload.
        /// </summary>
        public string Source { get; set; }
        public string RURL { get; set; }
        public string URL { get; set; }
    }

    public class CheckOutBinder : SessionControlBinder
    {
        public string RURL { get; set; }
        public string URL { get; set; }
    }

    public class CopyFileBinder : SessionControlBinder
    {
        public string Destination { get; set; }
        public string RDestination { get; set; }
        /// <summary>
        /// False by default; ObjectModelClient.Copy posts its overwrite argument as the request's
        /// Overwrite value.
        /// </summary>
        public bool EnableOverwrite { get; set; }
        public string RURL { get; set; }
        public string URL { get; set; }
    }

    public class CreateFolderBinder : SessionControlBinder
    {
        public string Folder { get; set; }
        public string RFolder { get; set; }
        public string Library { get; set; }
        public string RLibrary { get; set; }
        /// <summary>
        /// URL has no R twin. As the url argument of ObjectModelClient.CreateFolder, null or empty
        /// puts Folder in the library's root, while "Docs/Reports/" with Folder "Q1" gives
        /// "Docs/Reports/Q1", because the trailing slash is trimmed first.
        /// </summary>
        public string URL { get; set; }
    }

    public class CreateGroupBinder : SessionControlBinder
    {
        public string Description { get; set; }
        /// <summary>
        /// RoleType is a string here with an R twin, and Description has none.
        /// </summary>
        public string RoleType { get; set; }
        public string RTitle { get; set; }
        public string Title { get; set; }
        public string RRoleType { get; set; }
    }

    public class CreateListBinder : SessionControlBinder
    {
        public string Description { get; set; }
        public bool EnableAttachments { get; set; }
        public bool EnableFolderCreate { get; set; }
        public bool EnableVersioning { get; set; }
        /// <summary>
        /// Starts empty, so it is never null on a new binder.
        /// </summary>
        public List<ColumnConstruct> FieldList { get; set; } = new List<ColumnConstruct>();
        public QuickLaunchOption LaunchOption { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
        /// <summary>
        /// TemplateType defaults to GenericList and LaunchOption to DefaultValue, both the 0 member
        /// of their enums; the three Enable flags default to false.
        /// </summary>
        public ListTemplateType TemplateType { get; set; }
    }

    public class CreateRoleBinder : SessionControlBinder
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public string RName { get; set; }
        /// <summary>
        /// Order is text and, like Description, has no R twin, while Name and Permission do.
        /// </summary>
        public string Order { get; set; }
        public string Permission { get; set; }
        public string RPermission { get; set; }
    }

    public class CreateSessionBinder : SessionControlBinder
    {
        /// <summary>
        /// Gives R twins to the inherited SiteUrl and ProxyServer, which no other binder here
        /// pairs.
        /// </summary>
        public string RSiteUrl { get; set; }
        public string RProxyServer { get; set; }
    }

    public class CreateSiteBinder : SessionControlBinder
    {
        /// <summary>
        /// Dataset, Description, Language and TemplateType have no R twins; TemplateType is a
        /// string here, unlike the ListTemplateType enum on CreateListBinder.
        /// </summary>
        public string Dataset { get; set; }
        public string Description { get; set; }
        public string Language { get; set; }
        public string TemplateType { get; set; }
        public string RTitle { get; set; }
        public string Title { get; set; }
        public string RURL { get; set; }
        public string URL { get; set; }
        public bool UsePermission { get; set; }
    }

    /// <summary>
    /// Does not derive from SessionControlBinder and holds a plain SiteURL in place of connection
    /// settings; AlertEvent, AlertFrequency, AlertType and UserFilter default to All, Immediate,
    /// Email and Login, the first member of each.
    /// </summary>
    public class CreateUserAlertBinder
    {
        public AlertEventType AlertEvent { get; set; }
        public AlertFrequency AlertFrequency { get; set; }
        public AlertDelivery AlertType { get; set; }
        /// <summary>
        /// ItemID has no R twin, while List, Title and User do.
        /// </summary>
        public string ItemID { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
        public string SiteURL { get; set; }
        public string RTitle { get; set; }
        public string Title { get; set; }
        public string RUser { get; set; }
        public string User { get; set; }
        public UserAlertFilter UserFilter { get; set; }
    }

    public class DeleteAttachmentBinder : SessionControlBinder
    {
        public string Attachment { get; set; }
        public string RAttachment { get; set; }
        public string Id { get; set; }
        public string RId { get; set; }
        public string RTitle { get; set; }
        public string Title { get; set; }
    }

    public class DeleteFileBinder : SessionControlBinder
    {
        public string RURL { get; set; }
        public string URL { get; set; }
    }

    public class DeleteFolderBinder : SessionControlBinder
    {
        public string Folder { get; set; }
        public string RFolder { get; set; }
    }

    public class DeleteGroupBinder : SessionControlBinder
    {
        public string Id { get; set; }
        public string RId { get; set; }
    }

    public class DeleteListBinder : SessionControlBinder
    {
        public string List { get; set; }
        public string RList { get; set; }
    }

    public class DeleteRoleBinder : SessionControlBinder
    {
        public string Name { get; set; }
        public string RName { get; set; }
    }

    public class DeleteSiteBinder : SessionControlBinder
    {
        public string RURL { get; set; }
        public string URL { get; set; }
    }

    /// <summary>
    /// Standalone like CreateUserAlertBinder; UserFilter defaults to Login, and only ID and User
    /// have R twins.
    /// </summary>
    public class DeleteUserAlertBinder
    {
        public string ID { get; set; }
        public string RID { get; set; }
        public string SiteURL { get; set; }
        public string RUser { get; set; }
        public string User { get; set; }
        public UserAlertFilter UserFilter { get; set; }
    }

    public class DeleteViewBinder : SessionControlBinder
    {
        public string List { get; set; }
        public string RList { get; set; }
        public string RView { get; set; }
        public string View { get; set; }
    }

    public class DescribeListBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
    }

    public class DownloadAttachmentBinder : SessionControlBinder
    {
        public string Attachment { get; set; }
        public string RAttachment { get; set; }
        public string Destination { get; set; }
        public string RDestination { get; set; }
        public string Id { get; set; }
        public string RId { get; set; }
        /// <summary>
        /// IsOverwrite defaults to false; Attachment, Destination, Id and Title all have R twins.
        /// </summary>
        public bool IsOverwrite { get; set; }
        public string RTitle { get; set; }
        public string Title { get; set; }
    }

    public class DownloadFilesBinder : SessionControlBinder
    {
        public string Destination { get; set; }
        public string RDestination { get; set; }
        /// <summary>
        /// Defaults to DownloadType.Files, the enum's 0 member.
        /// </summary>
        public DownloadType DownloadType { get; set; }
        public string ExcludeMask { get; set; }
        public string ExcludeRegularExpression { get; set; }
        public bool HasIfNewerThan { get; set; }
        public bool HasIfOlderThan { get; set; }
        /// <summary>
        /// Both time bounds start as new DateTimeBinder objects and are never null on a new binder;
        /// HasIfNewerThan and HasIfOlderThan are kept apart from them and default to false.
        /// </summary>
        public DateTimeBinder IfNewerThan { get; set; } = new DateTimeBinder();
        public DateTimeBinder IfOlderThan { get; set; } = new DateTimeBinder();
        public bool IncludeSubFolders { get; set; }
        /// <summary>
        /// IsOverwrite and OverwriteIfExist are two separate flags, both false by default, and
        /// nothing in this class ties one to the other.
        /// </summary>
        public bool IsOverwrite { get; set; }
        public string LocalFiles { get; set; }
        public string RLocalFiles { get; set; }
        public bool OverwriteIfExist { get; set; }
        public bool PreserveFolderStructure { get; set; }
        public string RemoteFiles { get; set; }
        /// <summary>
        /// ResultDataset, ExcludeMask and ExcludeRegularExpression have no R twins; LocalFiles,
        /// RemoteFiles, Destination and URL do.
        /// </summary>
        public string ResultDataset { get; set; }
        public string RURL { get; set; }
        public string URL { get; set; }
        public string RRemoteFiles { get; set; }
    }

    /// <summary>
    /// Has no base class and holds only a session name, so no connection settings come with it.
    /// </summary>
    public class EndSessionBinder
    {
        public string SessionName { get; set; }
    }

    public class GetAttachmentsBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
        public string Id { get; set; }
        public string RId { get; set; }
        public string RTitle { get; set; }
        public string Title { get; set; }
    }

    public class GetFilesBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
        public string Library { get; set; }
        public string RLibrary { get; set; }
        /// <summary>
        /// Query has no R twin. Where it is passed to ObjectModelClient.GetFiles as its caml
        /// argument, it is posted as the Caml value of the request body.
        /// </summary>
        public string Query { get; set; }
    }

    public class GetFoldersBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
        public string Library { get; set; }
        public string RLibrary { get; set; }
    }

    public class GetGroupsBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
    }

    public class GetListItemsBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
        /// <summary>
        /// Query has no R twin, unlike Dataset and List.
        /// </summary>
        public string Query { get; set; }
    }

    public class GetListsBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
    }

    public class GetRolesBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
    }

    public class GetSitesBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
    }

    public class GetUsersBinder : SessionControlBinder
    {
        public string Dataset { get; set; }
        public string RDataset { get; set; }
        public string Id { get; set; }
        public string RId { get; set; }
    }

    public class GetViewsBinder : SessionControlBinder
    {
        public string List { get; set; }
        public string RList { get; set; }
        /// <summary>
        /// The dataset name here is ResultDataset, with RResultDataset as its twin, where most Get
        /// binders use Dataset and RDataset.
        /// </summary>
        public string ResultDataset { get; set; }
        public string RResultDataset { get; set; }
    }

    public class GetWorkflowInstancesBinder : SessionControlBinder
    {
        public string ItemID { get; set; }
        /// <summary>
        /// The int twin of the string ItemID: raw "12" pairs with RItemID 12, and RItemID is 0
        /// until set.
        /// </summary>
        public int RItemID { get; set; }
        public string ListTitle { get; set; }
        public string RListTitle { get; set; }
        public string ResultDataset { get; set; }
        /// <summary>
        /// Defaults to WorkflowInstanceScope.Site, the enum's 0 member.
        /// </summary>
        public WorkflowInstanceScope Scope { get; set; }
        public string RWorkflowID { get; set; }
        public string WorkflowID { get; set; }
        public string RResultDataset { get; set; }
    }

    public class GetWorkflowsBinder : SessionControlBinder
    {
        public string List { get; set; }
        public string RList { get; set; }
        public string ResultDataset { get; set; }
        /// <summary>
        /// Defaults to WorkflowType.Site.
        /// </summary>
        public WorkflowType WorkflowType { get; set; }
        public string RResultDataset { get; set; }
    }

    /// <summary>
    /// Standalone: a SiteURL and a result dataset name, each with an R twin, and no connection
    /// settings.
    /// </summary>
    public class ListAuditLogsBinder
    {
        public string ResultDataset { get; set; }
        public string RSiteURL { get; set; }
        public string SiteURL { get; set; }
        public string RResultDataset { get; set; }
    }

    /// <summary>
    /// Standalone; UserFilter defaults to Login, and SiteURL has no R twin here, while User and
    /// ResultDataset do.
    /// </summary>
    public class ListUserAlertsBinder
    {
        public string ResultDataset { get; set; }
        public string SiteURL { get; set; }
        public string RUser { get; set; }
        public string User { get; set; }
        public UserAlertFilter UserFilter { get; set; }
        public string RResultDataset { get; set; }
    }

    public class MoveFileBinder : SessionControlBinder
    {
        public string Destination { get; set; }
        public string RDestination { get; set; }
        /// <summary>
        /// Defaults to MoveOperation.None. ObjectModelClient.Move takes the operation as a string
        /// and sends Overwrite true only for the exact text "Overwrite", the name of this enum's
        /// other member.
        /// </summary>
        public MoveOperation MoveOperation { get; set; }
        public string RURL { get; set; }
        public string URL { get; set; }
    }

    public class RemoveFromRoleBinder : SessionControlBinder
    {
        /// <summary>
        /// Only Login has an R twin; Id, ItemId and List have none.
        /// </summary>
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string List { get; set; }
        public string Login { get; set; }
        public string RLogin { get; set; }
    }

    public class RemoveListItemBinder : SessionControlBinder
    {
        /// <summary>
        /// Id and Query have no R twins; only List has one.
        /// </summary>
        public string Id { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
        public string Query { get; set; }
    }

    public class RemoveUserFromGroupBinder : SessionControlBinder
    {
        public string ID { get; set; }
        public string RID { get; set; }
        public string User { get; set; }
        /// <summary>
        /// The lower-case userFilter defaults to RemoveUsing.Id, the enum's 0 member; ID has an R
        /// twin, but User does not.
        /// </summary>
        public RemoveUsing userFilter { get; set; }
    }

    public class RenameFolderBinder : SessionControlBinder
    {
        public string Folder { get; set; }
        public string RFolder { get; set; }
        public string Library { get; set; }
        public string RLibrary { get; set; }
        public string NewName { get; set; }
        public string RNewName { get; set; }
        /// <summary>
        /// As in CreateFolderBinder, URL has no R twin. As the url argument of
        /// ObjectModelClient.RenameFolder, a blank value names Folder in the library's root, and a
        /// folder URL has "/" and Folder appended after its trailing slashes are trimmed.
        /// </summary>
        public string URL { get; set; }
    }

    /// <summary>
    /// Standalone; holds both a SiteURL and a RestoreURL, and only RestoreURL and BackupFile have R
    /// twins. Overwrite defaults to false.
    /// </summary>
    public class RestoreSiteBinder
    {
        public string BackupFile { get; set; }
        public string RBackupFile { get; set; }
        public string ContentDatabase { get; set; }
        public bool Overwrite { get; set; }
        public string RestoreURL { get; set; }
        public string SiteURL { get; set; }
        public string RRestoreURL { get; set; }
    }

    public class ResumeWorkflowBinder : SessionControlBinder
    {
        public string InstanceID { get; set; }
        public string RInstanceID { get; set; }
    }

    public class SearchSitesBinder : SessionControlBinder
    {
        public string Query { get; set; }
        public string RQuery { get; set; }
        public string ResultDataset { get; set; }
        public string RowLimit { get; set; }
        public bool TrimDuplicates { get; set; }
        public string RResultDataset { get; set; }
        /// <summary>
        /// The int twin of the string RowLimit, 0 until set; Query and ResultDataset have R twins
        /// too.
        /// </summary>
        public int RRowLimit { get; set; }
    }

    public class StartWorkflowBinder : SessionControlBinder
    {
        public string ItemID { get; set; }
        /// <summary>
        /// The int twin of the string ItemID, 0 until set; WorkflowType defaults to Site.
        /// </summary>
        public int RItemID { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
        public string ResultVariable { get; set; }
        public string RWorkflowName { get; set; }
        public string WorkflowName { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so parameters can be added to a new binder
        /// directly.
        /// </summary>
        public List<Parameter> WorkflowParameters { get; set; } = new List<Parameter>();
        public WorkflowType WorkflowType { get; set; }
        public string RResultVariable { get; set; }
    }

    public class SuspendWorkflowBinder : SessionControlBinder
    {
        public string InstanceID { get; set; }
        public string RInstanceID { get; set; }
    }

    public class TerminateWorkflowBinder : SessionControlBinder
    {
        public string InstanceID { get; set; }
        public string RInstanceID { get; set; }
    }

    public class UndoCheckOutBinder : SessionControlBinder
    {
        /// <summary>
        /// Spelled Url and RUrl here, where the other file binders use URL and RURL; C# names are
        /// case-sensitive, so these are different property names.
        /// </summary>
        public string RUrl { get; set; }
        public string Url { get; set; }
    }

    public class UpdateGroupBinder : SessionControlBinder
    {
        public string Description { get; set; }
        public string ID { get; set; }
        public string RID { get; set; }
        /// <summary>
        /// Title and Description have no R twins; only ID has one.
        /// </summary>
        public string Title { get; set; }
    }

    public class UpdateListBinder : SessionControlBinder
    {
        public string Description { get; set; }
        public bool EnableAttachment { get; set; }
        public bool EnableFolderCreation { get; set; }
        public bool EnableVersioning { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
        public string NewTitle { get; set; }
        /// <summary>
        /// QuickLaunch is a plain bool here, where CreateListBinder uses the three-way
        /// QuickLaunchOption; every bool defaults to false.
        /// </summary>
        public bool QuickLaunch { get; set; }
        /// <summary>
        /// RemoveColumns is a single string with no R twin, and List is the only value in this
        /// class with an R twin.
        /// </summary>
        public string RemoveColumns { get; set; }
    }

    public class UpdateListItemBinder : SessionControlBinder
    {
        /// <summary>
        /// Starts empty rather than null, like AddListItemBinder's DataList.
        /// </summary>
        public List<CellDataConstruct> DataList { get; set; } = new List<CellDataConstruct>();
        public string ID { get; set; }
        public string RID { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
    }

    public class UpdateRoleBinder : SessionControlBinder
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public string RName { get; set; }
        public string NewName { get; set; }
        public string Order { get; set; }
        /// <summary>
        /// Only Name has an R twin; NewName, Description, Order and Permission have none, so
        /// Permission differs from CreateRoleBinder here.
        /// </summary>
        public string Permission { get; set; }
    }

    public class UpdateSiteBinder : SessionControlBinder
    {
        public string Description { get; set; }
        public string Title { get; set; }
        public string RURL { get; set; }
        public string URL { get; set; }
    }

    /// <summary>
    /// Standalone; AlertEvent, AlertFrequency and AlertType default to NoChange, the 0 member of
    /// each update enum, and UserFilter defaults to Login.
    /// </summary>
    public class UpdateUserAlertBinder
    {
        public UserAlertUpdateEventType AlertEvent { get; set; }
        public UserAlertUpdateFrequency AlertFrequency { get; set; }
        public UserAlertUpdateDelivery AlertType { get; set; }
        public string ID { get; set; }
        public string RID { get; set; }
        public string SiteURL { get; set; }
        public string Title { get; set; }
        public string RUser { get; set; }
        public string User { get; set; }
        public UserAlertFilter UserFilter { get; set; }
    }

    public class UpdateViewBinder : SessionControlBinder
    {
        public string Columns { get; set; }
        public bool IsDefault { get; set; }
        public string List { get; set; }
        public string RList { get; set; }
        public string NewView { get; set; }
        public string Query { get; set; }
        public string RowLimit { get; set; }
        public string RView { get; set; }
        public string View { get; set; }
        /// <summary>
        /// RowLimit is text and RRowLimit its int twin, 0 until set; NewView, Columns and Query
        /// have no twins.
        /// </summary>
        public int RRowLimit { get; set; }
    }

    public class UploadFilesBinder : SessionControlBinder
    {
        /// <summary>
        /// AttributesBinder and both DateTimeBinder bounds start as new objects, so none is null on
        /// a new binder.
        /// </summary>
        public AttributesBinder AttributesBinder { get; set; } = new AttributesBinder();
        public string ExcludeMask { get; set; }
        public string ExcludeRegularExpression { get; set; }
        public bool HasIfNewerThan { get; set; }
        public bool HasIfOlderThan { get; set; }
        public DateTimeBinder IfNewerThan { get; set; } = new DateTimeBinder();
        public DateTimeBinder IfOlderThan { get; set; } = new DateTimeBinder();
        public bool IncludeSubFolders { get; set; }
        public bool IsOverwrite { get; set; }
        public string LocalFiles { get; set; }
        public string RLocalFiles { get; set; }
        public bool MatchCase { get; set; }
        public bool OverwriteIfExist { get; set; }
        public bool PreserveFolderStructure { get; set; }
        public string RemoteFiles { get; set; }
        /// <summary>
        /// ResetArchiveFlag and MatchCase default to false, as do the other flags.
        /// </summary>
        public bool ResetArchiveFlag { get; set; }
        public string ResultDataset { get; set; }
        public string RSource { get; set; }
        /// <summary>
        /// Source, LocalFiles, RemoteFiles and URL have R twins; ResultDataset and the exclude
        /// settings do not.
        /// </summary>
        public string Source { get; set; }
        public string RURL { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// Defaults to UploadType.Local, the enum's 0 member.
        /// </summary>
        public UploadType UploadType { get; set; }
        public string RRemoteFiles { get; set; }
    }
}
