/*
 * Tests the report helpers of CommandReceiverUtil: statistics, sales by employee, item, category
 * and payment type, the dashboard, the cashier image, inventory transfer, log zipping and call
 * centre order status. Queued answers must follow each method's select order. Several checks
 * inspect the built SQL for the chosen grouping, order, rounding and date filter. The dashboard
 * tests also check that days or months with no rows are filled with zeros between the From and To
 * dates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using POPsAPI.Helper;
using POPsAPI.Models;
using POPsAPI.Models.Enum;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    public class ReportsTests : DbTest
    {
        [Fact]
        public void GetStatistcs_gives_nine_pairs_with_the_month_percentage_or_null()
        {
            // One row holding all the totals plus last and current month sales.
            Answer(Rows("TotalOrders,TotalTakeOut,TotalDineIn,TotalDelivery,TotalCash,TotalCard,TotalCheck,TotalSales,LastMonth,CurrMonth",
                "9", "2", "3", "4", "5", "6", "7", "80", "100", "300"));

            var stats = CommandReceiverUtil.GetStatistcs();

            // Nine label/value pairs: sales first, orders second, check eighth and the month
            // percentage ninth.
            Assert.Equal(9, stats.Length);
            Assert.Equal(new[] { "Total Sales", "80" }, stats[0]);
            Assert.Equal(new[] { "Total Orders", "9" }, stats[1]);
            Assert.Equal(new[] { "Total Check", "7" }, stats[7]);
            Assert.Equal(new[] { "Percentage sales", "100" }, stats[8]);
            // The line after the INTO #T8 line must filter HDATE on today's date in style 112
            // (yyyymmdd).
            var lines = Sql(0).Split('\n');
            Assert.Contains("HDATE=CONVERT(VARCHAR,GETDATE(),112)", lines[Array.FindIndex(lines, o => o.Contains("INTO #T8")) + 1]);
            Assert.Contains("DATEPART(YEAR,Convert(datetime,HDATE))=DATEPART(YEAR,DATEADD(MONTH,-1,GETDATE()))", Sql(0));
            Assert.Contains("DATEPART(YEAR,Convert(datetime,HDATE))=DATEPART(YEAR,GETDATE())", Sql(0));
            // With no answer left, GetStatistcs gives null.
            Assert.Null(CommandReceiverUtil.GetStatistcs());

            Answer(Rows("TodayBills,TodaySales,MonthSales", "3", "45", "900"));
            // The mobile form returns today's sales, today's bills and month sales in that order.
            Assert.Equal(new[] { "45", "3", "900" }, CommandReceiverUtil.GetStatistcsMobile());
        }

        [Fact]
        public void Sales_reports_group_by_period_and_order_as_asked()
        {
            // The first select reads the rounding digits from FILED3 of the FM/101 row. That value
            // is set as @round in the report, and a Month period groups by the first six
            // characters of HDATE.
            Answer(Rows("FILED3", "2"));
            Answer(Rows("Period,LastName,AMT", "202612", "Kim", "10"));
            var emp = CommandReceiverUtil.GetEmpSales("20260101", "20261231", SelectedPeriodTabEnum.Month);
            Assert.Equal("Kim", emp.Rows[0]["LastName"]);
            Assert.Equal("FM", Param(0, "@BASH_CODE"));
            Assert.Equal("101", Param(0, "@BASD_CODE"));
            Assert.Contains("set @round = 2", Sql(1));
            Assert.Contains("select LEFT(SH.HDATE, 6) AS Period", Sql(1));
            Assert.Contains("WHERE SH.HDATE BETWEEN '20260101' AND '20261231'", Sql(1));

            Answer(Rows("NAME,QTY", "Tea", "4"));
            // A true third argument ranks by QTY and the fifth argument sets TOP; the default last
            // argument sorts descending.
            Assert.Equal("Tea", CommandReceiverUtil.GetTopItems("20261201", "20261213", true, 2, 5).Rows[0]["NAME"]);
            Assert.Contains("SELECT   TOP 5 I.ITEM_CODE", Sql(2));
            Assert.Contains("ORDER BY QTY DESC", Sql(2));
            // False ranks by Percentage, a null count drops TOP and a false last argument sorts
            // ascending; no answer is queued, so only the SQL is checked.
            CommandReceiverUtil.GetTopItems("20261201", "20261213", false, 2, null, false);
            Assert.Contains("Percentage", Sql(3));
            Assert.Contains("ORDER BY Percentage ASC", Sql(3));

            Answer(Rows("CATEGORY,QTY", "Drinks", "4"));
            // The fourth argument is the rounding used in SUM(ROUND(A.SPRICE, 2)), and false sorts
            // ascending.
            Assert.Equal("Drinks", CommandReceiverUtil.GetTopCategories("20261201", "20261213", true, 2, 3, false).Rows[0]["CATEGORY"]);
            Assert.Contains("SUM(ROUND(A.SPRICE, 2)) as AMT", Sql(4));
            Assert.Contains("ORDER BY QTY ASC", Sql(4));

            Answer(Rows("CNT,Payment,PAY_TYPE", "3", "Cash", "100"));
            // Only sales with a cancel number filled in are counted, within the given HDATE range.
            Assert.Equal("Cash", CommandReceiverUtil.GetPayType("20261201", "20261213").Rows[0]["Payment"]);
            Assert.Contains("WHERE A.HDATE BETWEEN '20261201' and '20261213'", Sql(5));
            Assert.Contains("AND CANCEL_SNO IS NOT NULL", Sql(5));
        }

        [Fact]
        public void GetDashboard_fills_series_and_rows_of_the_period()
        {
            // Answers in dashboard order: types and hours together, then employees, totals (days 1
            // and 3 only), expenses, top items, top categories, low items and low categories.
            Answer(Rows("Period,TYPE,CNT,AMT", "20261201", "D", "2", "30"), Rows("Period,HOUR,AMT,CNT", "20261201", "12", "30", "2"));
            Answer(Rows("Period,group_name,LastName,CNT,AMT", "20261201", "Waiters", "Kim", "2", "30"));
            Answer(Rows("Period,TOTAL,COST,PROFIT", "20261201", "100", "40", "60", "20261203", "50", "20", "30"));
            Answer(Rows("Period,TOTAL", "20261201", "10"));
            Answer(Rows("NAME,AMT,QTY,CNT", "Tea", "20", "4", "2"));
            Answer(Rows("CATEGORY,AMT,QTY,CNT", "Drinks", "20", "4", "2"));
            Answer(Rows("NAME,AMT,QTY,CNT", "Cake", "1", "1", "1"));
            Answer(Rows("CATEGORY,AMT,QTY,CNT", "Sweets", "1", "1", "1"));
            var dates = new DateTimePair { From = new DateTime(2026, 12, 1), To = new DateTime(2026, 12, 3) };

            var data = CommandReceiverUtil.GetDashboard(new KeyValuePair<SelectedPeriodTabEnum, DateTimePair>(SelectedPeriodTabEnum.Day, dates), 2);

            var charts = data.OverviewCharts;
            // Each day from From to To gets a point, and day 2 with no row gets 0.
            Assert.Equal(new[] { 1, 2, 3 }, charts.TotalSalesSeriesValues.Select(o => o.Date.Day));
            Assert.Equal(new[] { 100m, 0, 50 }, charts.TotalSalesSeriesValues.Select(o => o.Value));
            Assert.Equal(new[] { 10m, 0, 0 }, charts.TotalExpenseSeriesValues.Select(o => o.Value));
            Assert.Equal(new[] { 40m, 0, 20 }, charts.TotalCostSeriesValues.Select(o => o.Value));
            Assert.Equal(new[] { 60m, 0, 30 }, charts.TotalGrossProfitSeriesValues.Select(o => o.Value));
            // Net profit is gross profit minus expense: 60 - 10 = 50 on day 1, and 30 - 0 = 30 on
            // day 3.
            Assert.Equal(new[] { 50m, 0, 30 }, charts.TotalNetProfitSeriesValues.Select(o => o.Value));
            Assert.Equal("D", data.SalesByType.Single().BusinessType);
            Assert.Equal(12, data.SalesByHour.Single().Hour);
            Assert.Equal("Waiters", data.SalesByEmployees.Single().GroupName);
            Assert.Equal("Tea", data.TopItems.Single().Name);
            Assert.Equal("Drinks", data.TopCategories.Single().Name);
            Assert.Equal(POPsManagementDasboardData.TopLowData.OrderByTypeEnum.Low, data.LowItems.Single().OrderByType);
            Assert.Equal("Sweets", data.LowCategories.Single().Name);
            // The dates are bound as yyyyMMdd in the third and fourth statements.
            Assert.Equal("20261201", Param(2, "@FROM"));
            Assert.Equal("20261203", Param(3, "@TO"));
#pragma warning disable CS0618
            Assert.Null(CommandReceiverUtil.GetMobileDashboard(2, default(MobileDashboardCallType)));
#pragma warning restore CS0618
        }

        [Fact]
        public void Dashboard_fills_missing_months_across_a_year_end()
        {
            // Empty type and hour tables and no employee answer, so only the totals for 202612
            // carry values.
            Answer(new DataTable(), new DataTable());
            Answer();
            Answer(Rows("Period,TOTAL,COST,PROFIT", "202612", "100", "40", "60"));
            var dates = new DateTimePair { From = new DateTime(2026, 11, 1), To = new DateTime(2027, 1, 31) };

            var data = CommandReceiverUtil.GetDashboard(new KeyValuePair<SelectedPeriodTabEnum, DateTimePair>(SelectedPeriodTabEnum.Month, dates), 2);

            // Month points run from November through January across the year end, with missing
            // months set to 0.
            Assert.Equal(new[] { new DateTime(2026, 11, 1), new DateTime(2026, 12, 1), new DateTime(2027, 1, 1) },
                data.OverviewCharts.TotalSalesSeriesValues.Select(o => o.Date));
            Assert.Equal(new[] { 0m, 100, 0 }, data.OverviewCharts.TotalSalesSeriesValues.Select(o => o.Value));
            Assert.Contains("LEFT(D.HDATE, 6) AS Period", Sql(2));
        }

        [Fact]
        public void GetCashierInImage_draws_lines_of_the_shown_currencies()
        {
            // One answer holds the box name, the employee's last name and the currencies; "Old" is
            // hidden and non-numeric. Two rounding reads follow.
            Answer(Rows("NAME", "Main box"), Rows("LASTNAME", "Kim"), Rows("NAME,FILED1,HIDE", "Half", "0.5", "0", "Old", "none", "1", "Ten", "10", "0"));
            Answer(Rows("FILED3", "2"));
            Answer(Rows("FILED3", "2"));

            var image = CommandReceiverUtil.GetCashierInImage("CB001", "E'1", new ArrayList { "4", "9", "3" }, "5", "37", true);

            Assert.NotNull(image);
            // From "CB001" only "001" is used as BASD_CODE, and the employee code has its quote
            // doubled.
            Assert.Contains("BASD_CODE = '001'", Sql(0));
            Assert.Contains("EMPLOYEE_CODE = 'E''1'", Sql(0));
            // Exactly the three queued selects are recorded.
            Assert.Equal(3, clsDBProcess.Statements.Count);
        }

        [Fact]
        public void Inventory_lists_items_and_transfers_them_with_the_total_cost()
        {
            Answer(Rows("ITEM_CODE,NAME1,QTY", "200001", "Milk", "3"));
            Assert.Equal("Milk", CommandReceiverUtil.GetInventoryItems().Rows[0]["NAME1"]);

            var items = new List<InventoryItem>
            {
                new InventoryItem { ItemCode = "200001", Qty = 2, UnitCost = 1.5m },
                new InventoryItem { ItemCode = "O'200002", Qty = 1, UnitCost = 4m },
            };
            // The date loses its dashes, and the header AMT is the total cost 2 * 1.5 + 1 * 4 =
            // 7.0. One SAD insert is written per item, numbered from 1, with its code bound as
            // @ITEM_CODE plus that number; the first line's AMT is 2 * 1.5 = 3.0.
            Assert.True(CommandReceiverUtil.TransferInvItems("2026-12-13", items));

            var sql = Sql(1);
            Assert.Contains("DBO.F_GETHNO_SAH('90', '20261213')", sql);
            Assert.Contains(", '7.0' -- AMT", sql);
            Assert.Equal(2, sql.Split(new[] { "INSERT INTO SAD" }, StringSplitOptions.None).Length - 1);
            Assert.Contains(", @ITEM_CODE2 -- ITEM_CODE", sql);
            Assert.Equal("O'200002", Param(1, "@ITEM_CODE2"));
            Assert.Contains(", '2' -- SNO", sql);
            Assert.Contains(", '3.0' -- AMT", sql);
        }

        [Fact]
        public void GetLog_zips_the_Log_folder_or_gives_null()
        {
            // The Log folder beside the binaries is removed first, so GetLog must give null when
            // it is absent.
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Assert.Null(CommandReceiverUtil.GetLog());

            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "pos.log"), "started");
            try
            {
                // The zip keeps the folder name in its entry paths and leaves no Log.zip file
                // behind.
                var bytes = CommandReceiverUtil.GetLog();
                using (var zip = new ZipArchive(new MemoryStream(bytes)))
                using (var reader = new StreamReader(zip.GetEntry("Log/pos.log").Open()))
                    Assert.Equal("started", reader.ReadToEnd());
                Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.zip")));
            }
            finally
            {
                // The folder is removed even when an assertion fails, so later runs start clean.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void GetOrderStatus_reports_each_order_for_the_call_centre()
        {
            // Answers per order, in order. Order 1: empty status, sale exists, REG_DATE. Orders 2
            // to 4: a status, the existence row and LASTDATE. Order 5: empty status, then nothing
            // exists. Order 6 finds no answers left and gets a null status.
            Answer();
            Answer(Rows("OrderExist,SaleExist", "0", "1"));
            Answer(Rows("REG_DATE", "2026-12-13 10:05:00"));
            Answer(Rows("STATUS", "1"));
            Answer(Rows("OrderExist,SaleExist", "1", "0"));
            Answer(Rows("LASTDATE", "2026-12-13 10:06:00"));
            Answer(Rows("STATUS", "7"));
            Answer(Rows("OrderExist,SaleExist", "0", "0"));
            Answer(Rows("LASTDATE", "2026-12-13 10:07:00"));
            Answer(Rows("STATUS", "2"));
            Answer(Rows("OrderExist,SaleExist", "0", "0"));
            Answer(Rows("LASTDATE", "2026-12-13 10:08:00"));
            Answer();
            Answer(Rows("OrderExist,SaleExist", "0", "0"));
            var ids = Enumerable.Range(1, 6).Select(i => new KeyValuePair<string, string>("20261213", "000" + i)).ToList();

            var result = CommandReceiverUtil.GetOrderStatus(ids);

            Assert.Equal(new KeyValuePair<OrderSenderStatusEnum?, string>[]
            {
                new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.CompletedSaleExist, "2026-12-13 10:05:00"),
                new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.InProcess, "2026-12-13 10:06:00"),
                new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.BusyOrderRequest, "2026-12-13 10:07:00"),
                new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.ErrorOrderExist, "2026-12-13 10:08:00"),
                new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.ErrorOrderExist, ""),
                new KeyValuePair<OrderSenderStatusEnum?, string>(null, ""),
            }, result);
            // The REG_DATE lookup for order 1 matches CHECK_LINK, the sale date followed by the
            // check number.
            Assert.Contains("WHERE CHECK_LINK = '202612130001'", Sql(2));
        }
    }
}
