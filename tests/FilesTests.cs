/*
 * Tests the SharePoint file and folder activities inside a "filestests" subsite of the shared
 * server, which the constructor adds once, together with an extra "Archive" document library.
 * xUnit builds a new instance for each test, so each test gets its own random folder under
 * Documents and its own local temp directory, and Dispose deletes that directory. Step points
 * every step at the subsite. Upload builds a CreateFolder step followed by one UploadFiles step
 * per name, and Cells reads one file's row back from a GetFiles dataset. Tests run the steps in
 * order through the fixture, then check datasets or the ActivityException code and message.
 */
using System;
using System.IO;
using System.Linq;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Runs in a subsite of its own, with a second library.</summary>
    [Collection("SharePoint")]
    public class FilesTests : IDisposable
    {
        /// <summary>
        /// One fixture serves the whole "SharePoint" collection, so anything a test adds to the
        /// server stays there for later tests of every class in it.
        /// </summary>
        private readonly SharePointFixture sp;
        /// <summary>
        /// "f" plus the first eight hex digits of a new GUID, for example "f3a9c01b2". The subsite
        /// outlives each test, so this gives every test its own folder and keeps tests from seeing
        /// each other's files.
        /// </summary>
        private readonly string folder = "f" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// A unique directory under the system temp path, which holds the source files that
        /// UploadFiles and CheckIn read.
        /// </summary>
        private readonly string local = Path.Combine(Path.GetTempPath(), "files-" + Guid.NewGuid().ToString("N"));

        public FilesTests(SharePointFixture sp)
        {
            this.sp = sp;
            // The subsite is added only when FindWeb returns null, because the fixture and its
            // server outlive each test instance. Without this check, every test would add the web
            // again.
            if (sp.Server.FindWeb(sp.Server.Root.Path + "/filestests") == null)
            {
                var web = sp.Server.NewWeb(sp.Server.Root.Path + "/filestests", "Files", "", "STS#0", "1033");
                // This second library is the destination of MoveFile in
                // FilesAreListedCopiedMovedBetweenLibrariesAndDeleted.
                web.Lists.Add(sp.Server.NewList(web, "Archive", "", "DocumentLibrary", 1));
                sp.Server.Root.Webs.Add(web);
            }
            Directory.CreateDirectory(local);
        }

        public void Dispose()
        {
            // A recursive delete, because Upload and the check-in test leave files in the
            // directory.
            Directory.Delete(local, true);
        }

        /// <summary>
        /// A server-relative path inside this test's folder. Url("") ends in "/" and serves as the
        /// parent URL in the folder steps.
        /// </summary>
        private string Url(string name)
        {
            return "/filestests/Documents/" + folder + "/" + name;
        }

        private JObject Step(string activity, object settings)
        {
            var step = sp.Step(activity, settings);
            step["SiteUrl"] = sp.Url + "filestests/";
            return step;
        }

        /// <summary>The folder, with local files uploaded into it by name, each holding its name.</summary>
        private JObject[] Upload(params string[] names)
        {
            // Only builds the steps and leaves running them to the caller. CreateFolder comes
            // first so the folder exists before any upload targets it. Each file's content is its
            // own name, so "a.txt" is 5 bytes, the size the tests expect.
            return new[] { Step("CreateFolder", new { Library = "Documents", Folder = folder }) }.Concat(names.Select(name =>
            {
                // The local file is written as soon as the step is built, before any run reads it.
                File.WriteAllText(Path.Combine(local, name), name);
                return Step("UploadFiles", new { UploadType = "File", Source = Path.Combine(local, name), URL = Url(name) });
            })).ToArray();
        }

        /// <summary>The columns' values in GetFiles's row of the file at the URL; null where it has none.</summary>
        private object[] Cells(string url, params string[] columns)
        {
            // Splitting "/filestests/Documents/f…/a.txt" on '/' gives "", "filestests",
            // "Documents", …, so index 2 is the library. For "/filestests/Archive/b.txt" it is
            // "Archive".
            var files = sp.Run(Step("GetFiles", new { Library = url.Split('/')[2], Dataset = "files" })).Datasets["files"];
            // SingleOrDefault throws when two rows share the URL. A missing row makes the method
            // return null instead of an array, which the deletion asserts check.
            var row = files.Rows.SingleOrDefault(r => (string)files.Get(r, "Url") == url);
            return row == null ? null : columns.Select(c => files.Get(row, c)).ToArray();
        }

        [Fact]
        public void FoldersAreCreatedRenamedListedAndDeleted()
        {
            // Creates this test's folder, then "old" inside it through URL = Url(""), renames it
            // to "new" and lists the folders. It then deletes the test folder and lists the
            // folders again.
            var runner = sp.Run(Step("CreateFolder", new { Library = "Documents", Folder = folder }),
                Step("CreateFolder", new { Library = "Documents", URL = Url(""), Folder = "old" }),
                Step("RenameFolder", new { Library = "Documents", URL = Url(""), Folder = "old", NewName = "new" }),
                Step("GetFolders", new { Library = "Documents", Dataset = "before" }),
                Step("DeleteFolder", new { Folder = Url("") }),
                Step("GetFolders", new { Library = "Documents", Dataset = "after" }));
            // Reads rows by position: column 2 is matched against the folder name and column 1 is
            // returned. "before" must hold the folder and "new" but not "old". "after" must be
            // empty, because deleting the folder also removes its subfolder.
            Func<string, object[]> titles = name => runner.Datasets[name].Rows.Where(r => ((string)r[2]).Contains(folder)).Select(r => r[1]).ToArray();
            Assert.Equal(new object[] { folder, "new" }, titles("before"));
            Assert.Empty(titles("after"));
        }

        [Fact]
        public void FilesAreListedCopiedMovedBetweenLibrariesAndDeleted()
        {
            sp.Run(Upload("a.txt", "b.txt"));
            Assert.Equal(new object[] { "a.txt", 5L }, Cells(Url("a.txt"), "Name", "Size"));
            // Copies a.txt to c.txt and moves b.txt to the root of the Archive library, then
            // deletes a.txt. All three steps run in one task.
            sp.Run(Step("CopyFile", new { URL = Url("a.txt"), Destination = Url("c.txt") }),
                Step("MoveFile", new { URL = Url("b.txt"), Destination = "/filestests/Archive" }),
                Step("DeleteFile", new { URL = Url("a.txt") }));
            Assert.Null(Cells(Url("a.txt")));
            Assert.Null(Cells(Url("b.txt")));
            Assert.Equal(new object[] { "c.txt", 5L }, Cells(Url("c.txt"), "Name", "Size"));
            // A file moved to a library root keeps its own name there.
            Assert.NotNull(Cells("/filestests/Archive/b.txt"));
        }

        [Fact]
        public void CheckOutUndoAndCheckInAsMajorMinorAndOverwritingVersions()
        {
            var url = Url("a.txt");
            var source = Path.Combine(local, "new.txt");
            // "new content" is 11 characters, which gives the 11L size expected after every
            // check-in.
            File.WriteAllText(source, "new content");
            // The upload and the first CheckOut run together, so the file is checked out to the
            // connection's login, "admin".
            sp.Run(Upload("a.txt").Concat(new[] { Step("CheckOut", new { URL = url }) }).ToArray());
            Assert.Equal(new object[] { "admin" }, Cells(url, "CheckedOutBy"));
            sp.Run(Step("UndoCheckOut", new { Url = url }));
            Assert.Equal(new object[] { null }, Cells(url, "CheckedOutBy"));
            // Each entry splits into a CheckinType and the version expected after it: a major
            // check-in gives 2.0, a minor one 2.1, and an overwrite keeps 2.1. The type name is
            // also used as the comment, so CheckInComment can be compared.
            foreach (var check in new[] { "MajorCheckIn 2.0", "MinorCheckIn 2.1", "OverwriteCheckIn 2.1" }.Select(c => c.Split(' ')))
            {
                sp.Run(Step("CheckOut", new { URL = url }), Step("CheckIn", new { URL = url, Source = source, Comment = check[0], CheckinType = check[0] }));
                // CheckedOutBy is null again after each check-in, and Size is 11 from the new
                // source file.
                Assert.Equal(new object[] { check[1], check[0], null, 11L }, Cells(url, "Version", "CheckInComment", "CheckedOutBy", "Size"));
            }
        }

        /// <summary>
        /// Each row gives the activity, the name of its overwrite setting, and the values that turn
        /// overwriting off and on. One is a bool and the other a string.
        /// </summary>
        [Theory]
        [InlineData("CopyFile", "EnableOverwrite", false, true)]
        [InlineData("MoveFile", "MoveOperation", "None", "Overwrite")]
        public void CopyOrMoveOntoAnExistingFileNeedsOverwrite(string activity, string setting, object off, object on)
        {
            sp.Run(Upload("a.txt", "bb.txt"));
            var step = Step(activity, new { URL = Url("a.txt"), Destination = Url("bb.txt") });
            // The setting is set on the built JObject so that the same step can be run again with
            // the other value. JToken.FromObject accepts both the bool and the string.
            step[setting] = JToken.FromObject(off);
            var e = Assert.Throws<ActivityException>(() => sp.Run(step));
            Assert.Equal(SharePointError.ErrorSPError, e.Code);
            // The message gives the path without its leading slash and names the last editor,
            // "admin".
            Assert.StartsWith("SharePoint error: A file with the name filestests/Documents/" + folder + "/bb.txt already exists. It was last modified by admin", e.Message);
            step[setting] = JToken.FromObject(on);
            sp.Run(step);
            // "bb.txt" held its 6-byte name. Size 5 shows it now carries a.txt's content.
            Assert.Equal(new object[] { 5L }, Cells(Url("bb.txt"), "Size"));
        }

        [Fact]
        public void AFileThatDoesNotExistIsNotFound()
        {
            // CheckOut of a URL that was never uploaded.
            var e = Assert.Throws<ActivityException>(() => sp.Run(Step("CheckOut", new { URL = Url("none.txt") })));
            Assert.Equal("SharePoint error: File Not Found.", e.Message);
        }
    }
}
