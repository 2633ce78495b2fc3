/*
 * Renders a cashier-in slip as lines of monospaced text on a white bitmap and, unless only the
 * image is wanted, prints it on the default printer. The bitmap is returned in both cases, and the
 * caller owns it and its disposal.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace POPsAPI.Repositories
{
    public static class CashierRepository
    {
        /// <summary>
        /// Draws the cashier-in slip; unless only the image is asked for, also prints it on the
        /// default printer.
        /// </summary>
        public static Bitmap PrintCashierIn(string cashBoxName, string employeeName, string[] coinNames, string[] counts, string[] values, string totalAmt, string customAmt, string payType, bool getReceiptImage)
        {
            var lines = new List<string> { "CASHIER IN", cashBoxName, employeeName, "" };
            // coinNames drives the loop, so counts and values must have at least as many entries,
            // or an IndexOutOfRangeException is thrown.
            for (int i = 0; i < coinNames.Length; i++)
                lines.Add(string.Format("{0,-12}{1,6}{2,12}", coinNames[i], counts[i], values[i]));
            lines.Add("");
            lines.Add(string.Format("{0,-18}{1,12}", "CUSTOM", customAmt));
            lines.Add(string.Format("{0,-18}{1,12}", "TOTAL", totalAmt));
            lines.Add(string.Format("{0,-18}{1,12}", "PAY TYPE", payType));

            const int lineHeight = 20;
            // There is one spare line of height: 3 coins give 4 header lines, 3 coin lines, 1
            // blank and 3 totals, 11 lines, so the bitmap is 20 × 12 = 240 px tall.
            var slip = new Bitmap(300, lineHeight * (lines.Count + 1));
            using (var font = new Font(FontFamily.GenericMonospace, 10))
            using (var g = Graphics.FromImage(slip))
            {
                g.Clear(Color.White);
                for (int i = 0; i < lines.Count; i++)
                    g.DrawString(lines[i], font, Brushes.Black, 5, 5 + i * lineHeight);
            }

            if (!getReceiptImage)
            {
                using (var document = new PrintDocument())
                {
                    // HasMorePages keeps its default of false, so exactly one page is printed,
                    // with the slip drawn at its top-left corner.
                    document.PrintPage += (sender, e) => e.Graphics.DrawImage(slip, 0, 0);
                    document.Print();
                }
            }
            return slip;
        }
    }
}
