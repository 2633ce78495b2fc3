// Working replacement for the maker's configuration reader: button layouts, message texts and
// setting values, all read through clsDBProcess; it holds no texts of its own.
using System.Data;
using System.Data.SqlClient;

namespace ZENMETOR.Util
{
    public static class clsConfig
    {
        private const string BtnLayoutSql = "SELECT * FROM BTN_LAYOUT WHERE FORM_TYPE = @FORM_TYPE AND LAYOUT_TYPE = @LAYOUT_TYPE";

        private static DataRow[] SelectRows(string sql, params SqlParameter[] parameters)
        {
            var table = new DataTable();
            clsDBProcess.DBSelect(sql, table, false, true, parameters);
            return table.Select();
        }

        /// <summary>The form-level row of a form.</summary>
        public static DataRow[] GetBtnLayoutInfo(string formType, string layoutType)
        {
            return SelectRows(BtnLayoutSql, new SqlParameter("@FORM_TYPE", formType), new SqlParameter("@LAYOUT_TYPE", layoutType));
        }

        /// <summary>The rows of a form for one business type.</summary>
        public static DataRow[] GetBtnLayoutInfo(string formType, string busiType, string layoutType)
        {
            return SelectRows(BtnLayoutSql + " AND BUSI_TYPE = @BUSI_TYPE",
                new SqlParameter("@FORM_TYPE", formType), new SqlParameter("@LAYOUT_TYPE", layoutType), new SqlParameter("@BUSI_TYPE", busiType));
        }

        /// <summary>The row of one button code.</summary>
        public static DataRow[] GetBtnLayoutInfo(string formType, string busiType, string code, string layoutType)
        {
            return SelectRows(BtnLayoutSql + " AND BUSI_TYPE = @BUSI_TYPE AND CODE = @CODE",
                new SqlParameter("@FORM_TYPE", formType), new SqlParameter("@LAYOUT_TYPE", layoutType), new SqlParameter("@BUSI_TYPE", busiType), new SqlParameter("@CODE", code));
        }

        /// <summary>The row saved for one slot (column x, row y, page z) of a POS.</summary>
        public static DataRow[] GetBtnLayoutInfo(string posID, string formType, string busiType, int x, int y, int z, string layoutType)
        {
            return SelectRows(BtnLayoutSql + " AND BUSI_TYPE = @BUSI_TYPE AND POS_ID = @POS_ID AND LOCX = @LOCX AND LOCY = @LOCY AND LOCZ = @LOCZ",
                new SqlParameter("@FORM_TYPE", formType), new SqlParameter("@LAYOUT_TYPE", layoutType), new SqlParameter("@BUSI_TYPE", busiType),
                new SqlParameter("@POS_ID", posID), new SqlParameter("@LOCX", x), new SqlParameter("@LOCY", y), new SqlParameter("@LOCZ", z));
        }

        public static string getmsg(string code)
        {
            return clsDBProcess.DBSelect("SELECT MSG FROM MESSAGE WHERE MSG_CODE = @MSG_CODE", false, new SqlParameter("@MSG_CODE", code));
        }

        /// <summary>Value number index of a setting code such as "FM101" (BAS_D code FM, 101).</summary>
        public static string codevals(string code, int index)
        {
            return clsDBProcess.DBSelect("SELECT FILED" + index + " FROM BAS_D WHERE BASH_CODE = @BASH_CODE AND BASD_CODE = @BASD_CODE", false,
                new SqlParameter("@BASH_CODE", code.Substring(0, 2)), new SqlParameter("@BASD_CODE", code.Substring(2)));
        }
    }
}
