// The stand-in's server-side calls ("_admin/"): backup and restore of a site's whole state, the
// audit log that each change adds to, and alerts per user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace SharePointServer
{
    public partial class Web
    {
        public List<AuditEntry> AuditLog = new List<AuditEntry>();
        public List<Alert> Alerts = new List<Alert>();
        public int NextAlertId = 1;
    }

    public class AuditEntry
    {
        public string DocumentLocation, Event, EventData, EventName, EventSource, ItemId, ItemType, LocationType, MachineIP, MachineName, SiteId, SourceName, UserId;
        public DateTime Occurred = DateTime.UtcNow;
    }

    /// <summary>
    /// A user's alert on a list or one of its items; User is the login or e-mail that it was made
    /// for. Its ID counts up within the site, so that a task file can name it.
    /// </summary>
    public class Alert
    {
        public string ID, AlertFrequency, AlertType, DeliveryChannels, EventType, Filter = "", Item, List, ListID, Status = "On", Title, User;
        public bool AlwaysNotify;
        public int ItemID;
    }

    public partial class Server
    {
        /// <summary>Lists are made anew from a backup; dictionaries are filled in place, keeping their comparers.</summary>
        private class Restorer : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
            {
                var property = base.CreateProperty(member, serialization);
                property.ObjectCreationHandling = typeof(IDictionary).IsAssignableFrom(property.PropertyType) ? ObjectCreationHandling.Reuse : ObjectCreationHandling.Replace;
                return property;
            }
        }

        partial void MapServer()
        {
            Map("GET", "backup", c => c.Web);
            Map("POST", "restore", c => Restore(c.Query("url"), c.Query("overwrite") == "True", JObject.Parse(Encoding.UTF8.GetString(c.Data))));
            Map("GET", "audit", c => c.Web.AuditLog);
            Map("GET", "alerts", c => c.Web.Alerts.Where(a => Owns(a, c.Query("login"), c.Query("email"))));
            Map("POST", "alerts", c =>
            {
                var list = GetList(c.Web, (string)c.Body["List"]);
                var id = (string)c.Body["ItemID"];
                int n;
                var item = string.IsNullOrEmpty(id) ? null : GetItem(list, int.TryParse(id, out n) ? n : 0);
                var alert = new Alert
                {
                    ID = new Guid(c.Web.NextAlertId++, 0, 0, new byte[8]).ToString(),
                    User = string.IsNullOrEmpty((string)c.Body["UserLogin"]) ? (string)c.Body["UserEmail"] : (string)c.Body["UserLogin"],
                    List = list.Title, ListID = list.Id, Title = list.Title, AlertType = item == null ? "List" : "ListItem",
                    ItemID = item?.Id ?? 0, Item = item == null ? null : Convert.ToString(Value(item, "Title"))
                };
                c.Web.Alerts.Add(Set(alert, c.Body));
                return alert;
            });
            Map("POST", @"alerts\('(?<id>[^']*)'\)", c => Set(GetAlert(c), c.Body));
            Map("DELETE", @"alerts\('(?<id>[^']*)'\)", c => c.Web.Alerts.Remove(GetAlert(c)));
        }

        /// <summary>The site from a backup made again at a path, absolute or server-relative, with the URLs in it re-rooted there.</summary>
        private object Restore(string url, bool overwrite, JObject backup)
        {
            Uri uri;
            var path = Uri.UnescapeDataString(Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url).TrimEnd('/');
            var old = FindWeb(path);
            if (old != null && !overwrite)
                throw new SPException("The Web site address \"" + path + "\" is already in use.");
            var parent = old == Root ? null : ParentWeb(path);
            var from = new Regex("^(" + Regex.Escape(BaseUri.GetLeftPart(UriPartial.Authority)) + ")?" + Regex.Escape((string)backup["Path"]) + "(?=/)", RegexOptions.IgnoreCase);
            var web = Reroot(backup, s => from.Replace(s, "$1" + path)).ToObject<Web>(JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new Restorer() }));
            web.Path = path;
            if (old == Root)
                Root = web;
            else
            {
                parent.Webs.Remove(old);
                parent.Webs.Add(web);
            }
            return null;
        }

        private static JToken Reroot(JToken token, Func<string, string> move)
        {
            if (token is JObject o)
                return new JObject(o.Properties().Select(p => new JProperty(move(p.Name), Reroot(p.Value, move))));
            if (token is JArray a)
                return new JArray(a.Select(t => Reroot(t, move)));
            return token.Type == JTokenType.String ? new JValue(move((string)token)) : token;
        }

        private static bool Owns(Alert alert, string login, string email)
        {
            return string.Equals(alert.User, string.IsNullOrEmpty(login) ? email : login, StringComparison.OrdinalIgnoreCase);
        }

        private static Alert GetAlert(Call call)
        {
            return call.Web.Alerts.FirstOrDefault(a => a.ID == call["id"] && Owns(a, call.Query("login"), call.Query("email")))
                ?? throw new SPException("Value does not fall within the expected range.");
        }

        /// <summary>The settings that the body sets; the others stay.</summary>
        private static Alert Set(Alert alert, JObject body)
        {
            alert.Title = (string)body["Title"] ?? alert.Title;
            alert.DeliveryChannels = (string)body["DeliveryChannel"] ?? alert.DeliveryChannels;
            alert.EventType = (string)body["EventType"] ?? alert.EventType;
            alert.AlertFrequency = (string)body["AlertFrequency"] ?? alert.AlertFrequency;
            return alert;
        }

        /// <summary>An entry in the site's audit log for a change: on a file or folder, a list item, a list or else the site.</summary>
        partial void Audit(Call call, Web web, string rest)
        {
            // SharePoint writes audit entries only for the event types that the site's audit
            // settings turn on; this stub keeps no such settings and adds an entry every time it
            // runs.
            var m = Regex.Match(rest, @"(?<type>File|Folder)\w*Url\('(?<url>[^']*)'\)|GetByTitle\('(?<list>[^']*)'\)(/items\((?<item>\d+)\))?", RegexOptions.IgnoreCase);
            var list = m.Groups["list"].Success ? web.Lists.FirstOrDefault(l => string.Equals(l.Title, m.Groups["list"].Value, StringComparison.OrdinalIgnoreCase)) : null;
            web.AuditLog.Add(new AuditEntry
            {
                DocumentLocation = m.Groups["url"].Success ? m.Groups["url"].Value : list?.RootFolder ?? web.Path + "/",
                Event = new[] { "CheckIn", "CheckOut", "Copy", "Move", "Delete" }.FirstOrDefault(e => rest.IndexOf(e, StringComparison.OrdinalIgnoreCase) >= 0)
                    ?? (call.Request.HttpMethod == "DELETE" ? "Delete" : "Update"),
                EventData = call.Body?.ToString(Formatting.None),
                EventSource = call.User == "SHAREPOINT\\system" ? "ObjectModel" : "SharePoint",
                ItemId = m.Groups["item"].Success ? m.Groups["item"].Value : list?.Id ?? web.Id,
                ItemType = m.Groups["item"].Success ? "ListItem" : list != null ? "List" : m.Groups["type"].Value == "File" ? "Document" : m.Groups["type"].Success ? "Folder" : "Web",
                LocationType = "Url",
                MachineIP = call.Request.RemoteEndPoint?.Address.ToString(),
                MachineName = Environment.MachineName,
                SiteId = Root.Id,
                UserId = call.User
            });
        }
    }
}
