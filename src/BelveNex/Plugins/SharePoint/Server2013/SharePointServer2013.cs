using System.Collections.Generic;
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

    public class SharePointServer2013 : ISharePointServer
    {
        public void BackupSite(string siteUrl, string backupFile)
        {
            throw new System.NotImplementedException();
        }

        public void RestoreSite(string siteUrl, string restoreUrl, string backupFile, string contentDatabase, bool overwrite)
        {
            throw new System.NotImplementedException();
        }

        public List<AuditConstruct> ListSiteAuditLogs(string siteUrl)
        {
            throw new System.NotImplementedException();
        }

        public void CreateUserAlert(string siteUrl, UserAlertConstruct alert)
        {
            throw new System.NotImplementedException();
        }

        public void UpdateUserAlert(string siteUrl, string alertId, UserAlertConstruct alert)
        {
            throw new System.NotImplementedException();
        }

        public void DeleteUserAlert(string siteUrl, string alertId, string userLogin, string userEmail)
        {
            throw new System.NotImplementedException();
        }

        public List<UserAlertDatasetConstruct> ListUserAlerts(string siteUrl, string userLogin, string userEmail)
        {
            throw new System.NotImplementedException();
        }
    }
}
