/*
 * Holds the values that the SharePoint client sends as JSON request bodies or reads back from JSON
 * answers, plus the connection settings that Send and Authenticate read for each request. Property
 * names serve as JSON names, so renaming one changes what the server receives or what is read
 * back.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Actions;

namespace BelveNex.Plugins.SharePoint.Constructs
{
    /// <summary>A connection to a site, kept as a session or built for one step; Timeout in seconds, 0 for the default.</summary>
    public class ServerConstruct
    {
        /// <summary>
        /// Send trims trailing slashes and adds one before the path, so a site URL with or without
        /// a final slash gives the same request URL.
        /// </summary>
        public string SiteURL { get; set; }
        public ServerType Version { get; set; }
        /// <summary>
        /// Compared without regard to case: Anonymous sends no credentials, Forms signs in through
        /// the authentication service, and any other value, null included, sends a Basic header or
        /// the default credentials.
        /// </summary>
        public string AuthenticationMode { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// When set, the Basic login becomes DomainName\Username; the forms sign-in sends only the
        /// user name and password.
        /// </summary>
        public string DomainName { get; set; }
        /// <summary>
        /// Multiplied by 1000 to give the request's milliseconds; 0 or a negative value keeps the
        /// request's own default.
        /// </summary>
        public int Timeout { get; set; }
        /// <summary>
        /// When true, the validation callback accepts any server certificate.
        /// </summary>
        public bool IgnoreServerCertificate { get; set; }
        /// <summary>
        /// A certificate file loaded with X509Certificate and attached as a client certificate;
        /// null or empty attaches none.
        /// </summary>
        public string Certificate { get; set; }
        /// <summary>
        /// Null is treated as a new ProxyConstruct.
        /// </summary>
        public ProxyConstruct Proxy { get; set; }
    }

    public class ProxyConstruct
    {
        /// <summary>
        /// None sends directly, InternetExplorer uses the system proxy, and Custom uses Server and
        /// Port; any other value leaves the request's own proxy.
        /// </summary>
        public ProxyType Type { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// A custom proxy gets credentials only when Username is non-empty.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class FileConstruct
    {
        public string FullName { get; set; }
        public long Size { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string OutputFileName { get; set; }
        public bool Result { get; set; }
        public string Error { get; set; }
    }

    public class SiteConstruct
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string Language { get; set; }
        public DateTime Created { get; set; }
        public string WebTemplate { get; set; }
        public bool UseSamePermissionsAsParentSite { get; set; }
    }

    public class SearchConstruct
    {
        public string Query { get; set; }
        /// <summary>
        /// RowLimit and TrimDuplicates go into the query string as they are; a bool is written as
        /// True or False.
        /// </summary>
        public int RowLimit { get; set; }
        public bool TrimDuplicates { get; set; }
    }

    public class SearchResultConstruct
    {
        public string Author { get; set; }
        public bool IsDocument { get; set; }
        public string Path { get; set; }
        public string SiteName { get; set; }
        public long Size { get; set; }
        public string Title { get; set; }
        public DateTime Write { get; set; }
    }

    public class ListConstruct
    {
        public string Title { get; set; }
        public string NewTitle { get; set; }
        public string Description { get; set; }
        public string BaseTemplate { get; set; }
        public string QuickLaunch { get; set; }
        public string EnableAttachments { get; set; }
        public string EnableFolderCreation { get; set; }
        public string EnableVersioning { get; set; }
        public List<ColumnConstruct> Fields { get; set; }
        public string RemoveColumns { get; set; }
    }

    /// <summary>A column as SharePoint's field schema XML.</summary>
    public class ColumnConstruct
    {
        public string SchemaXml { get; set; }
    }

    public class FieldConstruct
    {
        public string InternalName { get; set; }
        public string ColumnName { get; set; }
        public string Type { get; set; }
        public bool Required { get; set; }
    }

    /// <summary>A field's value; Name is the field's display or internal name.</summary>
    public class CellDataConstruct
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ViewConstruct
    {
        public string Title { get; set; }
        public bool IsDefaultView { get; set; }
        public string ViewFields { get; set; }
        public string Query { get; set; }
        public int RowLimit { get; set; }
    }

    /// <summary>A view's new settings; a blank Title keeps the current one.</summary>
    public class UpdateViewConstruct
    {
        public string Title { get; set; }
        public bool IsDefaultView { get; set; }
        public string ViewFields { get; set; }
        public string Query { get; set; }
        public int RowLimit { get; set; }
    }

    public class RoleConstruct
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Permissions { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// CreateRole sends this with the rest of the construct, but UpdateRole leaves it out.
        /// </summary>
        public string RoleType { get; set; }
    }

    public class PermissionConstruct
    {
        public string RoleName { get; set; }
        public string LoginName { get; set; }
        public int GroupId { get; set; }
        /// <summary>
        /// Site addresses the web, Item addresses ListItemId in ListTitle, and any other value
        /// addresses the list in ListTitle. The whole construct is also the request body.
        /// </summary>
        public PermissionObject AddTo { get; set; }
        public string ListTitle { get; set; }
        public int ListItemId { get; set; }
        public bool BreakRoleInheritance { get; set; }
        public bool CopyRoleAssignments { get; set; }
        public bool ClearSubscopes { get; set; }
    }

    public class GroupConstruct
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string OwnerTitle { get; set; }
        public string RoleType { get; set; }
    }

    public class UserConstruct
    {
        /// <summary>
        /// Held as text, but RemoveUserFromGroup parses it with int.Parse, so a non-numeric value
        /// throws.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; }
        public string LoginName { get; set; }
        public string Email { get; set; }
    }

    public class UserAlertConstruct
    {
        public string Title { get; set; }
        public string List { get; set; }
        public string ItemID { get; set; }
        public string DeliveryChannel { get; set; }
        public string EventType { get; set; }
        public string AlertFrequency { get; set; }
        public string UserLogin { get; set; }
        public string UserEmail { get; set; }
    }
}
