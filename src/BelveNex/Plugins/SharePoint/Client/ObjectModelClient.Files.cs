using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10.Filter;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        private static string FileApi(string url)
        {
            return "_api/web/GetFileByServerRelativeUrl('" + Escape(url) + "')";
        }

        private static string FolderApi(string url)
        {
            return "_api/web/GetFolderByServerRelativeUrl('" + Escape(url) + "')";
        }

        /// <summary>A name in the folder at a URL, or the name alone (in the library's root) where the URL is blank.</summary>
        private static string InFolder(string url, string name)
        {
            return string.IsNullOrEmpty(url) ? name : url.TrimEnd('/') + "/" + name;
        }

        public string GetLibraryRelativeUrl(string library)
        {
            return (string)Request("GET", ListPath(library) + "/RootFolder")["ServerRelativeUrl"];
        }

        public bool FolderExist(string folder)
        {
            return (bool)Request("GET", FolderApi(folder) + "/Exists");
        }

        public void CreateNestedFolder(string library, string folder)
        {
            CreateFolder(library, null, folder);
        }

        public bool FileExist(string url)
        {
            return (bool)Request("GET", FileApi(url) + "/Exists");
        }

        public void UploadFile(string localFile, string url, bool overwrite)
        {
            Send("PUT", FileApi(url) + "?overwrite=" + overwrite, File.ReadAllBytes(localFile));
        }

        /// <summary>The files in the folder (and below it with SubFolder) whose name and time pass the filter, its mask in Source.</summary>
        public List<FileConstruct> GetRemoteFileList(string library, string folder, FilterConstruct filter)
        {
            return Request("GET", FolderApi(folder) + "/Files?recursive=" + filter.SubFolder).ToObject<List<FileConstruct>>()
                .Where(f => filter.Matches(Path.GetFileName(f.FullName), f.ModifiedDate, filter.Source)).ToList();
        }

        public void DownloadFile(string url, string localFile)
        {
            File.WriteAllBytes(localFile, Send("GET", FileApi(url) + "/$value", null));
        }

        public DataSet GetFolders(string library)
        {
            return ToDataSet(Request("GET", ListPath(library) + "/Folders"));
        }

        /// <summary>Makes the folder, and any missing folder above it, under the folder at url or the library's root.</summary>
        public void CreateFolder(string library, string url, string folder)
        {
            Request("POST", ListPath(library) + "/Folders", new { Url = InFolder(url, folder) });
        }

        public void DeleteFolder(string folderUrl)
        {
            Request("DELETE", FolderApi(folderUrl));
        }

        /// <summary>Renames the folder of that name under the folder at url or the library's root.</summary>
        public void RenameFolder(string library, string folder, string newName, string url)
        {
            Request("POST", ListPath(library) + "/Folders/Rename", new { Url = InFolder(url, folder), NewName = newName });
        }

        public DataSet GetFiles(string library, string caml)
        {
            return ToDataSet(Request("POST", ListPath(library) + "/GetFiles", new { Caml = caml }));
        }

        public void DeleteFile(string url)
        {
            Request("DELETE", FileApi(url));
        }

        public void Copy(string url, string destination, bool overwrite)
        {
            Request("POST", FileApi(url) + "/CopyTo", new { Destination = destination, Overwrite = overwrite });
        }

        public void Move(string url, string destination, string moveOperation)
        {
            Request("POST", FileApi(url) + "/MoveTo", new { Destination = destination, Overwrite = moveOperation == "Overwrite" });
        }

        public void CheckOut(string url)
        {
            Request("POST", FileApi(url) + "/CheckOut", new { });
        }

        public void UndoCheckOut(string url)
        {
            Request("POST", FileApi(url) + "/UndoCheckOut", new { });
        }

        /// <summary>Checks the file in; a local source file, where one is given, becomes its content first.</summary>
        public void CheckIn(string source, string url, string comment, string checkinType)
        {
            if (!string.IsNullOrEmpty(source))
                UploadFile(source, url, true);
            Request("POST", FileApi(url) + "/CheckIn", new { Comment = comment, Type = checkinType });
        }
    }
}
