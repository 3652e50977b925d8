/*
 * Uploads files to SharePoint in one of two modes chosen by UploadType. In local mode a
 * '|'-separated path or mask is resolved and filtered by GetFileList. Each matching file is then
 * mapped to a remote URL under the target library and uploaded, and an optional result dataset
 * records one row per file. The other mode uploads one source file to an explicit URL using the
 * binder's overwrite flag. Both modes pass SharePoint failures other than an abort to
 * GetException, and progress ends at 90.
 */
using System;
using System.IO;
using System.Collections.Generic;

using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.Types;
using r = BelveNex.Resources.Plugins.SharePoint.R;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Utilities.v10.Filter;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(UploadFilesActivity))]
    public class UploadFilesRuntime : SharePointRuntime
    {
        protected override void ExecuteStep(ExecuteArgs arg)
        {
            var binder = arg.Binder as UploadFilesBinder;

            if (binder.UploadType == UploadType.Local)
            {
                Log(r.ActivityRunningSharePointUploadFiles, binder.RLocalFiles, binder.RRemoteFiles);

                var inputPath = binder.RLocalFiles;
                var paths = inputPath.Split(new char[] { '|' });
                // Only the first path's folder is checked; a missing folder stops the step before
                // any connection is made.
                var folderPath = Path.GetDirectoryName(paths[0]);
                if (!string.IsNullOrEmpty(folderPath))
                {
                    if (!Directory.Exists(folderPath))
                    {
                        throw new ActivityException(SharePointError.LocalFolderNotExist, r.ErrorFolderNotExist);
                    }
                }
                else
                {
                    // When the first path has no folder part, the current directory is prepended
                    // to the input; for example "*.txt" becomes the current directory followed by
                    // "\*.txt".
                    inputPath = string.Format("{0}\\{1}", Environment.CurrentDirectory, inputPath);
                }

                var libraryName = Utilities.GetLibraryName(binder.RRemoteFiles);
                var result = binder.ResultDataset;

                var server = GetSharePointServer(binder);
                // The file list is built before connecting, so totalFiles is known for the log and
                // for the empty check after the loop.
                var fileLists = GetFileList(inputPath, binder);
                var totalFiles = fileLists.Count;
                Log(r.ActivityRunningSharePointUploadTotal, totalFiles);

                Progress = 35;

                //The dataset for local path mode
                DataSet dsLocal;

                // The results table is built only when a dataset name was given; every later use
                // of dsLocal is guarded by the same check on result, so it is never touched while
                // null.
                if (!string.IsNullOrEmpty(result))
                    dsLocal = new DataSet("LocalFileName,LocalFileSize,LocalFileDate,SharePointFileName,UploadResult,Error".Split(new char[] { ',', '，' }));
                else
                    dsLocal = null;

                try
                {
                    ISharePoint sharePoint = GetISharePoint(server);
                    // The library's relative URL is looked up once and combined with RRemoteFiles
                    // to give the base path used for every file's output name.
                    var libraryRelativeUrl = sharePoint.GetLibraryRelativeUrl(libraryName);
                    var remotefilesPath = Utilities.GetRemoteFilesPath(binder.RRemoteFiles, libraryRelativeUrl);

                    foreach (var fileName in fileLists)
                    {
                        // Once the task is aborting, each remaining file is skipped with no upload
                        // and no row, but dataset creation and the empty check still run.
                        if (IsTaskAborting) continue;

                        var fileConstruct = new FileConstruct();
                        // Result starts true; only the existing-file check below can set it to
                        // false, and that skips the upload.
                        fileConstruct.Result = true;
                        fileConstruct.FullName = fileName;

                        // Progress starts at 35 and rises by one per file until 85, so 10 files
                        // end at 45 and 50 or more files reach 85.
                        if (Progress < 85) Progress += 1;
                        fileConstruct.OutputFileName = Utilities.GenerateOutputFileNameForUpload(inputPath,
                            fileConstruct.FullName, remotefilesPath, binder.PreserveFolderStructure, libraryName, sharePoint);

                        Log(r.ActivityRunningSharePointUploadFile, fileConstruct.FullName, fileConstruct.OutputFileName);

                        if (!string.IsNullOrEmpty(result))
                        {
                            // Size and modified date are read only when a results row will be
                            // written.
                            var localFile = new FileInfo(fileConstruct.FullName);
                            fileConstruct.Size = localFile.Length;
                            fileConstruct.ModifiedDate = localFile.LastWriteTime;
                        }

                        if (!binder.OverwriteIfExist)
                        {
                            // With overwriting disabled, each target is checked first. A hit marks
                            // the file as failed, stores the error text and hands Muffle a
                            // delegate that throws RemoteFileAlreadyExist.
                            bool exists = sharePoint.FileExist(fileConstruct.OutputFileName);

                            if (exists)
                            {
                                fileConstruct.Result = false;
                                fileConstruct.Error = string.Format(r.ErrorFileAlreadyExist_f, fileConstruct.OutputFileName);
                                Muffle(() => { throw new ActivityException(SharePointError.RemoteFileAlreadyExist, fileConstruct.Error); });
                            }
                        }

                        if (fileConstruct.Result)
                        {
                            // Overwrite is passed as true because the existence check above
                            // already handles the case where overwriting is not wanted.
                            sharePoint.UploadFile(fileConstruct.FullName, fileConstruct.OutputFileName, true);

                            //reset archive attribute
                            if (binder.ResetArchiveFlag)
                            {
                                // The bit is tested first, so the XOR can only clear the archive
                                // flag and never set it on a file that lacked it.
                                if ((File.GetAttributes(fileConstruct.FullName) & FileAttributes.Archive) == FileAttributes.Archive)
                                {
                                    File.SetAttributes(fileConstruct.FullName, (File.GetAttributes(fileConstruct.FullName) ^ FileAttributes.Archive));
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(result))
                        {
                            // A row is added for every processed file, uploaded or failed, in the
                            // same column order as the table header.
                            dsLocal.Rows.Add(dsLocal.CreateRow(fileConstruct.FullName, fileConstruct.Size, fileConstruct.ModifiedDate,
                               fileConstruct.OutputFileName, fileConstruct.Result, fileConstruct.Error));
                        }

                    }
                    Progress = 85;

                    //generate DataSet
                    if (!string.IsNullOrEmpty(result))
                    {
                        CreateDataset(result, dsLocal);
                    }

                    //all files were filtered, no files to upload
                    if (totalFiles == 0)
                    {
                        // An empty file list after filtering is reported through Muffle, after the
                        // empty dataset has already been created.
                        Muffle(() => { throw new ActivityException(SharePointError.UnableToUploadLocalFiles, r.ErrorNoFilesWereUploaded); });
                    }
                }
                catch (AmAbortException) { throw; }
                catch (Exception ex)
                {
                    var details = new ErrorArgs() { Activity = r.ActivityLabelSharePointUploadFiles, Url = server.SiteURL };
                    GetException(ex, details);
                }
                Progress = 90;
            }
            else
            {
                //Upload File mode
                var sourceFile = binder.RSource;
                var fileUrl = binder.RURL;
                var overwrite = binder.IsOverwrite;

                Log(r.ActivityRunningSharePointUploadFile, sourceFile, fileUrl);

                // The local file is checked before resolving the server, so a missing file fails
                // without any SharePoint connection.
                if (!File.Exists(sourceFile))
                    throw new ActivityException(SharePointError.LocalFileNotExist, r.ErrorFileNotExist_f, sourceFile);

                var server = GetSharePointServer(binder);
                Progress = 30;

                try
                {
                    var sharePoint = GetISharePoint(server);
                    ThreadExecution.Execute(() =>
                        {
                            // Here IsOverwrite decides directly whether an existing file is
                            // replaced; no separate existence check is made.
                            sharePoint.UploadFile(sourceFile, fileUrl, overwrite);
                        }, this);
                }
                catch (AmAbortException) { throw; }
                catch (Exception ex)
                {
                    var details = new ErrorArgs() { Activity = r.ActivityLabelSharePointUploadFiles, Url = server.SiteURL };
                    GetException(ex, details);
                }

                Progress = 90;
            }
        }

        /// <summary>
        /// Builds a FilterConstruct from the binder's mask, exclusion, date, subfolder and
        /// attribute options. It returns the paths that FileFilter.GetFileList yields for
        /// inputPath, and since OnlyFolders is false, files rather than folders are requested.
        /// </summary>
        public List<string> GetFileList(string inputPath, UploadFilesBinder binder)
        {

            var listFiles = new List<string>();

            try
            {
                var filterConstruct = new FilterConstruct();
                filterConstruct.Source = inputPath;
                filterConstruct.MatchCase = binder.MatchCase;
                filterConstruct.ExcludeMask = binder.ExcludeMask;
                filterConstruct.RegularExpression = binder.ExcludeRegularExpression;

                filterConstruct.IsOlder = binder.HasIfOlderThan;
                if (filterConstruct.IsOlder)
                {
                    // Date bounds are converted with Convert.ToDateTime only when the matching
                    // option is set; otherwise OlderDateTime and NewerDateTime are left unset.
                    filterConstruct.OlderDateTime = Convert.ToDateTime(binder.IfOlderThan.DateTimeExpression);
                }

                filterConstruct.IsNewer = binder.HasIfNewerThan;
                if (filterConstruct.IsNewer)
                {
                    filterConstruct.NewerDateTime = Convert.ToDateTime(binder.IfNewerThan.DateTimeExpression);
                }

                filterConstruct.SubFolder = binder.IncludeSubFolders;
                filterConstruct.OnlyFolders = false;

                //file attribute
                if (!string.IsNullOrEmpty(binder.AttributesBinder.AttributeFilter))
                {
                    // Attribute states are copied as ints only when attribute filter text exists;
                    // otherwise these fields keep their defaults.
                    filterConstruct.Readonly = (int)binder.AttributesBinder.ReadOnly;
                    filterConstruct.Archive = (int)binder.AttributesBinder.Archive;
                    filterConstruct.System = (int)binder.AttributesBinder.System;
                    filterConstruct.Hidden = (int)binder.AttributesBinder.Hidden;
                    filterConstruct.Compressed = (int)binder.AttributesBinder.Compression;
                    filterConstruct.Encrypted = (int)binder.AttributesBinder.Encryption;
                }

                var filter = new FileFilter() { StopExecution = false };
                listFiles = filter.GetFileList(filterConstruct);
            }
            catch
            {
                throw;
            }

            return listFiles;
        }
    }
}
