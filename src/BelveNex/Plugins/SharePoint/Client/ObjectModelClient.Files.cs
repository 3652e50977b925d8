using System;
using System.Collections.Generic;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Datasets;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10.Filter;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        public string GetLibraryRelativeUrl(string library)
        {
            throw new NotImplementedException();
        }

        public bool FolderExist(string folder)
        {
            throw new NotImplementedException();
        }

        public void CreateNestedFolder(string library, string folder)
        {
            throw new NotImplementedException();
        }

        public bool FileExist(string url)
        {
            throw new NotImplementedException();
        }

        public void UploadFile(string localFile, string url, bool overwrite)
        {
            throw new NotImplementedException();
        }

        public List<FileConstruct> GetRemoteFileList(string library, string folder, FilterConstruct filter)
        {
            throw new NotImplementedException();
        }

        public void DownloadFile(string url, string localFile)
        {
            throw new NotImplementedException();
        }

        public DataSet GetFolders(string library)
        {
            throw new NotImplementedException();
        }

        public void CreateFolder(string library, string url, string folder)
        {
            throw new NotImplementedException();
        }

        public void DeleteFolder(string folderUrl)
        {
            throw new NotImplementedException();
        }

        public void RenameFolder(string library, string folder, string newName, string url)
        {
            throw new NotImplementedException();
        }

        public DataSet GetFiles(string library, string caml)
        {
            throw new NotImplementedException();
        }

        public void DeleteFile(string url)
        {
            throw new NotImplementedException();
        }

        public void Copy(string url, string destination, bool overwrite)
        {
            throw new NotImplementedException();
        }

        public void Move(string url, string destination, string moveOperation)
        {
            throw new NotImplementedException();
        }

        public void CheckOut(string url)
        {
            throw new NotImplementedException();
        }

        public void UndoCheckOut(string url)
        {
            throw new NotImplementedException();
        }

        public void CheckIn(string source, string url, string comment, string checkinType)
        {
            throw new NotImplementedException();
        }
    }
}
