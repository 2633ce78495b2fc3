/*
 * Holds what the management dashboard shows for one period. The period kind and date range are
 * fixed by the constructor, OverviewCharts carries five time series for the charts, and the arrays
 * hold sales by business type, by hour and by employee, plus top and low items and categories. The
 * chart container is created with the object, so OverviewCharts is never null, while every array
 * and series stays null until a caller assigns it.
 */
using System;
using POPsAPI.Models.Enum;

namespace POPsAPI.Models
{
    /// <summary>
    /// What the management pad's dashboard shows for one period.
    /// </summary>
    public class POPsManagementDasboardData
    {
        public POPsManagementDasboardData(SelectedPeriodTabEnum selectedPeriod, DateTimePair dates)
        {
            SelectedPeriod = selectedPeriod;
            // Dates is kept as passed, with no null check and no check that From is before To.
            Dates = dates;
        }

        public SelectedPeriodTabEnum SelectedPeriod { get; }
        public DateTimePair Dates { get; }
        /// <summary>
        /// Get-only and created here, so callers fill its series in place rather than replace it.
        /// </summary>
        public OverviewChartData OverviewCharts { get; } = new OverviewChartData();
        public SalesByTypeData[] SalesByType { get; set; }
        public SalesByHourData[] SalesByHour { get; set; }
        public EmployeeData[] SalesByEmployees { get; set; }
        public TopLowData[] TopItems { get; set; }
        public TopLowData[] TopCategories { get; set; }
        public TopLowData[] LowItems { get; set; }
        public TopLowData[] LowCategories { get; set; }

        public class OverviewChartData
        {
            public SeriesValue[] TotalSalesSeriesValues { get; set; }
            public SeriesValue[] TotalExpenseSeriesValues { get; set; }
            public SeriesValue[] TotalCostSeriesValues { get; set; }
            public SeriesValue[] TotalGrossProfitSeriesValues { get; set; }
            public SeriesValue[] TotalNetProfitSeriesValues { get; set; }

            public class SeriesValue
            {
                /// <summary>
                /// A point is fixed at construction: Date and Value have no setters.
                /// </summary>
                public SeriesValue(DateTime date, decimal value)
                {
                    Date = date;
                    Value = value;
                }

                public DateTime Date { get; }
                public decimal Value { get; }
            }
        }

        public class SalesByTypeData
        {
            public string BusinessType { get; set; }
            public int SaleCount { get; set; }
            public decimal SaleAmt { get; set; }
        }

        public class SalesByHourData
        {
            public int Hour { get; set; }
            public int SaleCountByHour { get; set; }
            public decimal SaleAmtByHour { get; set; }
        }

        public class EmployeeData
        {
            public string EmployeeName { get; set; }
            public int SalesCount { get; set; }
            public decimal SalesAmount { get; set; }
            public string GroupName { get; set; }
        }

        public class TopLowData
        {
            /// <summary>
            /// One TopLowData class serves all four lists; this value records whether a row belongs
            /// to a top list or a low list.
            /// </summary>
            public enum OrderByTypeEnum { Top, Low }

            public string Name { get; set; }
            public decimal Amt { get; set; }
            public double Qty { get; set; }
            public OrderByTypeEnum OrderByType { get; set; }
            public int SalesCount { get; set; }
        }
    }
}
