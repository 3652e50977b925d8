/*
 * Defines the named choices a SharePoint step's settings can take: error codes, server and
 * authentication kinds, proxy mode, connection source, and options for uploads, downloads, lists,
 * check-ins, workflows and alerts. No member has an explicit value, so each enum is numbered from
 * 0 in declaration order, and an unset enum property on a binder holds its first member. Inserting
 * or reordering members changes those numbers.
 */
namespace BelveNex.Plugins.SharePoint.Actions
{
    /// <summary>The codes of the plug-in's activity errors.</summary>
    public enum SharePointError
    {
        /// <summary>
        /// The 25 codes run from 0 here to 24 at UnableToUploadLocalFiles; the Error-prefixed file
        /// codes and the unprefixed file codes further down are separate values.
        /// </summary>
        ErrorSPError,
        ErrorUnAuthorized,
        ErrorWrongUrl,
        ErrorWrongTitle,
        ErrorConnectionFailed,
        ErrorItemNotExist,
        ErrorListAlreadyExist,
        ErrorViewNotExist,
        ErrorWorkflowNotExist,
        ErrorInvalidWorkflowID,
        ErrorInvalidWorkflowInstanceID,
        ErrorGroupNotFound,
        ErrorGroupAlreadyExist,
        ErrorRoleNotFound,
        ErrorRoleAlreadyExist,
        ErrorActivityNotSupported,
        ErrorFileAlreadyExist,
        ErrorFileNotExist,
        FileAlreadyExist,
        FileNotExist,
        LocalFileNotExist,
        LocalFolderNotExist,
        RemoteFileAlreadyExist,
        NoFilesDownlaoded,
        UnableToUploadLocalFiles
    }

    public enum ServerType
    {
        ObjectModel,
        SharePoint2013Classic,
        SharePointOnline
    }

    public enum ObjectModelAuthMode
    {
        UseDefaultCreds,
        UseCredentials,
        CredentialsWithKdc
    }

    public enum WebServiceAuthMode
    {
        UseDefaultCreds,
        UseCredentials
    }

    public enum ProxyType
    {
        None,
        SystemDefault,
        InternetExplorer,
        Custom
    }

    /// <summary>Where an activity's connection comes from: its own settings or a session.</summary>
    public enum Provider
    {
        /// <summary>
        /// New is 0, so a SessionControlBinder whose ProviderType is never set uses its own
        /// connection settings rather than a session.
        /// </summary>
        New,
        Session
    }

    public enum UploadType
    {
        Local,
        File
    }

    public enum DownloadType
    {
        Files,
        File
    }

    public enum PermissionObject
    {
        Site,
        List,
        Item
    }

    public enum WorkflowType
    {
        Site,
        ListItem
    }

    public enum WorkflowInstanceScope
    {
        Site,
        ListItem,
        Specific
    }

    public enum RemoveUsing
    {
        Id,
        Login,
        UserDisplayName
    }

    public enum UserAlertFilter
    {
        Login,
        Email
    }

    public enum ListTemplateType
    {
        GenericList,
        DocumentLibrary,
        Announcements,
        Contacts,
        Events,
        Tasks,
        Links
    }

    public enum QuickLaunchOption
    {
        DefaultValue,
        On,
        Off
    }

    public enum MoveOperation
    {
        /// <summary>
        /// Overwrite's name is the exact text ObjectModelClient.Move tests its moveOperation string
        /// against; any other text, None included, sends Overwrite false.
        /// </summary>
        None,
        Overwrite
    }

    public enum CheckinType
    {
        MinorCheckIn,
        MajorCheckIn,
        OverwriteCheckIn
    }

    public enum AlertDelivery
    {
        Email,
        Sms
    }

    public enum AlertEventType
    {
        All,
        Add,
        Modify,
        Delete,
        Discussion
    }

    public enum AlertFrequency
    {
        Immediate,
        Daily,
        Weekly
    }

    public enum UserAlertUpdateDelivery
    {
        /// <summary>
        /// NoChange takes 0 in each of the three update enums, which shifts the rest by one against
        /// the create enums: AlertEventType.Add is 1 but UserAlertUpdateEventType.Add is 2, so the
        /// two cannot be converted by casting.
        /// </summary>
        NoChange,
        Email,
        Sms
    }

    public enum UserAlertUpdateEventType
    {
        NoChange,
        All,
        Add,
        Modify,
        Delete,
        Discussion
    }

    public enum UserAlertUpdateFrequency
    {
        NoChange,
        Immediate,
        Daily,
        Weekly
    }
}
