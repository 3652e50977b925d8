/*
 * Runs site-level server jobs (backup, restore, reading the audit log and managing per-user
 * alerts) by sending GET, POST or DELETE calls to paths under "_admin/" relative to a site URL.
 * Each public method builds a fresh client for that site and sends one call. It then discards the
 * reply, writes it to a file, or converts it to a list of the result classes declared here. The
 * alert calls share one path builder, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelveNex.Plugins.SharePoint.Client;
using BelveNex.Plugins.SharePoint.Constructs;

namespace BelveNex.Plugins.SharePoint.Server2013
{
    /// <summary>The jobs that run on the SharePoint server itself, for the site at a URL.</summary>
    public interface ISharePointServer
    {
        void BackupSite(string siteUrl, string backupFile);
        void RestoreSite(string siteUrl, string restoreUrl, string backupFile, string contentDatabase, bool overwrite);
        List<AuditConstruct> ListSiteAuditLogs(string siteUrl);
        void CreateUserAlert(string siteUrl, UserAlertConstruct alert);
        void UpdateUserAlert(string siteUrl, string alertId, UserAlertConstruct alert);
        void DeleteUserAlert(string siteUrl, string alertId, string userLogin, string userEmail);
        List<UserAlertDatasetConstruct> ListUserAlerts(string siteUrl, string userLogin, string userEmail);
    }

    /// <summary>
    /// One audit-log entry as the audit call returns it; ListSiteAuditLogs converts the reply into
    /// a list of these.
    /// </summary>
    public class AuditConstruct
    {
        public string DocumentLocation { get; set; }
        public string Event { get; set; }
        public string EventData { get; set; }
        public string EventName { get; set; }
        public string EventSource { get; set; }
        public string ItemId { get; set; }
        public string ItemType { get; set; }
        public string LocationType { get; set; }
        public string MachineIP { get; set; }
        public string MachineName { get; set; }
        public System.DateTime Occurred { get; set; }
        public string SiteId { get; set; }
        public string SourceName { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// One alert as the alert listing returns it. It is kept apart from UserAlertConstruct, which
    /// is what create and update send.
    /// </summary>
    public class UserAlertDatasetConstruct
    {
        public string AlertFrequency { get; set; }
        public string AlertType { get; set; }
        public bool AlwaysNotify { get; set; }
        public string DeliveryChannels { get; set; }
        public string EventType { get; set; }
        public string Filter { get; set; }
        public string ID { get; set; }
        public string Item { get; set; }
        public int ItemID { get; set; }
        public string List { get; set; }
        public string ListID { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// The server-side jobs over the plug-in's one request helper, on the site URL's "_admin/" calls
    /// with the process's default credentials.
    /// </summary>
    public class SharePointServer2013 : ISharePointServer
    {
        /// <summary>
        /// A new client with a default-constructed ProxyConstruct on every call; nothing is cached
        /// between jobs.
        /// </summary>
        private static ObjectModelClient Client(string siteUrl)
        {
            return new ObjectModelClient(new ServerConstruct { SiteURL = siteUrl, Proxy = new ProxyConstruct() });
        }

        private static string Alert(string alertId, string userLogin, string userEmail)
        {
            return "_admin/alerts" + (alertId == null ? "" : "('" + Uri.EscapeDataString(alertId) + "')")
                + "?login=" + Uri.EscapeDataString(userLogin ?? "") + "&email=" + Uri.EscapeDataString(userEmail ?? "");
        }

        public void BackupSite(string siteUrl, string backupFile)
        {
            // The reply's bytes become the whole backup file; File.WriteAllBytes replaces any file
            // already at that path.
            File.WriteAllBytes(backupFile, Client(siteUrl).Send("GET", "_admin/backup", null));
        }

        public void RestoreSite(string siteUrl, string restoreUrl, string backupFile, string contentDatabase, bool overwrite)
        {
            // The call goes to siteUrl while the target site is restoreUrl. The overwrite flag is
            // written by bool.ToString as "True" or "False", and the whole backup file is read
            // into memory as the request body.
            Client(siteUrl).Send("POST", "_admin/restore?url=" + Uri.EscapeDataString(restoreUrl ?? "") + "&overwrite=" + overwrite, File.ReadAllBytes(backupFile));
        }

        public List<AuditConstruct> ListSiteAuditLogs(string siteUrl)
        {
            return Client(siteUrl).Request("GET", "_admin/audit").ToObject<List<AuditConstruct>>();
        }

        public void CreateUserAlert(string siteUrl, UserAlertConstruct alert)
        {
            // No login or e-mail in the query here; the alert object sent as the body carries the
            // user.
            Client(siteUrl).Request("POST", "_admin/alerts", alert);
        }

        public void UpdateUserAlert(string siteUrl, string alertId, UserAlertConstruct alert)
        {
            // alert must not be null, since its UserLogin and UserEmail are read to build the
            // query.
            Client(siteUrl).Request("POST", Alert(alertId, alert.UserLogin, alert.UserEmail), alert);
        }

        public void DeleteUserAlert(string siteUrl, string alertId, string userLogin, string userEmail)
        {
            Client(siteUrl).Request("DELETE", Alert(alertId, userLogin, userEmail));
        }

        public List<UserAlertDatasetConstruct> ListUserAlerts(string siteUrl, string userLogin, string userEmail)
        {
            return Client(siteUrl).Request("GET", Alert(null, userLogin, userEmail)).ToObject<List<UserAlertDatasetConstruct>>();
        }
    }
}
