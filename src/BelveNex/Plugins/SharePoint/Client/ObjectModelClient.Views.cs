/*
 * Reads and changes a list's views and the attachments of its items, all under the list path from
 * ListPath. Views are found by title. Attachments are found by item ID and file name:
 * AttachmentPath builds on AttachmentsPath, which builds on ListPath. Attachment bytes skip JSON
 * and go through Send directly.
 */
using System.Collections.Generic;
using System.IO;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Datasets;

namespace BelveNex.Plugins.SharePoint.Client
{
    public partial class ObjectModelClient
    {
        public List<ViewDataset> GetViews(string list)
        {
            return Request("GET", ViewsPath(list)).ToObject<List<ViewDataset>>();
        }

        public void AddView(string list, ViewConstruct view)
        {
            Request("POST", ViewsPath(list), view);
        }

        public void UpdateView(string list, string view, UpdateViewConstruct update)
        {
            Request("POST", ViewPath(list, view), update);
        }

        public void DeleteView(string list, string view)
        {
            Request("DELETE", ViewPath(list, view));
        }

        public List<AttachmentDataset> GetAttachments(string list, string itemId)
        {
            return Request("GET", AttachmentsPath(list, itemId)).ToObject<List<AttachmentDataset>>();
        }

        public void AddAttachment(string localFile, string list, string itemId, bool overwrite)
        {
            // The attachment is named after the local file, without its folder; the whole file is
            // read into memory and sent as raw bytes with Send's octet-stream content type, and
            // overwrite is written as lowercase true or false.
            Send("POST", AttachmentsPath(list, itemId) + "/add(FileName='" + Escape(Path.GetFileName(localFile)) + "')?overwrite=" + (overwrite ? "true" : "false"),
                File.ReadAllBytes(localFile));
        }

        public void DeleteAttachment(string name, string list, string itemId)
        {
            Request("DELETE", AttachmentPath(name, list, itemId));
        }

        public void DownloadAttachment(string destinationFile, string name, string list, string itemId)
        {
            // The /$value suffix asks for the file's raw content; the whole answer is buffered and
            // then written, replacing any file at destinationFile.
            File.WriteAllBytes(destinationFile, Send("GET", AttachmentPath(name, list, itemId) + "/$value", null));
        }

        private static string ViewsPath(string list)
        {
            return ListPath(list) + "/views";
        }

        private static string ViewPath(string list, string view)
        {
            return ViewsPath(list) + "/GetByTitle('" + Escape(view) + "')";
        }

        private static string AttachmentsPath(string list, string itemId)
        {
            return ListPath(list) + "/items(" + Escape(itemId) + ")/AttachmentFiles";
        }

        private static string AttachmentPath(string name, string list, string itemId)
        {
            // Example: name a.txt, list Tasks and item 3 give
            // "_api/web/lists/GetByTitle('Tasks')/items(3)/AttachmentFiles('a.txt')".
            return AttachmentsPath(list, itemId) + "('" + Escape(name) + "')";
        }
    }
}
