/*
 * Turns forward-slash SharePoint paths and wildcard file patterns into concrete destination names
 * for uploads and downloads. Both generators split the output path into a directory and a file
 * pattern. When folder structure is preserved, they append the input file's sub-folder relative to
 * the input root. They then normalise separators, make sure the destination folder exists (on the
 * server through ISharePoint for uploads, on local disk for downloads) and fill in '*' and '?'
 * through ResolveFileName. ErrorArgs carries context that the runtimes hand to their error
 * handler.
 */
using System;
using System.IO;
using System.Text;
using BelveNex.Plugins.SharePoint.Core;

namespace BelveNex.Plugins.SharePoint.Runtime
{
    /// <summary>
    /// Holds context about a failed operation, such as the activity label, site URL or library
    /// title. The runtimes fill in only the fields that apply to them.
    /// </summary>
    public class ErrorArgs
    {
        public string Activity { get; set; }
        public string Title { get; set; }
        public string Group { get; set; }
        public string Url { get; set; }
        public string Role { get; set; }
        public string View { get; set; }
        public string Workflow { get; set; }
        public string ID { get; set; }
    }

    public class Utilities
    {
        /// <summary>
        /// Returns the text before the last '/'. For example, "Docs/a/b.txt" gives "Docs/a",
        /// "/b.txt" gives "/", and a string with no slash gives an empty string.
        /// </summary>
        public static string GetDirectoryName(string fullPath)
        {
            int index = fullPath.LastIndexOf(Path.AltDirectorySeparatorChar);
            if (index == 0)//if '/' is the first char
                return fullPath.Substring(0, 1);
            else if (index > 0)
                return fullPath.Substring(0, index);
            return string.Empty;
        }

        /// <summary>
        /// Returns the first path segment, the text before the first '/'. For example,
        /// "Docs/a/b.txt" gives "Docs", a leading slash gives "/", and no slash gives an empty
        /// string.
        /// </summary>
        public static string GetLibraryName(string fullPath)
        {
            int index = fullPath.IndexOf(Path.AltDirectorySeparatorChar);
            if (index == 0)//if '/' is the first char
                return fullPath.Substring(0, 1);
            else if (index > 0)
                return fullPath.Substring(0, index);
            return string.Empty;
        }

        /// <summary>
        /// Returns the text after the last '/'. With no slash, LastIndexOf gives -1, so the whole
        /// string is returned.
        /// </summary>
        public static string GetFileName(string fullPath)
        {
            return fullPath.Substring(fullPath.LastIndexOf(Path.AltDirectorySeparatorChar) + 1);
        }

        /// <summary>
        /// Builds the server-side target URL for one uploaded file, creating the destination folder
        /// in the given library if it is missing.
        /// </summary>
        public static string GenerateOutputFileNameForUpload(string inputPath, string inputFilePath, string outputPath, bool preserveFolderStructure, String library, ISharePoint sharePoint)
        {
            string result = string.Empty;
            try
            {
                // The output path is a SharePoint path, so it is split on '/' using the helpers
                // above rather than System.IO.
                string directory = GetDirectoryName(outputPath);

                string file = GetFileName(outputPath);
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(file);
                string fileExt = Path.GetExtension(file);

                if (preserveFolderStructure)
                {
                    // An input path may carry extra text after a '|'; only the part before the
                    // first '|' is used as the base path, and only when the '|' is not the first
                    // character.
                    var filePath = inputPath;
                    if (filePath.IndexOf('|') > 0)
                        filePath = filePath.Substring(0, filePath.IndexOf('|'));

                    var baseDirectory = Path.GetDirectoryName(filePath);
                    var fileDirectory = Path.GetDirectoryName(inputFilePath);

                    // Removing the base directory text leaves the file's sub-folder. For example,
                    // base "C:\in" and file folder "C:\in\sub" give "\sub", which is appended to
                    // the output directory.
                    fileDirectory = fileDirectory.Replace(baseDirectory, string.Empty);

                    directory = directory + fileDirectory;
                }

                // A trailing separator is ensured so that the file name can be appended directly.
                if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()) && !directory.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    result = directory + Path.DirectorySeparatorChar.ToString();
                }
                else
                    result = directory;

