/*
 * Tests file transfer between a local temp folder and the "Documents" library, plus the Utilities
 * path helpers that map names between the two sides. xUnit builds a new instance for each test, so
 * every test gets its own local folder and remote folder name, and Dispose removes the local
 * folder afterwards. Put writes local files, and Upload builds an UploadFiles step with tree
 * settings that a test overrides by merging. Steps run in order within one sp.Run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Client;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Runtime;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    [Collection("SharePoint")]
    public class TransfersTests : IDisposable
    {
        private readonly SharePointFixture sp;
        private readonly string local = Path.Combine(Path.GetTempPath(), "transfers-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The "t" prefix and eight hex characters of a new GUID keep each test's remote names
        /// apart.
        /// </summary>
        private readonly string remote = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public TransfersTests(SharePointFixture sp)
        {
            this.sp = sp;
        }

        public void Dispose()
        {
            if (Directory.Exists(local))
                Directory.Delete(local, true);
        }

        private string Put(string name, string text)
        {
            var path = Path.Combine(local, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>An upload of local/src's *.txt, with its subfolders, into Documents/remote, with other settings.</summary>
        private JObject Upload(object settings)
        {
            // Defaults copy every *.txt under local/src into Documents/<remote>, keep subfolders,
            // overwrite existing files and name the dataset "up"; Merge lets each test replace any
            // of these.
            var step = sp.Step("UploadFiles", new
            {
                UploadType = "Local", LocalFiles = local + "/src/*.txt", RemoteFiles = "Documents/" + remote + "/*.txt", IncludeSubFolders = true,
                PreserveFolderStructure = true, OverwriteIfExist = true, AttributesBinder = new { }, ResultDataset = "up"
            });
            step.Merge(JObject.FromObject(settings));
            return step;
        }

        [Fact]
        public void UploadsATreeByMaskKeepingItsFoldersDownloadsItBackAndKeepsExistingFilesWithOverwriteOff()
        {
            // c.log misses the *.txt mask. The download then takes only files starting with b,
            // keeping the sub folder, and the third step uploads the same tree again with
            // overwrite off.
            Put("src/a.txt", "alpha");
            Put("src/sub/b.txt", "bravo");
            Put("src/c.log", "not me");
            var runner = sp.Run(Upload(new { }), sp.Step("DownloadFiles", new
            {
                DownloadType = "Files", RemoteFiles = "Documents/" + remote + "/b*", LocalFiles = local + "/out/*.txt", IncludeSubFolders = true,
                PreserveFolderStructure = true, ResultDataset = "down"
            }), Upload(new { OverwriteIfExist = false, ResultDataset = "again" }));
            var up = runner.Datasets["up"];
            // Remote names come back server-relative with a leading slash, a.txt before sub/b.txt.
            Assert.Equal(new[] { "/Documents/" + remote + "/a.txt", "/Documents/" + remote + "/sub/b.txt" }, up.Rows.Select(r => up.Get(r, "SharePointFileName")));
            Assert.All(up.Rows, r => Assert.Equal(true, up.Get(r, "UploadResult")));
            var down = runner.Datasets["down"];
            // The size is a long: "bravo" is 5 bytes.
            Assert.Equal(5L, down.Get(down.Rows.Single(), "SharePointFileSize"));
            Assert.Equal("bravo", File.ReadAllText(local + "/out/sub/b.txt"));
            Assert.False(File.Exists(local + "/out/a.txt"));
            var again = runner.Datasets["again"];
            // With overwrite off both files get UploadResult false and one RemoteFileAlreadyExist
            // warning each, without ending the run.
            Assert.All(again.Rows, r => Assert.Equal(false, again.Get(r, "UploadResult")));
            Assert.Equal(new Enum[] { SharePointError.RemoteFileAlreadyExist, SharePointError.RemoteFileAlreadyExist }, runner.Warnings.Select(w => w.Code));
        }

        [Fact]
        public void UploadsOneFileToAUrlAndDownloadsItByUrl()
        {
            var source = Put("one.bin", "one");
            var url = "/Documents/" + remote + ".bin";
            sp.Run(sp.Step("UploadFiles", new { UploadType = "File", Source = source, URL = url }),
                sp.Step("DownloadFiles", new { DownloadType = "File", URL = url, Destination = local + "/copy.bin" }));
            Assert.Equal("one", File.ReadAllText(local + "/copy.bin"));
            // A single-file upload onto an existing URL throws instead of warning, and the message
            // names the file without its leading slash.
            var e = Assert.Throws<ActivityException>(() => sp.Run(sp.Step("UploadFiles", new { UploadType = "File", Source = source, URL = url })));
            Assert.StartsWith("SharePoint error: A file with the name Documents/" + remote + ".bin already exists.", e.Message);
        }

        [Theory]
        [InlineData("GetDirectoryName", "/a", "/a/b.txt", null)]
        [InlineData("GetDirectoryName", "/", "/b.txt", null)]
        [InlineData("GetDirectoryName", "", "b.txt", null)]
        [InlineData("GetLibraryName", "Documents", "Documents/in/*.txt", null)]
        [InlineData("GetLibraryName", "/", "/in/*.txt", null)]
        [InlineData("GetLibraryName", "", "Documents", null)]
        [InlineData("GetFileName", "b.txt", "/a/b.txt", null)]
        [InlineData("GetRemoteFilesPath", "/sub/Documents/in/*.txt", "Documents/in/*.txt", "/sub/Documents")]
        [InlineData("GetRemoteFilesPath", "/Documents/*.*", "/in/*.txt", "/Documents")]
        [InlineData("GetRemoteFilesPath", "", "Documents", "/Documents")]
        [InlineData("ResolveFileName", "new_report", "new_*", "report")]
        [InlineData("ResolveFileName", "report_old", "*_old", "report")]
        [InlineData("ResolveFileName", "ayc.txt", "a?c", "xyz.txt")]
        [InlineData("ResolveFileName", "reportab_x", "report*_x", "ab")]
        public void PathRules(string method, string expected, string path, string other)
        {
            // Each helper is a static, possibly non-public, Utilities method called by reflection
            // with one argument, or two when other is set. In ResolveFileName a * takes the whole
            // other name and a ? takes the other name's character at that position, keeping its
            // extension, so "a?c" with "xyz.txt" gives "ayc.txt".
            var args = other == null ? new object[] { path } : new object[] { path, other };
            Assert.Equal(expected, typeof(Utilities).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args));
        }

        [Theory]
        [InlineData(true, true, "*.txt", "R/sub/a.txt")]
        [InlineData(true, false, "*.*", "R/a.txt")]
        [InlineData(true, false, "new_*.txt", "R/new_a.txt")]
        [InlineData(true, false, "fixed.bin", "R/fixed.bin")]
        [InlineData(false, true, "*.txt", "L/out/sub/a.txt")]
        [InlineData(false, false, "?x.txt", "L/out/ax.txt")]
        [InlineData(false, false, "*", "L/out/a.txt")]
        public void OutputFileNames(bool upload, bool preserve, string pattern, string expected)
        {
            // R/ and L/ expand to the remote folder and the local folder.
            expected = expected.Replace("R/", "/Documents/" + remote + "/").Replace("L/", local + "/");
            // A file under local/src, or under the remote folder for downloads, is mapped onto the
            // target pattern. PreserveFolderStructure keeps the sub folder and a * takes the
            // file's name, so "new_*.txt" gives new_a.txt. "*" alone keeps the extension, and a
            // name with no wildcard is used as is.
            var name = upload
                ? Utilities.GenerateOutputFileNameForUpload(local + "/src/*.txt", local + (preserve ? "/src/sub/a.txt" : "/src/a.txt"),
                    "/Documents/" + remote + "/" + pattern, preserve, "Documents",
                    new ObjectModelClient(new ServerConstruct { SiteURL = sp.Url, Username = "admin", Password = "secret" }))
                : Utilities.GenerateOutputFileNameForDownload("/Documents/" + remote + "/*.txt", "/Documents/" + remote + "/sub/a.txt", local + "/out/" + pattern, preserve);
            Assert.Equal(expected, name);
        }

        [Fact]
        public void UploadSkipsTheExcludeMaskAndFilesOutsideTheDates()
        {
            // old.txt is dated 2020, before the 2021 IfNewerThan date, and skip-new.txt matches
            // the ExcludeMask, so only new.txt is uploaded.
            File.SetLastWriteTime(Put("src/old.txt", "old"), new DateTime(2020, 1, 1));
            Put("src/new.txt", "new");
            Put("src/skip-new.txt", "new");
            var up = sp.Run(Upload(new { ExcludeMask = "skip*", HasIfNewerThan = true, IfNewerThan = new { DateTimeExpression = "2021-01-01" } })).Datasets["up"];
            Assert.Equal(local + "/src/new.txt", up.Get(up.Rows.Single(), "LocalFileName"));
        }

        [Fact]
        public void NothingMatchedWarnsAndAMissingLocalFolderFails()
        {
            // An empty src folder and a remote mask matching nothing each give a warning, not an
            // exception; a local folder that does not exist does throw.
            Directory.CreateDirectory(local + "/src");
            var runner = sp.Run(Upload(new { }), sp.Step("DownloadFiles", new { DownloadType = "Files", RemoteFiles = "Documents/*.none", LocalFiles = local + "/*" }));
            Assert.Equal(new Enum[] { SharePointError.UnableToUploadLocalFiles, SharePointError.NoFilesDownlaoded }, runner.Warnings.Select(w => w.Code));
            Assert.Empty(runner.Datasets["up"].Rows);
            var e = Assert.Throws<ActivityException>(() => sp.Run(Upload(new { LocalFiles = local + "/none/*.txt" })));
            Assert.Equal(SharePointError.LocalFolderNotExist, e.Code);
        }
    }
}
