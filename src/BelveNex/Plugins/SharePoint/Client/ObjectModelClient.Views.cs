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
        public List<ViewDataset> GetViews(string list)
        {
            throw new NotImplementedException();
        }

        public void AddView(string list, ViewConstruct view)
        {
            throw new NotImplementedException();
        }

        public void UpdateView(string list, string view, UpdateViewConstruct update)
        {
            throw new NotImplementedException();
        }

        public void DeleteView(string list, string view)
        {
            throw new NotImplementedException();
        }

        public List<AttachmentDataset> GetAttachments(string list, string itemId)
        {
            throw new NotImplementedException();
        }

        public void AddAttachment(string localFile, string list, string itemId, bool overwrite)
        {
            throw new NotImplementedException();
        }

        public void DeleteAttachment(string name, string list, string itemId)
        {
            throw new NotImplementedException();
        }

        public void DownloadAttachment(string destinationFile, string name, string list, string itemId)
        {
            throw new NotImplementedException();
        }
    }
}