                // Backslashes become '/', and "//" pairs are then collapsed. For example, "Docs" +
                // "\sub" becomes "Docs\sub\" and then "Docs/sub/".
                result = result.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                result = result.Replace("//", Path.AltDirectorySeparatorChar.ToString());

                if (!sharePoint.FolderExist(result))
                {
                    sharePoint.CreateNestedFolder(library, result);
                }
                // A "*" name or a ".*" extension is taken from the local input file.
                if (fileNameWithoutExt.Equals("*"))
                    fileNameWithoutExt = Path.GetFileNameWithoutExtension(inputFilePath);

                if (fileExt.Equals(".*"))
                    fileExt = Path.GetExtension(inputFilePath);

                // An empty or bare "*" file part keeps the input file's full name.
                if (file == string.Empty || file.Equals("*"))
                {
                    result += Path.GetFileName(inputFilePath);
                }
                else
                {
                    // With no wildcards left, the name and extension are used literally; otherwise
                    // the name pattern is resolved against the input name and the extension is
                    // appended as it stands.
                    if (!fileNameWithoutExt.Contains("*") && !fileNameWithoutExt.Contains("?") && !fileExt.Contains("*") && !fileExt.Contains("?"))
                    {
                        result = result + fileNameWithoutExt + fileExt;
                    }
                    else
                    {
                        var rFile = ResolveFileName(fileNameWithoutExt, Path.GetFileNameWithoutExtension(inputFilePath));
                        result = result + rFile + fileExt;
                    }
                }
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception that carries only the original message.
                throw new Exception(ex.Message);
            }
            return result;

        }

        /// <summary>
        /// Builds the local target path for one downloaded file, creating the local directory tree
        /// if it is missing. The output path is parsed with System.IO, while the remote input path
        /// is parsed with the '/'-based helpers above.
        /// </summary>
        public static string GenerateOutputFileNameForDownload(string inputPath, string inputFilePath, string outputPath, bool preserveFolderStructure)
        {
            string result = string.Empty;
            try
            {
                string directory = Path.GetDirectoryName(outputPath);

                string file = Path.GetFileName(outputPath);
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(outputPath);
                string fileExt = Path.GetExtension(outputPath);

                if (preserveFolderStructure)
                {
                    var filePath = inputPath;
                    if (filePath.IndexOf('|') > 0)
                        filePath = filePath.Substring(0, filePath.IndexOf('|'));

                    var baseDirectory = Utilities.GetDirectoryName(filePath);
                    var fileDirectory = Utilities.GetDirectoryName(inputFilePath);
                    // When the base directory is no longer than the file's directory, its length
                    // is cut from the front. For example, base "Docs/a" and file folder "Docs/a/b"
                    // give "/b".
                    if ((baseDirectory != null) && (fileDirectory != null))
                    {
                        if (baseDirectory.Length <= fileDirectory.Length)
                            fileDirectory = fileDirectory.Substring(baseDirectory.Length, fileDirectory.Length - baseDirectory.Length);
                    }
                    // Joining with '\' and then a leading "/b" yields mixed separators, which the
                    // next step normalises.
                    directory = directory + Path.DirectorySeparatorChar + fileDirectory;
                }

                // All slashes become backslashes before the doubled-separator handling below.
                directory = directory.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                // Collapses doubled separators, then restores the leading pair of a UNC output path
                // so that it keeps both backslashes.
                bool isUnc = outputPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar).StartsWith(Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar.ToString());
                directory = directory.Replace(Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar.ToString(), Path.DirectorySeparatorChar.ToString());
                if (isUnc)
                    directory = (Path.DirectorySeparatorChar.ToString() + directory);

                if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    result = directory + Path.DirectorySeparatorChar;
                }
                else
                    result = directory;

                // CreateDirectory builds any missing parent folders as well.
                if (!Directory.Exists(result))
                {
                    Directory.CreateDirectory(result);
                }

                // Wildcard parts are filled from the remote file's name, taken after its last '/'.
                if (fileNameWithoutExt.Equals("*"))
                    fileNameWithoutExt = Path.GetFileNameWithoutExtension(Utilities.GetFileName(inputFilePath));

                if (fileExt.Equals(".*"))
                    fileExt = Path.GetExtension(Utilities.GetFileName(inputFilePath));

                if (file == string.Empty || file.Equals("*"))
                    result += Utilities.GetFileName(inputFilePath);
                else
                {
                    if (!fileNameWithoutExt.Contains("*") && !fileNameWithoutExt.Contains("?") && !fileExt.Contains("*") && !fileExt.Contains("?"))
                    {
                        result = result + fileNameWithoutExt + fileExt;
                    }
                    else
                    {
                        var rFile = ResolveFileName(fileNameWithoutExt, Path.GetFileNameWithoutExtension(Utilities.GetFileName(inputFilePath)));
                        result = result + rFile + fileExt;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Fills a name pattern from a file name: '?' copies the file name's character at the same
        /// position, '*' inserts the name, and other characters are copied as they are. For
        /// example, "a?c" with "xyz" gives "ayc", and "*_v2" with "report" gives "report_v2".
        /// </summary>
        public static string ResolveFileName(string pattern, string fileName)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // When the pattern has no extension, the file's extension is appended to it, so it
                // is copied as literal characters.
                if (!Path.HasExtension(pattern))
                {
                    pattern += Path.GetExtension(fileName);
                }
                fileName = Path.GetFileNameWithoutExtension(fileName);
                // Once a '*' has been expanded, later '?' characters copy nothing.
                bool belongToName = true;

                int insertIndex = 0;
                for (int i = 0; i < pattern.Length; i++)
                {
                    if (pattern[i] == '?')
                    {
                        if (belongToName && i < fileName.Length)
                        {
                            sb.Insert(insertIndex, fileName[i]);
                            insertIndex++;
                        }
                    }
                    else if (pattern[i] == '*')
                    {
                        // A '*' that is not at the end takes the name's characters from the insert
                        // position. A trailing '*' appends the whole name instead, as in "pre_*"
                        // with "report", which gives "pre_report".
                        if (belongToName && i < fileName.Length && !pattern.EndsWith("*"))
                        {
                            sb.Append(fileName.Substring(insertIndex, fileName.Length - i));
                            insertIndex = insertIndex + (fileName.Length - i);
                            belongToName = false;
                        }
                        else
                        {
                            sb.Append(fileName);
                            insertIndex = insertIndex + fileName.Length;
                            belongToName = false;
                        }
                    }
                    else
                    {
                        sb.Insert(insertIndex, pattern[i]);
                        insertIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Maps a remote path onto the library's relative URL by dropping its first segment. For
        /// example, "Docs/sub/a.txt" with "/sites/s/Docs" gives "/sites/s/Docs/sub/a.txt".
        /// </summary>
        internal static string GetRemoteFilesPath(string remoteFile, string libraryRelativeUrl)
        {

            int index = remoteFile.IndexOf(Path.AltDirectorySeparatorChar);
            // A leading '/' selects every file in the library, whatever follows it; a path with no
            // '/' yields an empty string.
            if (index == 0)
            {
                return string.Join(Path.AltDirectorySeparatorChar.ToString(), libraryRelativeUrl, "*.*");
            }
            else if (index > 0)
            {
                return string.Join(Path.AltDirectorySeparatorChar.ToString(), libraryRelativeUrl, remoteFile.Substring(index + 1));
            }
            else
                return string.Empty;
        }
    }
}
