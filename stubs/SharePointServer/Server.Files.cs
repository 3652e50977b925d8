// The stand-in's folders and files: each is an item of its document library, with its name in
// Values["FileLeafRef"], its server-relative URL in Values["FileRef"] and the URL of the folder
// that holds it in Folder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SharePointServer
{
    /// <summary>A file has Bytes; a folder IsFolder; a file's version is Major.Minor.</summary>
    public partial class Item
    {
        public bool IsFolder;
        public byte[] Bytes;
        public string CheckedOutBy, CheckInComment;
        public int Major = 1, Minor;
    }

    public partial class Server
    {
        partial void MapFiles()
        {
            const string library = @"web/lists/GetByTitle\('(?<list>[^']*)'\)";
            const string file = @"web/GetFileByServerRelativeUrl\('(?<url>.*)'\)";
            const string folder = @"web/GetFolderByServerRelativeUrl\('(?<url>.*)'\)";
            Map("GET", library + "/RootFolder", c => new { ServerRelativeUrl = GetList(c.Web, c["list"]).RootFolder });
            Map("GET", folder + "/Exists", c => FolderExists(c.Web, FileUrl(c)));
            Map("GET", file + "/Exists", c =>
            {
                var item = FindEntry(LibraryOf(c.Web, FileUrl(c)), FileUrl(c));
                return item != null && !item.IsFolder;
            });
            Map("POST", library + "/Folders", c =>
            {
                var list = GetList(c.Web, c["list"]);
                EnsureFolder(c.Web, list, InLibrary(list, (string)c.Body["Url"]), c.User);
                return null;
            });
            Map("GET", library + "/Folders", c => new
            {
                columns = new[] { "Id", "Title", "Url", "Created", "Modified" },
                rows = GetList(c.Web, c["list"]).Items.Where(i => i.IsFolder).Select(i => new object[] { i.Id, Value(i, "FileLeafRef"), FileRef(i), i.Created, i.Modified })
            });
            Map("POST", library + "/Folders/Rename", c =>
            {
                var list = GetList(c.Web, c["list"]);
                var url = InLibrary(list, (string)c.Body["Url"]);
                var to = url.Substring(0, url.LastIndexOf('/') + 1) + (string)c.Body["NewName"];
                PlaceEntry(c.Web, GetEntry(c.Web, url, true), to, false, c.User);
                foreach (var item in list.Items.Where(i => IsUnder(i, url)).ToList())
                {
                    item.Values["FileRef"] = to + FileRef(item).Substring(url.Length);
                    item.Folder = to + item.Folder.Substring(url.Length);
                }
                return null;
            });
            Map("DELETE", folder, c =>
            {
                var item = GetEntry(c.Web, FileUrl(c), true);
                LibraryOf(c.Web, FileUrl(c)).Items.RemoveAll(i => i == item || IsUnder(i, FileUrl(c)));
                return null;
            });
            Map("GET", folder + "/Files", c =>
            {
                var url = FileUrl(c);
                if (!FolderExists(c.Web, url))
                    throw FileNotFound();
                return LibraryOf(c.Web, url).Items.Where(i => i.Bytes != null && (string.Equals(i.Folder, url, StringComparison.OrdinalIgnoreCase) || c.Query("recursive") == "True" && IsUnder(i, url)))
                    .Select(i => new { FullName = FileRef(i), Size = i.Bytes.Length, ModifiedDate = i.Modified });
            });
            Map("POST", library + "/GetFiles", c =>
            {
                List<Field> fields;
                return new
                {
                    columns = new[] { "Id", "Name", "Url", "Size", "Created", "Modified", "Author", "CheckedOutBy", "Version", "CheckInComment" },
                    rows = Query(GetList(c.Web, c["list"]), (string)c.Body["Caml"], out fields).Where(i => i.Bytes != null).Select(i => new object[]
                    {
                        i.Id, Value(i, "FileLeafRef"), FileRef(i), i.Bytes.Length, i.Created, i.Modified, i.Author, i.CheckedOutBy, i.Major + "." + i.Minor, i.CheckInComment
                    })
                };
            });
            // An upload that may overwrite keeps the file's item, with its ID and version.
            Map("PUT", file, c =>
            {
                var overwrite = bool.Parse(c.Query("overwrite"));
                var old = FindEntry(LibraryOf(c.Web, FileUrl(c)), FileUrl(c));
                // An upload that overwrites a file here keeps the old Major and Minor and does not
                // look at CheckedOutBy. SharePoint differs on both: in a library with versioning
                // on, an overwrite adds a version, and SharePoint refuses to save over a file
                // checked out to another user.
                var item = overwrite && old != null && !old.IsFolder ? old : new Item { Author = c.User };
                PlaceEntry(c.Web, item, FileUrl(c), overwrite, c.User);
                item.Bytes = c.Data;
                return null;
            });
            Map("GET", file + @"/\$value", c => GetEntry(c.Web, FileUrl(c), false).Bytes);
            Map("DELETE", file, c => LibraryOf(c.Web, FileUrl(c)).Items.Remove(GetEntry(c.Web, FileUrl(c), false)));
            Map("POST", file + "/CopyTo", c =>
            {
                var item = GetEntry(c.Web, FileUrl(c), false);
                PlaceEntry(c.Web, new Item { Author = c.User, Bytes = item.Bytes }, Destination(c, item), (bool)c.Body["Overwrite"], c.User);
                return null;
            });
            Map("POST", file + "/MoveTo", c =>
            {
                var from = LibraryOf(c.Web, FileUrl(c));
                var item = GetEntry(c.Web, FileUrl(c), false);
                PlaceEntry(c.Web, item, Destination(c, item), (bool)c.Body["Overwrite"], c.User);
                if (LibraryOf(c.Web, FileRef(item)) != from)
                    from.Items.Remove(item);
                return null;
            });
            // A file that is already checked out is simply given to the caller here with no error,
            // unlike SharePoint, which refuses to check out a file that another user has checked
            // out.
            Map("POST", file + "/CheckOut", c => GetEntry(c.Web, FileUrl(c), false).CheckedOutBy = c.User);
            Map("POST", file + "/UndoCheckOut", c => GetCheckedOut(c).CheckedOutBy = null);
            Map("POST", file + "/CheckIn", c =>
            {
                var item = GetCheckedOut(c);
                var type = (string)c.Body["Type"];
                if (type == "MajorCheckIn")
                {
                    item.Major++;
                    item.Minor = 0;
                }
                else if (type == "MinorCheckIn")
                    item.Minor++;
                item.CheckInComment = (string)c.Body["Comment"];
                item.CheckedOutBy = null;
                item.Modified = DateTime.Now;
                item.Editor = c.User;
                return null;
            });
        }

        private static string FileUrl(Call c)
        {
            return c["url"].TrimEnd('/');
        }

        /// <summary>The file of the call, or SharePoint's text where it is not checked out.</summary>
        private Item GetCheckedOut(Call c)
        {
            var item = GetEntry(c.Web, FileUrl(c), false);
            if (item.CheckedOutBy == null)
                throw new SPException("The file \"" + FileUrl(c).TrimStart('/') + "\" is not checked out. You must first check out this document before making changes.", 400);
            return item;
        }

        private static SPException FileNotFound()
        {
            return new SPException("File Not Found.", 404);
        }

        private string FileRef(Item item)
        {
            return Value(item, "FileRef") as string ?? "";
        }

        private bool IsUnder(Item item, string folder)
        {
            return FileRef(item).StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A URL given to a library's call, relative to its root folder unless it starts with '/'.</summary>
        private static string InLibrary(SpList list, string url)
        {
            return (url.StartsWith("/") ? url : list.RootFolder + "/" + url).TrimEnd('/');
        }

        /// <summary>The document library whose root folder holds a URL; null when none does.</summary>
        private static SpList LibraryOf(Web web, string url)
        {
            return web.Lists.FirstOrDefault(l => l.BaseType == 1 && (string.Equals(url, l.RootFolder, StringComparison.OrdinalIgnoreCase)
                || url.StartsWith(l.RootFolder + "/", StringComparison.OrdinalIgnoreCase)));
        }

        private Item FindEntry(SpList list, string url)
        {
            return list == null ? null : list.Items.FirstOrDefault(i => string.Equals(FileRef(i), url, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The file or folder at a URL, or SharePoint's text where there is none.</summary>
        private Item GetEntry(Web web, string url, bool folder)
        {
            var item = FindEntry(LibraryOf(web, url), url);
            if (item == null || item.IsFolder != folder)
                throw FileNotFound();
            return item;
        }

        private bool FolderExists(Web web, string url)
        {
            var list = LibraryOf(web, url);
            var item = FindEntry(list, url);
            return list != null && (string.Equals(url, list.RootFolder, StringComparison.OrdinalIgnoreCase) || item != null && item.IsFolder);
        }

        /// <summary>Makes the folder at a URL of the library and each missing folder above it.</summary>
        private void EnsureFolder(Web web, SpList list, string url, string user)
        {
            if (FolderExists(web, url))
                return;
            if (!url.StartsWith(list.RootFolder + "/", StringComparison.OrdinalIgnoreCase))
                throw FileNotFound();
            EnsureFolder(web, list, url.Substring(0, url.LastIndexOf('/')), user);
            PlaceEntry(web, new Item { IsFolder = true, Author = user }, url, false, user);
        }

        /// <summary>A copy's or move's target: the URL given, or the file's name in the folder given.</summary>
        private string Destination(Call c, Item item)
        {
            var url = ((string)c.Body["Destination"]).TrimEnd('/');
            return FolderExists(c.Web, url) ? url + "/" + Value(item, "FileLeafRef") : url;
        }

        /// <summary>
        /// Puts a file or folder at a URL in an existing folder, into that folder's library; another
        /// file there is replaced only where overwrite allows, a folder never.
        /// </summary>
        private void PlaceEntry(Web web, Item item, string url, bool overwrite, string user)
        {
            var folder = url.Substring(0, url.LastIndexOf('/'));
            if (!FolderExists(web, folder))
                throw FileNotFound();
            var list = LibraryOf(web, folder);
            var old = FindEntry(list, url);
            if (old != null && old != item)
            {
                if (!overwrite || old.IsFolder)
                    throw new SPException("A file with the name " + url.TrimStart('/') + " already exists. It was last modified by " + old.Editor + " on " + old.Modified.ToString("R") + ".");
                list.Items.Remove(old);
            }
            if (!list.Items.Contains(item))
            {
                item.Id = list.NextId++;
                list.Items.Add(item);
            }
            item.Folder = folder;
            item.Values["FileLeafRef"] = url.Substring(url.LastIndexOf('/') + 1);
            item.Values["FileRef"] = url;
            item.Modified = DateTime.Now;
            item.Editor = user;
        }
    }
}
