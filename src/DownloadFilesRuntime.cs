/*
 * Downloads from SharePoint in one of two modes. In Files mode it builds a FilterConstruct from
 * the binder and lists the matching remote files. It then downloads each file to a generated local
 * name, skipping files that already exist unless overwrite is allowed. When a result dataset name
 * is given, it records one row per file. In the other mode it downloads a single URL to one
 * destination. Both modes resolve the server with GetSharePointServer and GetISharePoint. Both
 * rethrow aborts and send other errors to GetException with the site URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.SharePoint.Activities.SharePoint;
using BelveNex.Plugins.SharePoint.Actions;
using BelveNex.Plugins.SharePoint.Binders.SharePoint;
using BelveNex.Plugins.SharePoint.Constructs;
using BelveNex.Plugins.SharePoint.Core;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.SharePoint;
using BelveNex.Utilities.v10.Filter;

namespace BelveNex.Plugins.SharePoint.Runtime.Activities.SharePoint
{
	[ActivityRuntime(Executes = typeof(DownloadFilesActivity))]
	public class DownloadFilesRuntime : SharePointRuntime
	{
		protected override void ExecuteStep(ExecuteArgs arg)
		{
			DownloadFilesBinder binder =
				arg.Binder as DownloadFilesBinder;

			if (binder.DownloadType == DownloadType.Files)
			{
				string remoteFiles = binder.RRemoteFiles;
				Log(R.ActivityRunningSharePointDownloadFiles, remoteFiles, binder.RLocalFiles);
				
				string localFiles = binder.RLocalFiles;
				// A local target with no directory part is placed under the current directory. For
				// example, "out.txt" has an empty directory name and becomes CurrentDirectory +
				// "\out.txt".
				if (string.IsNullOrEmpty(Path.GetDirectoryName(localFiles)))
				{
					localFiles = string.Format("{0}\\{1}",
					                           Environment.CurrentDirectory,
					                           localFiles);
				}

				string resultDataset = binder.ResultDataset;
				
				ServerConstruct sp =
					GetSharePointServer(binder);
					
				FilterConstruct filter = new FilterConstruct();
				// The filter's Source is only the file-name part of the remote path. The library
				// and folder are worked out separately below.
				filter.Source = Utilities.GetFileName(remoteFiles);
				filter.RegularExpression =
					binder.ExcludeRegularExpression;
				filter.ExcludeMask = binder.ExcludeMask;
				filter.SubFolder = binder.IncludeSubFolders;
				filter.IsOlder = binder.HasIfOlderThan;
				// The date bounds are parsed only when their flag is set, so an unused date
				// expression is never converted.
				if (filter.IsOlder)
				{
					filter.OlderDateTime = Convert.ToDateTime(
						binder.IfOlderThan.DateTimeExpression);
				}
				filter.IsNewer = binder.HasIfNewerThan;
				if (filter.IsNewer)
				{
					filter.NewerDateTime = Convert.ToDateTime(
						binder.IfNewerThan.DateTimeExpression);
				}
				// Both flags are cleared, so the listing is limited to files.
				filter.OnlyFolders = false;
				filter.BothFileandFolder = false;
				
				Progress = 30;

				try
				{
					ISharePoint sharePoint =
						GetISharePoint(sp);

					// The remote path is split into a library name and a folder. The library's
					// relative URL is looked up so the folder can be resolved, and
					// GetRemoteFileList then lists that folder.
					string library =
						Utilities.GetLibraryName(remoteFiles);
					string libraryRelativeUrl =
						sharePoint.GetLibraryRelativeUrl(library);
					string remoteFilesPath =
						Utilities.GetRemoteFilesPath(remoteFiles,
						                             libraryRelativeUrl);
					string remoteDirectoryName =
						Utilities.GetDirectoryName(remoteFilesPath);
					List<FileConstruct> files =
						sharePoint.GetRemoteFileList(library,
						                             remoteDirectoryName,
						                             filter);

					int total = files.Count;
					Log(R.ActivityRunningSharePointDownloadTotal, total);
					Progress = 35;

					// DS stays null when no result dataset is named. Every later use is guarded by
					// the same IsNullOrEmpty check.
					DataSet DS = null;
					if (!string.IsNullOrEmpty(resultDataset))
						DS = new DataSet(
							"SharePointFileName",
							"SharePointFileSize",
							"SharePointFileDate",
							"LocalFileName",
							"DownloadResult",
							"Error"
						);

					foreach (FileConstruct fileConstruct in files)
					{
						// An abort stops the loop between files. The rows gathered so far are
						// still written to the dataset below.
						if (IsTaskAborting) break;

						// Progress starts at 35 and rises by one per file until it reaches 85.
						// With 60 files it hits 85 after the 50th file and then stays there.
						if (Progress < 85) ++Progress;

						// Result starts true for each file and is cleared only by the
						// existing-file check. It decides both whether the download happens and
						// what the row reports.
						fileConstruct.Result = true;
						fileConstruct.OutputFileName =
							Utilities.GenerateOutputFileNameForDownload(remoteFilesPath,
							                                            fileConstruct.FullName,
							                                            localFiles,
							                                            binder.PreserveFolderStructure);

						Log(R.ActivityRunningSharePointDownloadFile, fileConstruct.FullName, fileConstruct.OutputFileName);

						if (!binder.OverwriteIfExist)
						{
							if (File.Exists(fileConstruct.OutputFileName))
							{
								fileConstruct.Result = false;
								fileConstruct.Error = string.Format(
									R.ErrorFileAlreadyExist_f,
									fileConstruct.OutputFileName);
								
								// Result and Error are set before Muffle. If Muffle returns, the
								// download below is skipped and the row records the reason.
								Muffle(() => {
								       	throw new ActivityException(
								       		SharePointError.FileAlreadyExist,
								       		fileConstruct.Error);
								       });
							}
						}
						
						if (fileConstruct.Result)
						{
							// In this mode downloads are called directly, not through
							// ThreadExecution.
							sharePoint.DownloadFile(fileConstruct.FullName,
							                        fileConstruct.OutputFileName);
						}

						if (!string.IsNullOrEmpty(resultDataset))
						{
							DS.Rows.Add(DS.CreateRow(
								fileConstruct.FullName,
								fileConstruct.Size,
								fileConstruct.ModifiedDate,
								fileConstruct.OutputFileName,
								fileConstruct.Result,
								fileConstruct.Error
							));
						}
					}

					if (!string.IsNullOrEmpty(resultDataset))
					{
						CreateDataset(resultDataset, DS);
					}

					Progress = 85;

					// The total is the number of listed files, not files downloaded. If every
					// listed file was skipped as existing, this error is not raised.
					if (total == 0)
						Muffle(() =>
						       {
						       	throw new ActivityException(
						       		SharePointError.NoFilesDownlaoded,
						       		R.ErrorNoFilesWereDownloaded);
						       });
				}
				catch (AmAbortException)
				{
					throw;
				}
				catch (Exception ex)
				{
					ErrorArgs error = new ErrorArgs();
					error.Activity =
						R.ActivityLabelSharePointDownloadFiles;
					error.Url = sp.SiteURL;
					GetException(ex, error);
				}
				
				Progress = 90;
			}
			else
			{
				string fileUrl = binder.RURL;
				string destFile = binder.RDestination;
				bool overwrite = binder.IsOverwrite;

				Log(R.ActivityRunningSharePointDownloadFile, fileUrl, destFile);
				// This check runs before connecting and outside the try, so the file-exists error
				// is thrown directly and never goes through GetException.
				if (!overwrite && File.Exists(destFile))
					throw new ActivityException(
						SharePointError.FileAlreadyExist,
						R.ErrorFileAlreadyExist_f, destFile);

				ServerConstruct sp =
					GetSharePointServer(binder);
				
				Progress = 30;

				try
				{
					ISharePoint sharePoint =
						GetISharePoint(sp);
					ThreadExecution.Execute(
						() => sharePoint.DownloadFile(fileUrl,
						                              destFile), this);
				}
				catch (AmAbortException)
				{
					throw;
				}
				catch (Exception ex)
				{
					ErrorArgs error = new ErrorArgs();
					error.Activity =
						R.ActivityLabelSharePointDownloadFiles;
					error.Url = sp.SiteURL;
					GetException(ex, error);
				}
				
				Progress = 90;
			}
		}
	}
}
