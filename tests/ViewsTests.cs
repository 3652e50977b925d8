/*
 * Tests the view and attachment activities on lists in a "/views" subsite. NewList creates that
 * subsite the first time it is needed and adds a list with one item, ID 1, whose attachments each
 * hold the bytes 1, 2, 3. Step points every step at the subsite. A new list starts with one
 * default view, "All Items", showing the Title field. Results are checked through the GetViews or
 * GetAttachments datasets or on the list objects directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.Types;
using Newtonsoft.Json.Linq;
using SharePointServer;
using Xunit;

namespace Tests
{
    [Collection("SharePoint")]
    public class ViewsTests
    {
        private readonly SharePointFixture sp;

        public ViewsTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        /// <summary>A step on the subsite "views", which keeps these lists out of the root site's.</summary>
        private JObject Step(string activity, object settings)
        {
            var step = sp.Step(activity, settings);
            step["SiteUrl"] = sp.Url + "views/";
            return step;
        }

        /// <summary>A new list on the stand-in's subsite with one item, ID 1, holding the given attachments.</summary>
        private SpList NewList(string title, params string[] attachments)
        {
            var web = sp.Server.FindWeb("/views");
            // The subsite is shared by all tests here, so only the first NewList call creates it.
            if (web == null)
                sp.Server.Root.Webs.Add(web = sp.Server.NewWeb("/views", "Views", "", "STS#0", "1033"));
            var list = sp.Server.NewList(web, title, "", "GenericList", 0);
            // NextId gives the item ID 1, which the attachment steps address as "1".
            var item = new Item { Id = list.NextId++ };
            item.Attachments.AddRange(attachments.Select(a => new Attachment { Name = a, Content = new byte[] { 1, 2, 3 } }));
            list.Items.Add(item);
            web.Lists.Add(list);
            return list;
        }

        private DataSet Views(string list)
        {
            return sp.Run(Step("GetViews", new { List = list, ResultDataset = "views" })).Datasets["views"];
        }

        private object[] Row(DataSet ds, string title)
        {
            // Single throws unless exactly one view has the title.
            return ds.Rows.Single(r => (string)ds.Get(r, "Title") == title);
        }

        [Fact]
        public void AddViewIsListedByGetViews()
        {
            NewList("ViewsAdd");
            // Columns are given with a space after the comma and RowLimit as text.
            sp.Run(Step("AddView", new { List = "ViewsAdd", View = "Recent", Columns = "Title, Created", Query = "<OrderBy><FieldRef Name='Created' /></OrderBy>", RowLimit = "5" }));
            var views = Views("ViewsAdd");
            var recent = Row(views, "Recent");
            // The columns come back joined without the space and the row limit as the number 5;
            // the new view is not default, so All Items keeps the mark.
            Assert.Equal("Title,Created", views.Get(recent, "ViewFields"));
            Assert.Equal("<OrderBy><FieldRef Name='Created' /></OrderBy>", views.Get(recent, "ViewQuery"));
            Assert.Equal(5, views.Get(recent, "RowLimit"));
            Assert.False((bool)views.Get(recent, "IsDefaultView"));
            Assert.True((bool)views.Get(Row(views, "All Items"), "IsDefaultView"));
        }

        [Fact]
        public void UpdateViewRenamesAndKeepsBlankSettings()
        {
            var list = NewList("ViewsUpdate");
            // Settings left out, like Columns, are kept, so the view keeps Title as its only field
            // and no second view appears.
            sp.Run(Step("UpdateView", new { List = "ViewsUpdate", View = "All Items", NewView = "Everything", RowLimit = "50" }));
            var view = list.Views.Single();
            Assert.Equal(new object[] { "Everything", 50, "Title" }, new object[] { view.Title, view.RowLimit, view.ViewFields.Single() });
        }

        [Fact]
        public void DeleteView()
        {
            var list = NewList("ViewsDelete");
            list.Views.Add(new View { Title = "Old" });
            sp.Run(Step("DeleteView", new { List = "ViewsDelete", View = "Old" }));
            // Only the named view is removed.
            Assert.Equal("All Items", list.Views.Single().Title);
        }

        [Fact]
        public void ViewStepsTakeTheirListAndViewFromVariables()
        {
            var list = NewList("ViewsVariables");
            var variables = new Dictionary<string, object> { ["list"] = "ViewsVariables", ["view"] = "Mine" };
            // GetViews runs between AddView and UpdateView, so the dataset lists "Mine". The
            // update then renames it to "Ours", which is why deleting %view% afterwards fails with
            // the missing-view message.
            var views = sp.Run(variables, Step("AddView", new { List = "%list%", View = "%view%", Columns = "Title", RowLimit = "5" }),
                Step("GetViews", new { List = "%list%", ResultDataset = "views" }),
                Step("UpdateView", new { List = "%list%", View = "%view%", NewView = "Ours", RowLimit = "6" })).Datasets["views"];
            Assert.Equal(new[] { "All Items", "Mine" }, views.Rows.Select(r => views.Get(r, "Title")));
            Assert.Equal("Ours", list.Views[1].Title);
            var e = Assert.Throws<ActivityException>(() => sp.Run(variables, Step("DeleteView", new { List = "%list%", View = "%view%" })));
            Assert.Equal("The view 'Mine' does not exist in list 'ViewsVariables'.", e.Message);
            sp.Run(variables, Step("DeleteView", new { List = "%list%", View = "Ours" }));
            Assert.Equal("All Items", list.Views.Single().Title);
        }

        [Fact]
        public void AMissingViewIsNamedWithItsList()
        {
            NewList("ViewsMissing");
            // The error names both the view and its list.
            var e = Assert.Throws<ActivityException>(() => sp.Run(Step("DeleteView", new { List = "ViewsMissing", View = "Nope" })));
            Assert.Equal(SharePointError.ErrorViewNotExist, e.Code);
            Assert.Equal("The view 'Nope' does not exist in list 'ViewsMissing'.", e.Message);
        }

        [Fact]
        public void ANewDefaultViewTakesTheMarkFromTheOldOne()
        {
            var list = NewList("ViewsDefault");
            // Setting IsDefault on an added or updated view moves the default mark to it, so
            // exactly one view is default after each step.
            sp.Run(Step("AddView", new { List = "ViewsDefault", View = "Mine", Columns = "Title", IsDefault = true, RowLimit = "10" }));
            Assert.Equal("Mine", list.Views.Single(v => v.IsDefaultView).Title);
            sp.Run(Step("UpdateView", new { List = "ViewsDefault", View = "All Items", IsDefault = true, RowLimit = "30" }));
            Assert.Equal("All Items", list.Views.Single(v => v.IsDefaultView).Title);
        }

        [Fact]
        public void AddAttachmentIsListedByGetAttachments()
        {
            NewList("AttachAdd", "a.txt");
            // The new file is added after the existing a.txt and listed second.
            var file = Path.Combine(Path.GetTempPath(), "b.txt");
            File.WriteAllText(file, "b");
            var runner = sp.Run(Step("AddAttachment", new { Title = "AttachAdd", Id = "1", Attachment = file }),
                Step("GetAttachments", new { Title = "AttachAdd", Id = "1", Dataset = "files" }));
            var files = runner.Datasets["files"];
            Assert.Equal(new[] { "a.txt", "b.txt" }, files.Rows.Select(r => files.Get(r, "Name")));
            // An attachment's URL is the list folder, then Attachments, the item ID and the name.
            Assert.Equal("/views/Lists/AttachAdd/Attachments/1/b.txt", files.Get(files.Rows[1], "ServerRelativeUrl"));
        }

        [Fact]
        public void DownloadAttachmentWritesItsBytes()
        {
            NewList("AttachDownload", "a.bin");
            var file = Path.Combine(Path.GetTempPath(), "AttachDownload.bin");
            // The destination is deleted first because DownloadAttachment refuses a file that
            // already exists.
            File.Delete(file);
            sp.Run(Step("DownloadAttachment", new { Title = "AttachDownload", Id = "1", Attachment = "a.bin", Destination = file }));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
        }

        [Fact]
        public void DeleteAttachment()
        {
            var list = NewList("AttachDelete", "a.txt", "b.txt");
            sp.Run(Step("DeleteAttachment", new { Title = "AttachDelete", Id = "1", Attachment = "a.txt" }));
            Assert.Equal("b.txt", list.Items[0].Attachments.Single().Name);
        }

        [Fact]
        public void LocalFilesAreCheckedBeforeAnyCall()
        {
            var existing = Path.GetTempFileName();
            // No list "NoSuchList" exists, so getting the file error codes shows each step checks
            // its local file first: a missing source for AddAttachment, an existing destination
            // for DownloadAttachment.
            var e = Assert.Throws<ActivityException>(() => sp.Run(Step("AddAttachment", new { Title = "NoSuchList", Id = "1", Attachment = existing + ".missing" })));
            Assert.Equal(SharePointError.ErrorFileNotExist, e.Code);
            e = Assert.Throws<ActivityException>(() => sp.Run(Step("DownloadAttachment", new { Title = "NoSuchList", Id = "1", Attachment = "a", Destination = existing })));
            Assert.Equal(SharePointError.FileAlreadyExist, e.Code);
        }
    }
}
