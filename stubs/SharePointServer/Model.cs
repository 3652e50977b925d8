// The SharePoint stand-in's state: sites, their lists, fields and items. Each area of the
// stand-in adds what it keeps through these partial classes.
using System;
using System.Collections.Generic;

namespace SharePointServer
{
    public partial class Web
    {
        public string Id = Guid.NewGuid().ToString();
        public string Path, Title, Description, WebTemplate, Language;
        public DateTime Created = DateTime.Now;
        public List<SpList> Lists = new List<SpList>();
        public List<Web> Webs = new List<Web>();
        public bool UniquePermissions = true;
        public List<Assignment> Assignments = new List<Assignment>();
    }

    public partial class SpList
    {
        public string Id = Guid.NewGuid().ToString();
        public string Title, Description, BaseTemplate, RootFolder, QuickLaunch = "DefaultValue";
        public int BaseType, NextId = 1;
        public bool EnableAttachments = true, EnableFolderCreation, EnableVersioning;
        public DateTime Created = DateTime.Now, Modified = DateTime.Now;
        public List<Field> Fields = new List<Field>();
        public List<Item> Items = new List<Item>();
        public bool UniquePermissions;
        public List<Assignment> Assignments = new List<Assignment>();
    }

    public partial class Field
    {
        public string InternalName, Title, Type;
        public bool Required;
    }

    /// <summary>A list item; Folder is the server-relative URL of the folder that holds it, null for the root.</summary>
    public partial class Item
    {
        public int Id;
        public string Author, Editor, Folder;
        public DateTime Created = DateTime.Now, Modified = DateTime.Now;
        public Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public bool UniquePermissions;
        public List<Assignment> Assignments = new List<Assignment>();
    }

    /// <summary>
    /// The roles that a principal (a login, or "group:" and a group's ID) has at a site, list or
    /// item; a scope without unique permissions inherits its parent's.
    /// </summary>
    public partial class Assignment
    {
        public string Principal;
        public List<string> Roles = new List<string>();
    }
}
