/*
 * Plain data holders: an order key made of sale date and check number, a from–to date range, and
 * an inventory line with quantity and unit cost.
 */
using System;

namespace POPsAPI.Models
{
    public class OrderID
    {
        public string SaleDate { get; set; }
        public string CheckNo { get; set; }
    }

    public class DateTimePair
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }

    public class InventoryItem
    {
        public string ItemCode { get; set; }
        public decimal Qty { get; set; }
        public decimal UnitCost { get; set; }
    }
}
