// Plain stand-in for the maker's data access and the SQL Server behind it, which can't run here:
// it keeps every statement with its parameters in order, and answers each select with the next
// result that its user queued, or an empty one.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace ZENMETOR.Util
{
    public static class clsDBProcess
    {
        /// <summary>Every statement received, in order, with its parameters.</summary>
        public static readonly List<KeyValuePair<string, SqlParameter[]>> Statements = new List<KeyValuePair<string, SqlParameter[]>>();
        /// <summary>The results of the coming selects, one DataTable[] a select.</summary>
        public static readonly Queue<DataTable[]> Results = new Queue<DataTable[]>();
        /// <summary>When set, the next statement fails with it, as a failing database would.</summary>
        public static System.Exception Failure;

        private static DataTable[] Receive(string sql, SqlParameter[] parameters)
        {
            Statements.Add(new KeyValuePair<string, SqlParameter[]>(sql, parameters));
            var failure = Failure;
            Failure = null;
            if (failure != null)
                throw failure;
            return Results.Count > 0 ? Results.Dequeue() : new DataTable[0];
        }

        public static void DBSelect(string sql, ArrayList list, bool log, params SqlParameter[] parameters)
        {
            foreach (var table in Receive(sql, parameters).Take(1))
                foreach (DataRow row in table.Rows)
                    list.Add(row.ItemArray.Select(o => o?.ToString()).ToArray());
        }

        public static void DBSelect(string sql, DataSet ds, bool log, params SqlParameter[] parameters)
        {
            var tables = Receive(sql, parameters);
            for (int i = 0; i < tables.Length; i++)
            {
                var table = tables[i].Copy();
                table.TableName = i == 0 ? "Table" : "Table" + i;
                ds.Tables.Add(table);
            }
        }

        public static void DBSelect(string sql, DataTable dt, bool log, bool option, params SqlParameter[] parameters)
        {
            foreach (var table in Receive(sql, parameters).Take(1))
            {
                foreach (DataColumn column in table.Columns)
                    if (!dt.Columns.Contains(column.ColumnName))
                        dt.Columns.Add(column.ColumnName, column.DataType);
                foreach (DataRow row in table.Rows)
                    dt.ImportRow(row);
            }
        }

        public static string DBSelect(string sql, bool log, params SqlParameter[] parameters)
        {
            var tables = Receive(sql, parameters);
            return tables.Length > 0 && tables[0].Rows.Count > 0 ? tables[0].Rows[0][0].ToString() : "";
        }

        public static void DBExec(string sql, bool log, params SqlParameter[] parameters)
        {
            Receive(sql, parameters);
        }
    }
}
