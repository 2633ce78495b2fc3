/*
 * Builds the profit-and-loss and expense report queries. HDATE text is grouped by day, month or
 * year through Util.GetHdateColumnByPeriod, and both queries run through Select, which binds
 * @FROM, @TO and @ROUND. Each query returns a DataTable whose Period column holds the grouping
 * key.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using POPsAPI.Helper;
using POPsAPI.Models.Enum;
using ZENMETOR.Util;

namespace POPsAPI.Repositories
{
    public static class ReportsRepository
    {
        public static DateTime ReportDateTime(string hdate)
        {
            // Expects exactly yyyyMMdd text; ParseExact throws a FormatException on anything else.
            return Util.GetDateTimePeriod(SelectedPeriodTabEnum.Day, hdate);
        }

        private static DataTable Select(string sql, string from, string to, int round)
        {
            var table = new DataTable();
            // from and to are compared as text with BETWEEN, so both must be in yyyyMMdd form, and
            // both ends are included.
            clsDBProcess.DBSelect(sql, table, false, true,
                new SqlParameter("@FROM", from), new SqlParameter("@TO", to), new SqlParameter("@ROUND", round));
            return table;
        }

        /// <summary>
        /// Sales (TOTAL), their cost (COST) and the gross profit (PROFIT) per period.
        /// </summary>
        public static DataTable REP_PROFIT_LOSS_REPORT(string from, string to, int round, SelectedPeriodTabEnum? period)
        {
            // For Month this becomes LEFT(D.HDATE, 6), grouping on the yyyyMM prefix, and for Year
            // LEFT(D.HDATE, 4). Only this expression is formatted into the SQL; the dates stay
            // parameters.
            var column = Util.GetHdateColumnByPeriod(period, "D.HDATE");
            // Only sale lines with LNO = 0 are counted. Cost is each line's quantity times the
            // item's current ITEM.COST, and PROFIT is rounded from unrounded sums, so it can
            // differ from TOTAL − COST by one rounding step.
            return Select(string.Format(@"SELECT {0} AS Period, ROUND(SUM(D.SPRICE), @ROUND) AS TOTAL, ROUND(SUM(D.QTY * I.COST), @ROUND) AS COST
, ROUND(SUM(D.SPRICE) - SUM(D.QTY * I.COST), @ROUND) AS PROFIT
FROM SALE_D D JOIN ITEM I ON I.ITEM_CODE = D.ITEM_CODE
WHERE D.HDATE BETWEEN @FROM AND @TO AND D.LNO = 0
GROUP BY {0}", column), from, to, round);
        }

        /// <summary>
        /// Expenses (TOTAL) per period.
        /// </summary>
        public static DataTable REP_Expense(string from, string to, int round, SelectedPeriodTabEnum? period)
        {
            var column = Util.GetHdateColumnByPeriod(period, "E.HDATE");
            // Expenses are filtered and grouped on the same HDATE key as the profit query, so
            // their Period values match row for row.
            return Select(string.Format(@"SELECT {0} AS Period, ROUND(SUM(E.AMT), @ROUND) AS TOTAL
FROM EXPENSE E
WHERE E.HDATE BETWEEN @FROM AND @TO
GROUP BY {0}", column), from, to, round);
        }
    }
}
