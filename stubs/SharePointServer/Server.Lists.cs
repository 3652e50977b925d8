// The stand-in's lists and items: lists with fields from their schema XML, items with the list's
// values, and the CAML queries of GetListItems and RemoveListItem.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace SharePointServer
{
    public partial class Server
    {
        private const string ListRoute = @"web/lists/GetByTitle\('(?<list>[^']*)'\)";

        partial void MapLists()
        {
            Map("POST", @"web/lists", c =>
            {
                var title = (string)c.Body["Title"];
                var template = (string)c.Body["BaseTemplate"];
                CheckFree(c.Web, title);
                var list = NewList(c.Web, title, (string)c.Body["Description"] ?? "", string.IsNullOrEmpty(template) ? "GenericList" : template, template == "DocumentLibrary" ? 1 : 0);
                Apply(list, c.Body);
                c.Web.Lists.Add(list);
                return null;
            });
            Map("POST", ListRoute, c =>
            {
                var list = GetList(c.Web, c["list"]);
                var title = (string)c.Body["NewTitle"];
                var description = (string)c.Body["Description"];
                if (!string.IsNullOrWhiteSpace(title) && !title.Equals(list.Title, StringComparison.OrdinalIgnoreCase))
                    CheckFree(c.Web, title);
                list.Title = string.IsNullOrWhiteSpace(title) ? list.Title : title;
                list.Description = string.IsNullOrWhiteSpace(description) ? list.Description : description;
                Apply(list, c.Body);
                foreach (var name in ((string)c.Body["RemoveColumns"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    list.Fields.Remove(GetField(list, name.Trim()));
                list.Modified = DateTime.Now;
                return null;
            });
            Map("DELETE", ListRoute, c => c.Web.Lists.Remove(GetList(c.Web, c["list"])));
            Map("GET", ListRoute + "/fields", c => GetList(c.Web, c["list"]).Fields.Select(f => new { f.InternalName, ColumnName = f.Title, f.Type, f.Required }));
            Map("GET", ListRoute + "/items", c =>
            {
                var list = GetList(c.Web, c["list"]);
                List<Field> fields;
                var items = Query(list, c.Query("ViewXml"), out fields);
                fields = fields.Any() ? fields : list.Fields;
                return new { columns = fields.Select(f => f.InternalName), rows = items.Select(i => fields.Select(f => Value(i, f.InternalName))) };
            });
            Map("POST", ListRoute + "/items", c =>
            {
                var list = GetList(c.Web, c["list"]);
                var item = new Item { Id = list.NextId, Author = c.User };
                SetValues(list, item, c);
                list.NextId++;
                list.Items.Add(item);
                return new { item.Id };
            });
            Map("POST", ListRoute + @"/items\((?<id>[^)]*)\)", c =>
            {
                var list = GetList(c.Web, c["list"]);
                int id;
                var item = GetItem(list, int.TryParse(c["id"], out id) ? id : 0);
                SetValues(list, item, c);
                item.Modified = DateTime.Now;
                return null;
            });
            Map("POST", ListRoute + "/items/delete", c =>
            {
                var list = GetList(c.Web, c["list"]);
                var ids = ((string)c.Body["Ids"] ?? "").Split(',').Select(s => s.Trim()).ToList();
                List<Field> fields;
                var items = Query(list, (string)c.Body["ViewXml"], out fields).Where(i => ids.Contains(i.Id.ToString())).ToList();
                list.Items.RemoveAll(items.Contains);
                return null;
            });
        }

        private static void CheckFree(Web web, string title)
        {
            if (web.Lists.Any(l => string.Equals(l.Title, title, StringComparison.OrdinalIgnoreCase)))
                throw new SPException("A list, survey, discussion board, or document library with the specified name already exists in this Web site.  Please choose another title.");
        }

        /// <summary>The launch option and switches, as "YES"/"NO" with enum names or as "True"/"False", and the new fields' schema XML.</summary>
        private static void Apply(SpList list, JObject body)
        {
            var launch = (string)body["QuickLaunch"];
            list.QuickLaunch = string.IsNullOrEmpty(launch) ? list.QuickLaunch : launch == "True" ? "On" : launch == "False" ? "Off" : launch;
            list.EnableAttachments = Switch(body["EnableAttachments"], list.EnableAttachments);
            list.EnableFolderCreation = Switch(body["EnableFolderCreation"], list.EnableFolderCreation);
            list.EnableVersioning = Switch(body["EnableVersioning"], list.EnableVersioning);
            foreach (var column in body["Fields"] as JArray ?? new JArray())
            {
                var schema = XElement.Parse((string)column["SchemaXml"]);
                var title = (string)schema.Attribute("DisplayName") ?? (string)schema.Attribute("Name");
                // Where the schema has no Name, the internal name here is the title with every
                // non-word character removed. SharePoint instead encodes such characters, for
                // example a space as _x0020_.
                list.Fields.Add(new Field
                {
                    Title = title,
                    InternalName = (string)schema.Attribute("Name") ?? Regex.Replace(title, @"[^\w]", ""),
                    Type = (string)schema.Attribute("Type") ?? "Text",
                    Required = string.Equals((string)schema.Attribute("Required"), "TRUE", StringComparison.OrdinalIgnoreCase)
                });
            }
        }

        private static bool Switch(JToken value, bool current)
        {
            var text = (string)value;
            return string.IsNullOrEmpty(text) ? current : text.Equals("YES", StringComparison.OrdinalIgnoreCase) || text.Equals("True", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Each cell's value under its field's internal name, typed by the field's type so that the CAML compares it.</summary>
        private void SetValues(SpList list, Item item, Call c)
        {
            foreach (var cell in c.Body["Cells"])
            {
                var field = GetField(list, (string)cell["Name"]);
                var text = (string)cell["Value"];
                item.Values[field.InternalName] = string.IsNullOrEmpty(text) ? null
                    : field.Type == "Number" || field.Type == "Currency" ? double.Parse(text, CultureInfo.InvariantCulture)
                    : field.Type == "DateTime" ? DateTime.Parse(text, CultureInfo.InvariantCulture)
                    : (object)text;
            }
            item.Editor = c.User;
        }
    }
}
