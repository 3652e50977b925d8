// The stand-in's views of a list and attachments of an item.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SharePointServer
{
    /// <summary>A list view; ViewFields holds the internal names of its columns.</summary>
    public partial class View
    {
        public string Id = Guid.NewGuid().ToString(), Title, Query = "", Scope = "Default", ViewType = "HTML";
        public bool IsDefaultView;
        public int RowLimit = 30;
        public List<string> ViewFields = new List<string>();
    }

    public partial class SpList
    {
        /// <summary>
        /// Every list, a document library included, starts with this same one-column "All Items"
        /// view, whereas SharePoint's default views depend on the list type; a library's default
        /// view there is "All Documents", with the file name among its columns.
        /// </summary>
        public List<View> Views = new List<View> { new View { Title = "All Items", IsDefaultView = true, ViewFields = { "Title" } } };
    }

    public partial class Attachment
    {
        public string Name;
        public byte[] Content;
        public DateTime Created = DateTime.Now, Modified = DateTime.Now;
    }

    public partial class Item
    {
        public List<Attachment> Attachments = new List<Attachment>();
    }

    public partial class Server
    {
        private const string ViewAreaListRoute = @"web/lists/GetByTitle\('(?<list>[^']*)'\)";
        private const string ListViewsRoute = ViewAreaListRoute + "/views";
        private const string ListViewRoute = ListViewsRoute + @"/GetByTitle\('(?<view>[^']*)'\)";
        private const string ItemAttachmentsRoute = ViewAreaListRoute + @"/items\((?<id>[^)]*)\)/AttachmentFiles";
        private const string ItemAttachmentRoute = ItemAttachmentsRoute + @"\('(?<name>[^']*)'\)";

        partial void MapViews()
        {
            Map("GET", ListViewsRoute, c => GetList(c.Web, c["list"]).Views.Select(v => new
            {
                ID = v.Id, v.IsDefaultView, v.RowLimit, v.Scope, v.Title,
                ViewFields = string.Join(",", v.ViewFields), ViewQuery = v.Query, v.ViewType
            }));
            Map("POST", ListViewsRoute, c =>
            {
                var list = GetList(c.Web, c["list"]);
                var view = new View();
                SetView(list, view, c.Body);
                list.Views.Add(view);
                return null;
            });
            Map("POST", ListViewRoute, c =>
            {
                var list = GetList(c.Web, c["list"]);
                SetView(list, GetView(list, c["view"]), c.Body);
                return null;
            });
            Map("DELETE", ListViewRoute, c =>
            {
                var list = GetList(c.Web, c["list"]);
                list.Views.Remove(GetView(list, c["view"]));
                return null;
            });

            Map("GET", ItemAttachmentsRoute, c =>
            {
                var list = GetList(c.Web, c["list"]);
                var item = AttachmentsItem(c);
                return item.Attachments.Select(a => new { a.Name, ServerRelativeUrl = AttachmentUrl(list, item, a.Name), a.Created, a.Modified });
            });
            Map("POST", ItemAttachmentsRoute + @"/add\(FileName='(?<name>[^']*)'\)", c =>
            {
                var item = AttachmentsItem(c);
                var attachment = FindAttachment(item, c["name"]);
                if (attachment == null)
                    item.Attachments.Add(attachment = new Attachment { Name = c["name"] });
                else if (c.Query("overwrite") != "true")
                    throw new SPException("A file with the name '" + AttachmentUrl(GetList(c.Web, c["list"]), item, attachment.Name) + "' already exists.");
                attachment.Content = c.Data;
                attachment.Modified = DateTime.Now;
                return null;
            });
            Map("GET", ItemAttachmentRoute + @"/\$value", c => GetAttachment(c).Content);
            Map("DELETE", ItemAttachmentRoute, c =>
            {
                AttachmentsItem(c).Attachments.Remove(GetAttachment(c));
                return null;
            });
        }

        /// <summary>
        /// Applies a view's settings, its columns checked first; a blank title, column list or query
        /// keeps the current one, and a new default view takes the mark from the old one.
        /// </summary>
        private void SetView(SpList list, View view, JObject body)
        {
            Func<string, string, string> keep = (name, current) => string.IsNullOrWhiteSpace((string)body[name]) ? current : (string)body[name];
            var fields = keep("ViewFields", null);
            if (fields != null)
                view.ViewFields = fields.Split(',').Select(f => GetField(list, f.Trim()).InternalName).ToList();
            view.Title = keep("Title", view.Title);
            view.Query = keep("Query", view.Query);
            view.RowLimit = (int)body["RowLimit"];
            if ((bool)body["IsDefaultView"])
            {
                list.Views.ForEach(v => v.IsDefaultView = false);
                view.IsDefaultView = true;
            }
        }

        private View GetView(SpList list, string title)
        {
            var view = list.Views.FirstOrDefault(v => string.Equals(v.Title, title, StringComparison.OrdinalIgnoreCase));
            if (view == null)
                throw new SPException("The specified view is invalid.", 404);
            return view;
        }

        private Item AttachmentsItem(Call c)
        {
            int id;
            return GetItem(GetList(c.Web, c["list"]), int.TryParse(c["id"], out id) ? id : 0);
        }

        private static Attachment FindAttachment(Item item, string name)
        {
            return item.Attachments.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private Attachment GetAttachment(Call c)
        {
            var attachment = FindAttachment(AttachmentsItem(c), c["name"]);
            if (attachment == null)
                throw new SPException("File Not Found.", 404);
            return attachment;
        }

        private static string AttachmentUrl(SpList list, Item item, string name)
        {
            return list.RootFolder + "/Attachments/" + item.Id + "/" + name;
        }
    }
}
