/*
 * Checks an employee's security rights and sets, tests and clears the locks that mark a table or a
 * check as held by one POS. Locks are rows: TAB_LOCK is keyed by table code and CHECK_LOCK by sale
 * date and check number. FN_LockCheck reads the holder's POS_ID, FN_Lock inserts a row and
 * FN_Unlock deletes it, each through clsDBProcess with bound parameters.
 */
using System.Data.SqlClient;
using ZENMETOR.Util;

namespace POPsAPI.Common
{
    /// <summary>
    /// Security rights and the locks that keep two terminals off the same table or check.
    /// </summary>
    public class CLS_COMMON
    {
        /// <summary>
        /// True when the employee's group holds security right secNo.
        /// </summary>
        public static bool FN_Security(int secNo, string empCode, bool showMessage)
        {
            // Counts the group security rows that match both the employee's group and secNo, so
            // the result is 0 when the employee or the right is not found.
            var count = clsDBProcess.DBSelect("SELECT COUNT(*) FROM EMPLOYEE E JOIN EMPLOYEE_GROUP_SECURITY S ON S.GROUP_CODE = E.GROUP_CODE WHERE E.EMPLOYEE_CODE = @EMPLOYEE_CODE AND S.SEC_NO = @SEC_NO", true,
                new SqlParameter("@EMPLOYEE_CODE", empCode), new SqlParameter("@SEC_NO", secNo));
            return clsUtil.str2int32(count) > 0;
        }

        /// <summary>
        /// "" when the table (Table) or the check (CheckNO) is free, else the POS id that holds the lock.
        /// </summary>
        public string FN_LockCheck(string tabCode, string saledate, string checkNo, int seq, OrdCommon.TableCheckLockType lockType)
        {
            // Only Table reads TAB_LOCK; CheckNO and Both both fall through to the check lock
            // below.
            if (lockType == OrdCommon.TableCheckLockType.Table)
                return clsDBProcess.DBSelect("SELECT POS_ID FROM TAB_LOCK WHERE TAB_CODE = @TAB_CODE", true, new SqlParameter("@TAB_CODE", tabCode));

            // The check lock is found by sale date and check number alone; tabCode plays no part
            // here.
            return clsDBProcess.DBSelect("SELECT POS_ID FROM CHECK_LOCK WHERE SALEDATE = @SALEDATE AND CHECK_NO = @CHECK_NO", true,
                new SqlParameter("@SALEDATE", saledate), new SqlParameter("@CHECK_NO", checkNo));
        }

        /// <summary>
        /// Inserts without looking for an existing row; FN_LockCheck is the query that tells
        /// whether the table is already held.
        /// </summary>
        public void FN_Lock(string tabCode, string posID)
        {
            clsDBProcess.DBExec("INSERT INTO TAB_LOCK (TAB_CODE, POS_ID, REG_DATE) VALUES (@TAB_CODE, @POS_ID, GETDATE())", true,
                new SqlParameter("@TAB_CODE", tabCode), new SqlParameter("@POS_ID", posID));
        }

        /// <summary>
        /// Records the table code and employee with the check lock, but lookups and the unlock key
        /// on sale date and check number only.
        /// </summary>
        public void FN_Lock(string tabCode, string saledate, string checkNo, string posID, string empCode)
        {
            clsDBProcess.DBExec("INSERT INTO CHECK_LOCK (TAB_CODE, SALEDATE, CHECK_NO, POS_ID, EMPLOYEE_CODE, REG_DATE) VALUES (@TAB_CODE, @SALEDATE, @CHECK_NO, @POS_ID, @EMPLOYEE_CODE, GETDATE())", true,
                new SqlParameter("@TAB_CODE", tabCode), new SqlParameter("@SALEDATE", saledate), new SqlParameter("@CHECK_NO", checkNo),
                new SqlParameter("@POS_ID", posID), new SqlParameter("@EMPLOYEE_CODE", empCode));
        }

        public void FN_Unlock(string tabCode, bool showMessage)
        {
            // Deletes the table's lock whichever POS holds it.
            clsDBProcess.DBExec("DELETE FROM TAB_LOCK WHERE TAB_CODE = @TAB_CODE", true, new SqlParameter("@TAB_CODE", tabCode));
        }

        public void FN_Unlock(string tabCode, string saledate, string checkNo, bool showMessage)
        {
            // Deletes every lock row for this sale date and check, whatever its table code.
            clsDBProcess.DBExec("DELETE FROM CHECK_LOCK WHERE SALEDATE = @SALEDATE AND CHECK_NO = @CHECK_NO", true,
                new SqlParameter("@SALEDATE", saledate), new SqlParameter("@CHECK_NO", checkNo));
        }
    }
}
