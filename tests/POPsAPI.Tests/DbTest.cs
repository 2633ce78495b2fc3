using System.Data;
using System.Linq;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    /// <summary>
    /// Starts each test from an empty database stand-in and feeds it the rows a database would return.
    /// </summary>
    public abstract class DbTest
    {
        protected DbTest()
        {
            clsDBProcess.Statements.Clear();
            clsDBProcess.Results.Clear();
            clsDBProcess.Failure = null;
        }

        /// <summary>Queues the answer of the next select.</summary>
        protected static void Answer(params DataTable[] tables)
        {
            clsDBProcess.Results.Enqueue(tables);
        }

        /// <summary>A table of the comma-separated columns, filled row by row from values.</summary>
        protected static DataTable Rows(string columns, params object[] values)
        {
            var table = new DataTable();
            foreach (var column in columns.Split(','))
                table.Columns.Add(column);
            for (int i = 0; i < values.Length; i += table.Columns.Count)
                table.Rows.Add(values.Skip(i).Take(table.Columns.Count).ToArray());
            return table;
        }

        protected static string Sql(int index)
        {
            return clsDBProcess.Statements[index].Key;
        }

        protected static object Param(int index, string name)
        {
            return clsDBProcess.Statements[index].Value.Single(p => p.ParameterName == name).Value;
        }
    }
}
