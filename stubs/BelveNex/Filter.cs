// Stand-in for the host's file filter: lists the local files that a filter's settings match.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelveNex.Utilities.v10.Filter
{
    /// <summary>
    /// A filter's settings. Attribute states: 0 ignores the attribute, 1 needs it set, 2 needs it
    /// clear.
    /// </summary>
    public class FilterConstruct
    {
        public string Source { get; set; }
        public bool MatchCase { get; set; }
        public string ExcludeMask { get; set; }
        public string RegularExpression { get; set; }
        public bool IsOlder { get; set; }
        public DateTime OlderDateTime { get; set; }
        public bool IsNewer { get; set; }
        public DateTime NewerDateTime { get; set; }
        public bool SubFolder { get; set; }
        public bool OnlyFolders { get; set; }
        public bool BothFileandFolder { get; set; }
        public int Readonly { get; set; }
        public int Archive { get; set; }
        public int System { get; set; }
        public int Hidden { get; set; }
        public int Compressed { get; set; }
        public int Encrypted { get; set; }

        /// <summary>True when a name matches a mask of '*' and '?' (several joined by ';', '|' or ',').</summary>
        public bool MatchesMask(string name, string masks)
        {
            var options = MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
            return masks.Split(new[] { ';', '|', ',' }, StringSplitOptions.RemoveEmptyEntries).Any(mask =>
                Regex.IsMatch(name, "^" + Regex.Escape(mask.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", options));
        }

        /// <summary>True when a file's name and modified time pass the mask, exclusions and dates.</summary>
        public bool Matches(string name, DateTime modified, string mask)
        {
            if (!MatchesMask(name, mask == "*.*" ? "*" : mask))
                return false;
            if (!string.IsNullOrEmpty(ExcludeMask) && MatchesMask(name, ExcludeMask))
                return false;
            if (!string.IsNullOrEmpty(RegularExpression) && Regex.IsMatch(name, RegularExpression, MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase))
                return false;
            if (IsOlder && modified >= OlderDateTime)
                return false;
            return !IsNewer || modified > NewerDateTime;
        }
    }

    public class FileFilter
    {
        public bool StopExecution { get; set; }

        public List<string> GetFileList(FilterConstruct filter)
        {
            var result = new List<string>();
            foreach (var source in filter.Source.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var folder = Path.GetDirectoryName(source);
                if (string.IsNullOrEmpty(folder))
                    folder = Environment.CurrentDirectory;
                if (StopExecution || !Directory.Exists(folder))
                    continue;
                var option = filter.SubFolder ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                var entries = filter.OnlyFolders ? Directory.GetDirectories(folder, "*", option)
                    : filter.BothFileandFolder ? Directory.GetFileSystemEntries(folder, "*", option)
                    : Directory.GetFiles(folder, "*", option);
                foreach (var entry in entries.OrderBy(e => e, StringComparer.Ordinal))
                {
                    var info = new FileInfo(entry);
                    if (filter.Matches(info.Name, info.LastWriteTime, Path.GetFileName(source)) && HasAttributes(filter, info.Attributes)
                        && !result.Contains(entry))
                        result.Add(entry);
                }
            }
            return result;
        }

        private static bool HasAttributes(FilterConstruct filter, FileAttributes attributes)
        {
            var states = new[]
            {
                Tuple.Create(filter.Readonly, FileAttributes.ReadOnly), Tuple.Create(filter.Archive, FileAttributes.Archive),
                Tuple.Create(filter.System, FileAttributes.System), Tuple.Create(filter.Hidden, FileAttributes.Hidden),
                Tuple.Create(filter.Compressed, FileAttributes.Compressed), Tuple.Create(filter.Encrypted, FileAttributes.Encrypted)
            };
            return states.All(s => s.Item1 == 0 || ((attributes & s.Item2) != 0) == (s.Item1 == 1));
        }
    }
}
