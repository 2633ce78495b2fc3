/*
 * Writes announcements to the ANNOUNCEMENT table with bound parameters.
 */
using System.Data.SqlClient;
using ZENMETOR.Util;

namespace POPsAPI.Repositories
{
    public static class AnnouncementRepository
    {
        /// <summary>
        /// Inserts an announcement that the pads show between from and to.
        /// </summary>
        public static void InsertAnnouncement(string code, string title, string text, string from, string to, bool useChk)
        {
            // useChk is stored as the text "1" or "0"; from and to go in as the strings given,
            // without parsing, and REG_DATE is set by the database server's GETDATE().
            clsDBProcess.DBExec("INSERT INTO ANNOUNCEMENT (CODE, TITLE, TEXT, FROM_DATE, TO_DATE, USECHK, REG_DATE) VALUES (@CODE, @TITLE, @TEXT, @FROM_DATE, @TO_DATE, @USECHK, GETDATE())", true,
                new SqlParameter("@CODE", code), new SqlParameter("@TITLE", title), new SqlParameter("@TEXT", text),
                new SqlParameter("@FROM_DATE", from), new SqlParameter("@TO_DATE", to), new SqlParameter("@USECHK", useChk ? "1" : "0"));
        }
    }
}
