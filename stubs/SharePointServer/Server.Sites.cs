// The stand-in's sites. A site URL is a name under the called site, a server-relative or an absolute URL.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SharePointServer
{
    /// <summary>A search result, found by its Text.</summary>
    public class SearchHit
    {
        public string Author, Path, SiteName, Title;
        public bool IsDocument;
        public long Size;
        public DateTime Write;
        [JsonIgnore]
        public string Text;
    }

    public partial class Server
    {
        partial void MapSites()
        {
            Map("GET", @"web/webs", c => c.Web.Webs.Select(SiteInfo).ToList());
            Map("POST", @"web/webinfos/add", c =>
            {
                var site = c.Body;
                var path = SitePath(c);
                if (FindWeb(path) != null)
                    throw new SPException("The Web site address \"" + path + "\" is already in use.");
                var parent = ParentWeb(path);
                var web = NewWeb(path, (string)site["Title"], (string)site["Description"], (string)site["WebTemplate"], (string)site["Language"]);
                // Permissions of its own start as a copy of the parent's effective ones.
                web.UniquePermissions = !(bool)site["UseSamePermissionsAsParentSite"];
                web.Assignments = web.UniquePermissions ? CopyOf(SiteAssignments(parent)) : new List<Assignment>();
                parent.Webs.Add(web);
                return SiteInfo(web);
            });
            Map("POST", @"web/webs/update", c =>
            {
                var web = WebAt(SitePath(c));
                web.Title = (string)c.Body["Title"];
                web.Description = (string)c.Body["Description"];
                return null;
            });
            // Removes the site together with all of its subsites, whereas SharePoint refuses to
            // delete a site that still has subsites.
            Map("POST", @"web/webs/delete", c => ParentWeb(SitePath(c)).Webs.Remove(WebAt(SitePath(c))));
            // A hit holds all the query's words; duplicates have the same title, kind and size.
            Map("GET", @"search/query", c =>
            {
                var words = c.Query("querytext").Trim('\'').Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Hits are found live, only under the called site, and are not trimmed by the
                // caller's permissions, whereas SharePoint searches its crawled index and shows
                // each user only what they may read.
                var hits = SiteContent(c.Web).Where(h => words.All(w => h.Text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
                if (bool.Parse(c.Query("trimduplicates")))
                    hits = hits.GroupBy(h => h.Title + h.IsDocument + h.Size).Select(g => g.First());
                var limit = int.Parse(c.Query("rowlimit"));
                return (limit > 0 ? hits.Take(limit) : hits).ToList();
            });
        }

        private object SiteInfo(Web web)
        {
            // Language is sent as the string the site was created with, such as "1033", whereas
            // SharePoint gives a site's Language as a number.
            return new { web.Id, web.Title, web.Description, Url = Url(web), web.Language, web.Created };
        }

        private string Url(Web web)
        {
            return SiteUrl(web).TrimEnd('/');
        }

        /// <summary>The path of the site at the body's Url.</summary>
        private string SitePath(Call c)
        {
            return Uri.UnescapeDataString(new Uri(new Uri(SiteUrl(c.Web)), (string)c.Body["Url"] ?? "").AbsolutePath).TrimEnd('/');
        }

        private Web WebAt(string path)
        {
            return FindWeb(path) ?? throw new SPException("There is no Web named \"" + path + "\".", 404);
        }

        private Web ParentWeb(string path)
        {
            return WebAt(path.Substring(0, path.LastIndexOf('/')));
        }

        private List<Assignment> SiteAssignments(Web web)
        {
            return web.UniquePermissions ? web.Assignments : SiteAssignments(ParentWeb(web.Path));
        }

        private static List<Assignment> CopyOf(IEnumerable<Assignment> assignments)
        {
            return assignments.Select(a => new Assignment { Principal = a.Principal, Roles = a.Roles.ToList() }).ToList();
        }

        /// <summary>The subsites, lists and items (documents too) of a site and its subsites.</summary>
        private IEnumerable<SearchHit> SiteContent(Web web)
        {
            var host = BaseUri.GetLeftPart(UriPartial.Authority);
            foreach (var sub in web.Webs)
                yield return new SearchHit { Path = Url(sub), SiteName = Url(sub), Title = sub.Title, Write = sub.Created, Text = sub.Title + " " + sub.Description };
            foreach (var list in web.Lists)
            {
                yield return new SearchHit { Path = host + list.RootFolder, SiteName = Url(web), Title = list.Title, Write = list.Modified, Text = list.Title + " " + list.Description };
                foreach (var item in list.Items)
                {
                    var document = item.Values.ContainsKey("FileRef");
                    yield return new SearchHit
                    {
                        Author = item.Author, IsDocument = document, SiteName = Url(web), Write = item.Modified,
                        Path = host + (document ? Value(item, "FileRef") : list.RootFolder + "/DispForm.aspx?ID=" + item.Id),
                        Title = Convert.ToString(Value(item, document ? "FileLeafRef" : "Title")),
                        Size = Convert.ToInt64(Value(item, "File_x0020_Size")),
                        Text = string.Join(" ", item.Values.Values)
                    };
                }
            }
            foreach (var hit in web.Webs.SelectMany(SiteContent))
                yield return hit;
        }
    }
}
