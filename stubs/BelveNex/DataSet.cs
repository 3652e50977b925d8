// Stand-in for the host's dataset type: named columns and rows of values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Plugins.Types
{
    public class DataSet
    {
        public List<string> Columns { get; private set; }
        public List<object[]> Rows { get; } = new List<object[]>();

        public DataSet(params string[] columns)
        {
            Columns = columns.ToList();
        }

        /// <summary>Columns from the type's public properties, in declaration order.</summary>
        public DataSet(Type type)
        {
            Columns = type.GetProperties().OrderBy(p => p.MetadataToken).Select(p => p.Name).ToList();
        }

        public object[] CreateRow(params object[] values)
        {
            return values;
        }

        /// <summary>The value of the named column in a row.</summary>
        public object Get(object[] row, string column)
        {
            return row[Columns.IndexOf(column)];
        }

        public override string ToString()
        {
            return string.Join(" | ", Columns) + string.Concat(Rows.Select(r =>
                Environment.NewLine + string.Join(" | ", r.Select(Convert.ToString))));
        }
    }
}
