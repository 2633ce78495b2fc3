/*
 * Static helpers that serve remote POS and mobile commands by building T-SQL batches as text and
 * running them through clsDBProcess. They cover device licence checks, edits to menu items,
 * categories and prices, manual discounts, table and check locks, sales statistics, dashboards,
 * inventory transfers, order status, log export and self-update. The class keeps no state: each
 * method builds its own batch, runs it and shapes the rows into DataSets, DataTables, arrays or
 * model objects. Text values are quoted through SqlEscape, and a few values are passed as
 * SqlParameter objects instead. Multi-result readers depend on the order of SELECTs in their
 * batch, because tables are later read or renamed by index.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using ZENMETOR;
using ZENMETOR.Util;
using POPsAPI.Common;
using POPsAPI.Models;
using POPsAPI.Models.Enum;
using POPsAuthService.Models;
using POPsAPI.Repositories;
using RegistrationHelpers;
using POPsMiddleEast_Certify.Helper;
using System.Collections.Generic;
using System.Diagnostics;
using C1.C1Zip;

namespace POPsAPI.Helper
{
    /// <summary>
    /// All members are static and the class declares no fields, so each method depends only on its
    /// arguments, on configuration read through clsConfig and on the database.
    /// </summary>
    public class CommandReceiverUtil
    {
        //Checking whether Device is active (valid)
        public static ClientActiveEnum IsPOSDeviceNumberActive(string deviceNumber, PosTypeEnum posType, bool onlineVaildate, out string posID)
        {
            ArrayList retList = new ArrayList();

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("SELECT PL.PRODUCT_KEY, PL.DEVICE_NUMBER, PL.CERTIFY_NUMBER, P.POSTYPE, PL.VALID_DUE, P.POS_ID FROM POS_LICENSE PL");
            sbSql.AppendLine("INNER JOIN POS P ON P.POS_ID = PL.POS_ID");
            // The device number is quoted through SqlEscape, and the POS type is written as its
            // integer value. Only a licence whose POS has that exact type matches.
            sbSql.AppendLine(string.Format("WHERE PL.DEVICE_NUMBER = '{0}' AND P.POSTYPE = '{1}' ", SqlEscape(deviceNumber), (int)posType));

            // DBSelect fills retList with one string[] per row, and the fields below are read by
            // position. Reordering the SELECT column list shifts every index used here.
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), retList, true);

            if (retList.Count > 0)
            {
                string[] rowFields = retList[0] as string[];
                var dbProductKey = rowFields[0];
                var certifyNumber = rowFields[2];
                // POSTYPE comes back as text, so it is parsed to int and cast to the enum. It is
                // then turned into the licence target that the offline certify check needs.
                var dbLicenseFor = POPsMiddleEast_Certify.Helper.ActiviationHelper.ConvertPOSTypeToLicenseFor((PosTypeEnum?)int.Parse(rowFields[3]));
                var dbValidDue = DateTime.Parse(rowFields[4]);
                posID = rowFields[5];

                // Expiry is tested before any key check. A licence due yesterday returns Invalid
                // even if its key would still verify for this device.
                if (DateTime.Now > dbValidDue)
                    return ClientActiveEnum.Invalid;

                // A licence row with no product key is accepted as Valid without any online or
                // offline key verification.
                if (string.IsNullOrWhiteSpace(dbProductKey))
                    return ClientActiveEnum.Valid;

                if (onlineVaildate)
                {
                    // The remote service is asked which device the stored key belongs to. The
                    // comparison ignores case, so "ab12" matches "AB12"; a mismatch falls through
                    // to Valid, not Invalid.
                    var deviceData = POPsMiddleEast_Certify.Helper.REST_Helper.GetInfoByKey(dbProductKey);

                    if (string.Compare(deviceNumber, deviceData.deviceNumber, true) == 0)
                        return ClientActiveEnum.Active;
                }
                else if (!string.IsNullOrWhiteSpace(certifyNumber) && 
                    CertifyKeyHelper.IsCertifyKeyValid(certifyNumber, string.Empty, string.Empty, deviceNumber.ToUpper(), dbProductKey.ToUpper(), dbLicenseFor))
                {
                    return ClientActiveEnum.Active;
                }

                return ClientActiveEnum.Valid;
            }
            // No licence row for this device and type: posID is cleared and the device is still
            // reported as Valid.
            posID = null;

            return ClientActiveEnum.Valid;
        }

        #region Change Price Methods

        /// <summary>
        /// One batch returns two tables in this order. Table 0 holds the menu groups, with
        /// GROUP_CODE exposed as CATEGORY_CODE. Table 1 holds the items joined through MENU_ITEM,
        /// so an item placed in two groups appears twice.
        /// </summary>
        public static System.Data.DataSet GetChangePriceCommand()
        {
            System.Data.DataSet ds = new System.Data.DataSet();

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("select GROUP_CODE AS [CATEGORY_CODE], NAME1 AS [CATEGORY_NAME] from MENU_GROUP");
            sbSql.AppendLine("select I.ITEM_CODE, M.GROUP_CODE AS [CATEGORY_CODE], I.NAME1, I.PRICE, I.COST, I.USECHK, I.DINEINPRICE, I.QSERVEPRICE, I.DELIVERYPRICE FROM MENU_ITEM M JOIN ITEM I ON I.ITEM_CODE = M.ITEM_CODE");
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), ds, false);

            return ds;
        }

        public static bool SetChangePriceCommand(string parameter, string itemCode)
        {
            try
            {
                // The clause "COLUMN=value, ..." is split; each value goes as a parameter.
                Match clause = Regex.Match(parameter, @"^(\s*(?<column>\w+)\s*=\s*(N?'(?<value>([^']|'')*)'|(?<value>[^,']*?))\s*(,|$))+$");
                // The whole string must match. One malformed clause, or a quote left open, rejects
                // the full input and no update is sent.
                if (!clause.Success)
                    return false;
                // Each repetition of the pattern captures exactly one column and one value, so the
                // same index i pairs them. Column names are written into the statement as text,
                // but the regex allows only word characters there.
                var columns = clause.Groups["column"].Captures.Cast<Capture>().Select((c, i) => c.Value + " = @VALUE" + i);
                // A quoted value keeps its inner text with each doubled quote reduced to one. An
                // unquoted value is taken up to the next comma, with surrounding spaces dropped.
                var values = clause.Groups["value"].Captures.Cast<Capture>().Select((c, i) => new SqlParameter("@VALUE" + i, c.Value.Replace("''", "'")));
                ZENMETOR.Util.clsDBProcess.DBExec("update ITEM set " + string.Join(", ", columns) + " where ITEM_CODE='" + SqlEscape(itemCode) + "'", true, values.ToArray());
                return true;
            }
            catch
            {
                // Any database or conversion error is swallowed and reported as false, the same
                // result a malformed clause gives.
                return false;
            }
        }

        #endregion

        #region Set Item from Order Screen Methods
        /// <summary>
        /// A state of "1" updates the name and all four price columns of ItemCode; any other value
        /// creates a new item. The update path reads only menuName, menuPrice and ItemCode, so the
        /// other arguments matter only when creating. Returns false if the batch throws.
        /// </summary>
        public static bool SetOrderScreenMenu(string state, string menuName, string menuPrice, string Printer, string Tax, string Discount, string ItemCode, string CategoryCode, string GroupCode, string x, string y, string z)
        {
            StringBuilder sbSql = new StringBuilder();

            try
            {
                //UpdateFlag State 1=Update , 0 = Create
                if (state == "1")
                {
                    sbSql.AppendLine("UPDATE ITEM SET ");
                    sbSql.AppendLine("NAME1=N'" + SqlEscape(menuName) + "' ");
                    // The one menuPrice is written to PRICE and to the dine-in, quick-serve and
                    // delivery prices, so every channel ends with the same price.
                    sbSql.AppendLine(",PRICE='" + SqlEscape(menuPrice) + "' ");
                    sbSql.AppendLine(", DINEINPRICE='" + SqlEscape(menuPrice) + "' ");
                    sbSql.AppendLine(", QSERVEPRICE='" + SqlEscape(menuPrice) + "' ");
                    sbSql.AppendLine(", DELIVERYPRICE='" + SqlEscape(menuPrice) + "' ");
                    sbSql.AppendLine("WHERE ITEM_CODE='" + SqlEscape(ItemCode) + "'");
                }
                else
                {
                    sbSql.AppendLine("DECLARE @ITEM_CODE VARCHAR(6)");
                    // The new code is the highest existing ITEM_CODE other than '999999', plus
                    // one. An empty ITEM table gives 100001; a highest code of 100042 gives
                    // 100043. The result is held in a VARCHAR(6) variable for the inserts that
                    // follow.
                    sbSql.AppendLine("SELECT @ITEM_CODE = ISNULL(MAX(ITEM_CODE), 100000) + 1 FROM ITEM WHERE ITEM_CODE != '999999'; ");

                    // The column list and the values appended below must stay in the same order.
                    // Tax fills TAX1CHK, Discount fills DISCOUNTCHK, SUBPROCESS is 'M', and the
                    // remaining flags are '0'.
                    sbSql.Append("INSERT INTO ITEM(ITEM_CODE,CATEGORY_CODE,NAME1,ITEMTYPE,PRICE,COST,TAX1CHK,");
                    sbSql.Append("TAX2CHK,TAX3CHK,USECHK,DISCOUNTCHK,POINTCHK,WEIGHTCHK,TIMEPRICECHK,SUBPROCESS,IVCONVERT,SAFEIV,REG_DATE,OPENCHK,HIDE, DINEINPRICE, QSERVEPRICE, DELIVERYPRICE) ");
                    sbSql.Append("VALUES (@ITEM_CODE ");
                    sbSql.Append(",'" + SqlEscape(CategoryCode) + "'");
                    sbSql.Append(",N'" + SqlEscape(menuName) + "'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'" + SqlEscape(menuPrice) + "'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'" + SqlEscape(Tax) + "'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'" + SqlEscape(Discount) + "'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'M'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",GETDATE()");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'0' ");
                    sbSql.Append(",'" + SqlEscape(menuPrice) + "'");
                    sbSql.Append(",'" + SqlEscape(menuPrice) + "'");
                    sbSql.Append(",'" + SqlEscape(menuPrice) + "'); ");

                    // The MENU_ITEM row places the new code as a button at x, y, z in GroupCode.
                    // It reuses @ITEM_CODE, so the ITEM and MENU_ITEM rows share the generated
                    // code.
                    sbSql.AppendLine("INSERT INTO MENU_ITEM(GROUP_CODE,ITEM_CODE,LOCX,LOCY,LOCZ,BUTTONCOLOR,NAMEFONTCOLOR,NAMEHIDE,HIDEPRICE,REG_EMPCODE,REG_DATE) ");
                    sbSql.Append("VALUES ('" + SqlEscape(GroupCode) + "' ");
                    sbSql.Append(",@ITEM_CODE");
                    sbSql.Append(",'" + SqlEscape(x) + "'");
                    sbSql.Append(",'" + SqlEscape(y) + "'");
                    sbSql.Append(",'" + SqlEscape(z) + "'");
                    sbSql.Append(",'F4F4F4'");
                    sbSql.Append(",'00000000'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'100000'");
                    sbSql.Append(", GETDATE()); ");

                    // The ITEM_PRINT row links the generated code to the given printer code,
                    // inside an IF NOT EXISTS block.
                    sbSql.AppendLine("IF NOT EXISTS (SELECT ITEM_CODE FROM ITEM_PRINT WHERE ITEM_CODE='" + SqlEscape(ItemCode) + "') ");
                    sbSql.AppendLine("BEGIN ");

                    sbSql.AppendLine("INSERT INTO ITEM_PRINT(ITEM_CODE,BAS_PT) ");
                    sbSql.Append("VALUES (@ITEM_CODE,'" + SqlEscape(Printer) + "'); ");

                    sbSql.AppendLine("END ");
                }
                // Everything is sent as a single batch, so @ITEM_CODE stays declared for all three
                // inserts. Splitting the batch into separate calls would lose the variable.
                ZENMETOR.Util.clsDBProcess.DBExec(sbSql.ToString(), true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        #endregion

        #region Mobile: Check Authorization
        /// <summary>
        /// The security number depends on the POS type, and both management types share one number.
        /// Any other type leaves -1, which is still passed to FN_Security. The method returns
        /// FN_Security's verdict for the employee unchanged.
        /// </summary>
        public static bool CheckMobileAccess(string empCode, PosTypeEnum posType)
        {
            int secNo = -1;
            switch (posType)
            {
                case PosTypeEnum.WaiterPad:
                    secNo = 631;
                    break;
                case PosTypeEnum.ManagementPad:
                    secNo = 632;
                    break;
                case PosTypeEnum.ManagementMobile:
                    secNo = 632;
                    break;
            }
            if (!Common.CLS_COMMON.FN_Security(secNo, empCode, false))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Apply Manual Discount

        /// <summary>
        /// Writes a manual discount on one open check and links it to a preset discount code when
        /// one matches. For dc_rate 10, dc_amt 5 and an order AMT of 200, DC_ALL becomes 5 + 0.1 *
        /// 200 = 25.
        /// </summary>
        internal static void ApplyDiscount(string date, string checkNo, double dc_rate, double dc_amt)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("DECLARE @dcRateBas char(5)");
            // The code is built as 'DC' plus the matching BASD_CODE, so BASD_CODE 5 gives 'DC5'.
            // The '999' row is skipped, and when no FILED1 equals the rate the variable stays
            // NULL. The value is declared char(5), so longer codes are cut.
            sbSql.AppendLine($"SELECT @dcRateBas = bash_code + cast(basd_code as varchar) from bas_d where bash_code = 'DC' AND BASD_CODE <> '999' AND cast(FILED1 as decimal) = {dc_rate}");

            sbSql.AppendLine("DECLARE @dcAmtBas  char(5)");
            // Same lookup by fixed amount against FILED2, giving the amount preset code or NULL.
            sbSql.AppendLine($"SELECT @dcAmtBas = bash_code + cast(basd_code as varchar) from bas_d where bash_code = 'DC' AND BASD_CODE <> '999' AND cast(FILED2 as decimal) = {dc_amt}");

            sbSql.AppendLine();
            sbSql.AppendLine("  UPDATE ORDER_H");
            sbSql.AppendLine($"  SET DC_RATE = {dc_rate}");
            sbSql.AppendLine($"	  ,DC_AMT = {dc_amt}");
            // The rate is divided by 100 in C# before it is written, so the SQL receives a
            // fraction such as 0.1 and multiplies it by the order's AMT.
            sbSql.AppendLine($"	  ,DC_ALL = {dc_amt} + ({dc_rate / 100} * AMT)");
            sbSql.AppendLine("	  ,DC_RATE_BAS = ISNULL(@dcRateBas, '')");
            // A matched rate preset takes precedence. The amount preset code is stored only when
            // no rate preset matched, and the rate code becomes an empty string in that case.
            sbSql.AppendLine("	  ,DC_AMT_BAS = CASE WHEN @dcRateBas IS NULL THEN @dcAmtBas ELSE NULL END");
            // Only the ORDER_H row with this sale date and check number changes. Unknown values
            // update nothing and raise no error.
            sbSql.AppendLine($"  WHERE SALEDATE = '{SqlEscape(date)}' AND CHECK_NO = '{SqlEscape(checkNo)}'");

            clsDBProcess.DBExec(sbSql.ToString(), true);
        }
        #endregion

        #region Get Bills and Manual Discount Types

        /// <summary>
        /// Returns a three-element array for one sale date. Element 0 is a list of bills as
        /// [CHECK_NO, AMT, TAMT]. Elements 1 and 2 are the rate presets and the fixed-amount
        /// presets, each as name and value.
        /// </summary>
        internal static object[] GetBillsAndDiscountTypes(string date)
        {
            List<object[]> bills = new List<object[]>();
            List<KeyValuePair<string, double>> dc_rates = new List<KeyValuePair<string, double>>();
            List<KeyValuePair<string, double>> dc_amts = new List<KeyValuePair<string, double>>();

            ArrayList billList = new ArrayList();
            ArrayList discounts = new ArrayList();

            // TAMT adds tip, surcharge, tax, surcharge tax, delivery charge and delivery tax to
            // the order amount, so each bill has both its net and total figures.
            clsDBProcess.DBSelect(string.Format("SELECT CHECK_NO, AMT, AMT+TIP_AMT+SURCHARGE+TAX+SURCHARGE_TAX+DEL_CHARGE+DEL_CHARGE_TAX AS TAMT FROM ORDER_H WHERE SALEDATE = '{0}'", SqlEscape(date)), billList, true);
            // A preset with no FILED1 is typed 'A' and takes its value from FILED2; otherwise it
            // is typed 'R' with FILED1. Hidden presets and code '999' are left out.
            clsDBProcess.DBSelect(@"SELECT NAME, ISNULL(FILED1, FILED2) as Value, CASE WHEN FILED1 IS NULL THEN 'A' ELSE 'R' END AS Type 
                                    FROM BAS_D WHERE BASH_CODE = 'DC' AND BASD_CODE <> '999' AND HIDE = 0", discounts, true);

            foreach (string[] bill in billList)
            {
                bills.Add(new object[] { bill[0], bill[1], bill[2] });
            }

            // GetDiscount is called twice on the same rows, once per type, so each preset lands in
            // exactly one of the two lists.
            dc_rates.AddRange(GetDiscount(discounts, "R"));
            dc_amts.AddRange(GetDiscount(discounts, "A"));

            return new object[] { bills, dc_rates, dc_amts };
        }

        /// <summary>
        /// Returns the lock text from FN_LockCheck. An empty string is treated as not locked. For
        /// Both, the table is checked first and then every order on it.
        /// </summary>
        internal static string IsLock(string tabCode, string saledate, string checkNo, OrdCommon.TableCheckLockType checkTableLock)
        {
            // A null table code falls back to "1000", the same default that Lock and UnLock use.
            if (tabCode == null) tabCode = "1000";
            var clsCommon = new CLS_COMMON();

            if (checkTableLock == OrdCommon.TableCheckLockType.Both)
            {
                string lockResult = clsCommon.FN_LockCheck(tabCode, null, null, 0, OrdCommon.TableCheckLockType.Table);
                // Orders on the table are scanned only when the table itself is free. Otherwise
                // the table lock text is returned at once.
                if (lockResult == "")
                {
                    DataTable orders = new DataTable();
                    // Every ORDER_H row on the table is checked, and the loop stops at the first
                    // check lock found. That check's text is returned instead of the empty table
                    // result.
                    clsDBProcess.DBSelect(string.Format("SELECT SALEDATE, CHECK_NO FROM ORDER_H WHERE TAB_CODE = '{0}'", SqlEscape(tabCode)), orders, true, true);
                    foreach (DataRow row in orders.Rows)
                    {
                        lockResult = clsCommon.FN_LockCheck(tabCode, row["SALEDATE"].ToString(), row["CHECK_NO"].ToString(), 0, OrdCommon.TableCheckLockType.CheckNO);
                        if (lockResult != "")
                            break;
                    }
                }
                return lockResult;
            }

            // Table-only or check-only requests go straight to FN_LockCheck with the given sale
            // date and check number.
            return clsCommon.FN_LockCheck(tabCode, saledate, checkNo, 0, checkTableLock);
        }

        /// <summary>
        /// Keeps the rows whose third field equals type and maps name to the parsed value. Two
        /// presets with the same name make ToDictionary throw, and a non-numeric value makes
        /// double.Parse throw.
        /// </summary>
        private static Dictionary<string, double> GetDiscount(IList list, string type)
        {
            return list.OfType<string[]>().Where(o => o[2] == type).ToDictionary(o => o[0], o => double.Parse(o[1]));
        }

        #endregion

        /// <summary>
        /// Types 0, 1 and 2 pick a message template and put text in place of {0}. Any other type
        /// leaves the message empty, so no announcement is stored.
        /// </summary>
        internal static void NotifyClients(string text, int type)
        {
            string msg = "";
            switch (type)
            {
                case 0:
                    msg = clsConfig.getmsg("6358").Replace("{0}", text);
                    break;
                case 1:
                    msg = clsConfig.getmsg("6359").Replace("{0}", text);
                    break;
                case 2:
                    msg = clsConfig.getmsg("6597").Replace("{0}", text);
                    break;
            }
            if (!string.IsNullOrWhiteSpace(msg))
            {
                // The announcement is dated from midnight today until one hour after now. Both
                // times are passed as DateTime.ToString text in the current culture's format.
                AnnouncementRepository.InsertAnnouncement("NT103", msg, msg, DateTime.Now.Date.ToString(), DateTime.Now.AddHours(1).ToString(), true);
            }
        }

        #region Add/Edit Categories from Order Screen Methods
        /// <summary>
        /// A state of "1" renames both the menu group and the item category. Any other value
        /// creates both rows. The batch runs as one DBExec call, and any exception gives false.
        /// </summary>
        public static bool SetOrderScreenCategory(string state, string catName, string groupCode, string categoryCode, string y, string z)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();

                //UpdateFlag State 1=Update , 0 = Create
                if (state == "1")
                {
                    // The rename uses groupCode for MENU_GROUP and categoryCode for ITEM_CATEGORY.
                    // The two codes are independent, so passing mismatched codes renames two
                    // unrelated rows.
                    sbSql.AppendLine("UPDATE MENU_GROUP SET NAME1=N'" + SqlEscape(catName) + "' WHERE GROUP_CODE='" + SqlEscape(groupCode) + "'; ");
                    sbSql.AppendLine("UPDATE ITEM_CATEGORY SET CATEGORY_NAME=N'" + SqlEscape(catName) + "' WHERE CATEGORY_CODE='" + SqlEscape(categoryCode) + "'; ");
                }
                else
                {
                    // The category row is created with type 'S' and not hidden. The menu group is
                    // enabled for dine-in, take-out, drive-thru and delivery, with LOCX 0 and the
                    // given y and z positions.
                    sbSql.Append("INSERT INTO ITEM_CATEGORY (CATEGORY_CODE,CATEGORY_NAME,HIDE,CATEGORY_TYPE,REG_DATE) ");
                    sbSql.Append("VALUES ('" + SqlEscape(categoryCode) + "'");
                    sbSql.Append(",N'" + SqlEscape(catName) + "'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'S'");
                    sbSql.AppendLine(",GETDATE()); ");
                    sbSql.Append("INSERT INTO MENU_GROUP (GROUP_CODE,NAME1,DINEIN,TAKEOUT,DRIVETHRU,DELIVERY,HIDE,LOCX,LOCY,LOCZ,NAMEFONTCOLOR,NAMEHIDE,REG_DATE) ");
                    sbSql.Append("VALUES ('" + SqlEscape(groupCode) + "'");
                    sbSql.Append(",N'" + SqlEscape(catName) + "'");
                    sbSql.Append(",'1'");
                    sbSql.Append(",'1'");
                    sbSql.Append(",'1'");
                    sbSql.Append(",'1'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'0'");
                    sbSql.Append(",'" + SqlEscape(y) + "'");
                    sbSql.Append(",'" + SqlEscape(z) + "'");
                    sbSql.Append(",'000000'");
                    sbSql.Append(",'0'");
                    sbSql.AppendLine(",GETDATE()); ");
                }
                ZENMETOR.Util.clsDBProcess.DBExec(sbSql.ToString(), true);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Add/Edit Modifiers from Order Screen Methods

        /// <summary>
        /// Six result sets come back in the order of the SELECTs below, starting with the 'MA' rows
        /// of BAS_D. Callers read the tables by that position.
        /// </summary>
        public static DataSet GetModifierCommand()
        {
            System.Data.DataSet ds = new System.Data.DataSet();

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("select * from BAS_D WHERE BASH_CODE='MA'");
            sbSql.AppendLine("select * from MODIFIER_H");
            sbSql.AppendLine("select * from MODIFIER_ENTITY");
            sbSql.AppendLine("select * from MODIFIER_ENTITY_ADDITIONAL");
            sbSql.AppendLine("select * from ITEM_MODIFIER_H");
            sbSql.AppendLine("select * from ITEM_MODIFIER_ADDITIONAL");
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), ds, false);

            return ds;
        }
        #endregion

        #region Sync Order Screen with iPad from Order Screen Methods

        public static DataSet GetOrderScreen()
        {
            System.Data.DataSet ds = new System.Data.DataSet();

            StringBuilder sbSql = new StringBuilder();
            // Groups are matched to categories by name rather than by code, so CATEGORY_CODE is
            // null when the names differ. Groups are ordered by LOCZ and then LOCY, so they come
            // back in layout order.
            sbSql.AppendLine("SELECT M.*,IC.CATEGORY_CODE FROM MENU_GROUP M LEFT JOIN ITEM_CATEGORY IC ON IC.CATEGORY_NAME=M.NAME1 WHERE M.HIDE=0 ORDER BY LOCZ,LOCY; ");
            // Items are ordered by LOCY then LOCX, row by row as they sit on the screen. The
            // item's own CATEGORY_CODE is included alongside its placement.
            sbSql.AppendLine("SELECT MI.*,I.NAME1,I.PRICE,I.CATEGORY_CODE FROM MENU_ITEM MI INNER JOIN ITEM I ON I.ITEM_CODE = MI.ITEM_CODE WHERE HIDE=0 ORDER BY LOCY,LOCX;");
            // Printer codes are built as 'PT' plus BASD_CODE, the same form that ITEM_PRINT.BAS_PT
            // stores.
            sbSql.AppendLine("SELECT 'PT' + CONVERT(varchar,BASD_CODE) BAS_PT,NAME FROM BAS_D WHERE BASH_CODE='PT';");

            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), ds, false);

            return ds;
        }
        #endregion

        #region Get Todays sales and Orders
        /// <summary>
        /// Each figure is selected into its own one-row temp table, and the final cross join of ten
        /// one-row tables yields exactly one row. Every column is therefore read from Rows[0].
        /// HDATE is compared with GETDATE() in style 112, which is yyyyMMdd text.
        /// </summary>
        public static string[][] GetStatistcs()
        {
            try
            {
                DataTable dt = new DataTable();

                StringBuilder sbSql = new StringBuilder();
                //------------------------------------------------
                sbSql.AppendLine(" SELECT COUNT(*) AS TotalOrders ");
                sbSql.AppendLine(" INTO #T1 FROM SALE_H H ");
                sbSql.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) ");

                sbSql.AppendLine(" SELECT COUNT(*) AS TotalTakeOut ");
                sbSql.AppendLine(" INTO #T2 FROM SALE_H ");
                sbSql.AppendLine(" WHERE BUSI_TYPE='E' AND HDATE=CONVERT(VARCHAR,GETDATE(),112) ");

                sbSql.AppendLine(" SELECT COUNT(*) AS TotalDineIn ");
                sbSql.AppendLine(" INTO #T3 FROM SALE_H ");
                sbSql.AppendLine(" WHERE BUSI_TYPE='D' AND HDATE=CONVERT(VARCHAR,GETDATE(),112) ");

                sbSql.AppendLine(" SELECT COUNT(*) AS TotalDelivery ");
                sbSql.AppendLine(" INTO #T4 FROM SALE_H ");
                sbSql.AppendLine(" WHERE BUSI_TYPE='R' AND HDATE=CONVERT(VARCHAR,GETDATE(),112) ");

                sbSql.AppendLine(" SELECT COUNT(*) AS TotalCash");
                sbSql.AppendLine(" INTO #T5 FROM SALE_AC ");
                // The cash, card and check figures count payment rows for today rather than
                // summing amounts. Payment type codes PY100, PY101 and PY102 are the ones
                // GetPayType labels Cash, Credit Card and Cheque.
                sbSql.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) AND PAY_TYPE='PY100' ");

                sbSql.AppendLine(" SELECT COUNT(*) AS TotalCard");
                sbSql.AppendLine(" INTO #T6 FROM SALE_AC ");
                sbSql.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) AND PAY_TYPE='PY101' ");

                sbSql.AppendLine(" SELECT COUNT(*) AS TotalCheck");
                sbSql.AppendLine(" INTO #T7 FROM SALE_AC ");
                sbSql.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) AND PAY_TYPE='PY102' ");

                sbSql.AppendLine(" SELECT Isnull(SUM(AMT),0) AS TotalSales ");
                sbSql.AppendLine(" INTO #T8 FROM SALE_AC ");
                sbSql.AppendLine(" WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) ");

                // The last and current month totals sum TAMT over every HDATE with the same month
                // and year. Both are wrapped in isnull, so an empty month gives 0.
                sbSql.AppendLine(" SELECT isnull(sum(TAMT), 0) LastMonth INTO #T9 from SALE_H where DATEPART(Month,Convert(datetime,HDATE))=DATEPART(MONTH,DATEADD(MONTH,-1,GETDATE())) AND DATEPART(YEAR,Convert(datetime,HDATE))=DATEPART(YEAR,DATEADD(MONTH,-1,GETDATE())) ");
                sbSql.AppendLine(" SELECT isnull(sum(TAMT), 0) CurrMonth INTO #T10 from SALE_H where DATEPART(Month,Convert(datetime,HDATE))=DATEPART(MONTH,GETDATE()) AND DATEPART(YEAR,Convert(datetime,HDATE))=DATEPART(YEAR,GETDATE()) ");


                sbSql.AppendLine(" SELECT * FROM #T1");
                sbSql.AppendLine(" CROSS JOIN #T2");
                sbSql.AppendLine(" CROSS JOIN #T3");
                sbSql.AppendLine(" CROSS JOIN #T4");
                sbSql.AppendLine(" CROSS JOIN #T5");
                sbSql.AppendLine(" CROSS JOIN #T6");
                sbSql.AppendLine(" CROSS JOIN #T7");
                sbSql.AppendLine(" CROSS JOIN #T8");
                sbSql.AppendLine(" CROSS JOIN #T9");
                sbSql.AppendLine(" CROSS JOIN #T10");
                ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), dt, false, true);

                string TotalSales = dt.Rows[0]["TotalSales"].ToString();
                string TotalOrders = dt.Rows[0]["TotalOrders"].ToString();
                string TotalDineIn = dt.Rows[0]["TotalDineIn"].ToString();
                string TotalTakeOut = dt.Rows[0]["TotalTakeOut"].ToString();
                string TotalDelivery = dt.Rows[0]["TotalDelivery"].ToString();
                string TotalCash = dt.Rows[0]["TotalCash"].ToString();
                string TotalCard = dt.Rows[0]["TotalCard"].ToString();
                string TotalCheck = dt.Rows[0]["TotalCheck"].ToString();
                double lastMonth = double.Parse(dt.Rows[0]["LastMonth"].ToString());
                double currMonth = double.Parse(dt.Rows[0]["CurrMonth"].ToString());
                // The change is measured against the average of the two months. With last 100 and
                // current 150 it is 50 / 125 * 100 = 40. When both are 0 the double division gives
                // NaN, which is returned as the text "NaN".
                var percentage = (currMonth - lastMonth) / ((currMonth + lastMonth) / 2) * 100;
                //------------------------------------------------
                string[][] statItemList = new string[][] {
                new string[] { "Total Sales", TotalSales },
                new string[] { "Total Orders", TotalOrders },
                new string[] { "Total Dine In", TotalDineIn },
                new string[] { "Total TakeOut", TotalTakeOut },
                new string[] { "Total Delivery", TotalDelivery },
                new string[] { "Total Cash", TotalCash },
                new string[] { "Total Credit Card", TotalCard },
                new string[] { "Total Check", TotalCheck },
                new string[] { "Percentage sales", percentage.ToString() },
                };
                return statItemList;
            }
            catch (Exception)
            {
                // Any failure, including a parse error on the month totals, returns null instead
                // of a partial list.
                return null;
            }
        }

        /// <summary>
        /// Returns today's sales total, today's bill count and the month's sales total, in that
        /// order. Unlike GetStatistcs there is no try block, so database errors reach the caller.
        /// </summary>
        public static string[] GetStatistcsMobile()
        {
            DataTable dt = new DataTable();

            StringBuilder sbSql = new StringBuilder();
            //------------------------------------------------
            sbSql.AppendLine("  SELECT ISNULL(SUM(TAMT),0) as TodaySales INTO #T2 FROM SALE_H WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
            sbSql.AppendLine("  ");
            sbSql.AppendLine(" SELECT COUNT(*) as TodayBills  INTO #T1 FROM SALE_H  WHERE HDATE=CONVERT(VARCHAR,GETDATE(),112) ");
            sbSql.AppendLine(" ");
            // The month window runs from the same day one month earlier through today, both
            // inclusive. It compares yyyyMMdd strings, which sort in date order.
            sbSql.AppendLine("  SELECT ISNULL(SUM(TAMT),0) AS MonthSales INTO #T3 FROM SALE_H WHERE");
            sbSql.AppendLine("   HDATE between");
            sbSql.AppendLine("   CONVERT(VARCHAR, DATEADD(month, -1, GETDATE()) ,112) ");
            sbSql.AppendLine("   and ");
            sbSql.AppendLine("   CONVERT(VARCHAR,GETDATE(),112)");
            sbSql.AppendLine(" ");
            sbSql.AppendLine("   SELECT * FROM #T1 CROSS JOIN #T2 CROSS JOIN #T3");
            sbSql.AppendLine(" ");
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), dt, false, true);

            string TodaySales = dt.Rows[0]["TodaySales"].ToString();
            string TodayBills = dt.Rows[0]["TodayBills"].ToString();
            string MonthSales = dt.Rows[0]["MonthSales"].ToString();
            //------------------------------------------------

            return new string[] { TodaySales, TodayBills, MonthSales };

        }
        #endregion

        /// <summary>
        /// Builds per-employee sales for the period, grouped by period value, employee group name
        /// and last name. When round is null it is read from configuration code FM101. The Period
        /// column comes from Util.GetHdateColumnByPeriod, so its text matches the keys that other
        /// dashboard tables use.
        /// </summary>
        public static DataTable GetEmpSales(string datefrom, string dateto, SelectedPeriodTabEnum? period = null, int? round = null)
        {
            var sbSql = new StringBuilder();

            if (round == null)
                round = ZENMETOR.Util.clsUtil.str2int32(clsConfig.codevals("FM101", 3));

            sbSql.AppendLine("DECLARE @round int");
            sbSql.AppendLine(string.Format("set @round = {0}", round));
            sbSql.AppendLine(string.Format("select {0} AS Period, group_name, LastName", Util.GetHdateColumnByPeriod(period, "SH.HDATE")));
            sbSql.AppendLine(", 'TOTAL' AS PAY_TYPE ");
            // COUNT(*) minus COUNT(SALETYPE) counts the joined rows whose SALETYPE is NULL.
            sbSql.AppendLine(", COUNT(*) - COUNT(SH.SALETYPE) AS CNT ");
            sbSql.AppendLine(", SUM(SA.TAPPAMT) AS AMT ");
            sbSql.AppendLine(" from SALE_H SH");
            sbSql.AppendLine("JOIN VIEW_SALE_AC SA ON SH.HDATE = SA.HDATE AND SH.HNO = SA.HNO ");
            sbSql.AppendLine("LEFT JOIN SALE_DC SD ON SH.HDATE = SD.HDATE AND SH.HNO = SD.HNO AND SA.SNO = SD.SNO ");
            sbSql.AppendLine("JOIN VIEW_EMPLOYEE EMP ON  SH.SERVER_EMPCODE= EMP.EMPLOYEE_CODE ");
            sbSql.AppendLine("join employee_group on EMP.group_code =  employee_group.group_code");
            // The same period and column are passed to both Util helpers. That keeps the WHERE
            // filter, the selected Period and the GROUP BY expression aligned.
            sbSql.AppendLine(string.Format("WHERE {0}", Util.GetWhereHdateColumnByPeriod(period, ReportsRepository.ReportDateTime(datefrom), ReportsRepository.ReportDateTime(dateto), "SH.HDATE")));
            sbSql.AppendLine(string.Format("group by {0}, group_name, lastname", Util.GetHdateColumnByPeriod(period, "SH.HDATE")));

            DataTable empSales = new DataTable();
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), empSales, false, true);

            return empSales;
        }

        /// <summary>
        /// forMobile selects quantity, rounded amount and row count, ordered by quantity. Otherwise
        /// it selects each category's percentage of revenue, ordered by that percentage. takecount
        /// adds TOP n, and orderByDESC false returns the lowest first.
        /// </summary>
        public static DataTable GetTopCategories(string datefrom, string dateto, bool forMobile, int? round = null, int? takecount = null, bool orderByDESC = true)
        {
            var sbSql = new StringBuilder();

            if (round == null)
                round = ZENMETOR.Util.clsUtil.str2int32(clsConfig.codevals("FM101", 3));

            if (forMobile)
            {
                sbSql.AppendLine(string.Format("SELECT {0} C.CATEGORY_NAME AS CATEGORY , B.CATEGORY_CODE, SUM(A.QTY) AS QTY, SUM(ROUND(A.SPRICE, {1})) as AMT, count(*) CNT",
                     takecount == null ? "" : $" TOP {takecount}", round));
            }
            else
            {
                sbSql.AppendLine(string.Format("SELECT {0} C.CATEGORY_NAME AS CATEGORY , B.CATEGORY_CODE",
                      takecount == null ? "" : $" TOP {takecount}"));
            }

            if (!forMobile)
            {
                // The percentage divides the category's QTY*SPRICE by the total over the same
                // dates. A zero total becomes NULL, so the result is NULL rather than a
                // divide-by-zero error.
                sbSql.AppendLine("       ,( SUM(A.QTY * A.SPRICE) /");
                sbSql.AppendLine("	    (SELECT CASE WHEN SUM(QTY * SPRICE) <> 0 THEN SUM(QTY * SPRICE) ELSE NULL END");
                sbSql.AppendLine("         FROM SALE_D WHERE HDATE BETWEEN '" + SqlEscape(datefrom) + "' AND '" + SqlEscape(dateto) + "' AND LNO=0)");
                sbSql.AppendLine("        * 100) AS Percentage");
            }

            sbSql.AppendLine("FROM SALE_D A");
            sbSql.AppendLine("LEFT JOIN ITEM B ON  A.ITEM_CODE = B.ITEM_CODE");
            sbSql.AppendLine("LEFT JOIN ITEM_CATEGORY C ON  B.CATEGORY_CODE = C.CATEGORY_CODE");
            sbSql.AppendLine("WHERE A.HDATE BETWEEN '" + SqlEscape(datefrom) + "' AND '" + SqlEscape(dateto) + "' AND A.LNO = 0");
            // Only LNO 0 lines count. Category codes 1000 and 9999 are excluded, and the inner
            // join effect of this filter drops lines without a category.
            sbSql.AppendLine("AND C.CATEGORY_CODE <> 1000 AND C.CATEGORY_CODE <> 9999");

            if (forMobile)
            {
                sbSql.AppendLine("GROUP BY B.CATEGORY_CODE, C.CATEGORY_NAME");
            }
            else
            {
                sbSql.AppendLine("GROUP BY B.CATEGORY_CODE, C.CATEGORY_NAME");
            }

            // Categories whose summed quantity is zero or negative are dropped, for example a sale
            // fully offset by a refund line.
            sbSql.AppendLine("HAVING SUM(A.QTY) > 0");
            sbSql.AppendLine($"ORDER BY {(forMobile ? "QTY" : "Percentage")} {(orderByDESC ? "DESC" : "ASC")}");

            DataTable mostSold = new DataTable();
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), mostSold, false, true);

            return mostSold;
        }

        /// <summary>
        /// Returns 26 tables for a full menu and table-layout sync. They are named by position
        /// afterwards, so a SELECT added or removed here must be matched in the renaming block.
        /// </summary>
        public static DataSet GetSyncMenu()
        {
            DataSet ds = new DataSet();
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("SELECT * FROM BAS_D WHERE (BASH_CODE = 'MA' AND BASD_CODE <> 999) OR (BASH_CODE = 'CN') OR (BASH_CODE = 'CU') OR (BASH_CODE = 'KG') OR (BASH_CODE = 'KM')");
            sbSql.AppendLine("SELECT * FROM ITEM_CATEGORY");
            sbSql.AppendLine("SELECT * FROM ITEM");
            sbSql.AppendLine("SELECT * FROM MENU_GROUP");
            sbSql.AppendLine("SELECT * FROM MENU_ITEM");
            sbSql.AppendLine("select * from MODIFIER_H");
            sbSql.AppendLine("select * from MODIFIER_ENTITY");
            sbSql.AppendLine("select * from MODIFIER_D");
            sbSql.AppendLine("select * from MODIFIER_ENTITY_ADDITIONAL");
            sbSql.AppendLine("select * from ITEM_MODIFIER");
            sbSql.AppendLine("select * from ITEM_MODIFIER_H");
            sbSql.AppendLine("select * from ITEM_MODIFIER_ADDITIONAL");
            sbSql.AppendLine("SELECT * FROM TEMPLET_D");
            // Sizes are returned with a code built as 'MS' plus BASD_CODE, alongside each size
            // name.
            sbSql.AppendLine("SELECT BASH_CODE+CONVERT(varchar,BASD_CODE) SizeCode,[NAME] FROM BAS_D WHERE BASH_CODE='MS'");
            sbSql.AppendLine("SELECT * FROM ITEM_SIZE");
            sbSql.AppendLine("SELECT * FROM ITEM_SUBMENU");
            sbSql.AppendLine("SELECT * FROM TAB");
            sbSql.AppendLine("SELECT * FROM TAB_GROUP");
            sbSql.AppendLine("SELECT * FROM TAB_INFORMATION");
            sbSql.AppendLine("SELECT * FROM QuestionsTbl");
            sbSql.AppendLine("SELECT * FROM TEMPLET_H");
            sbSql.AppendLine("SELECT * FROM TEMPLET_LOCATION");
            sbSql.AppendLine("SELECT * FROM TEMPLET_MODIFIER");
            sbSql.AppendLine("SELECT * FROM ItemPromotionH");
            sbSql.AppendLine("SELECT * FROM ItemPromotionD");
            // The last set lists each item once per menu placement. It carries four channel prices
            // from F_GET_PRICE, with 'D', 'T', 'R' and 'C' mapped to dine-in, take-out, delivery
            // and drive-thru columns.
            sbSql.AppendLine("SELECT i.CATEGORY_CODE, m.GROUP_CODE , i.ITEM_CODE, i.NAME1, i.NAME2, i.MobImage, i.MobDesc, dbo.[F_GET_PRICE]('D', i.item_code) AS DINEIN_PRICE");
            sbSql.AppendLine(" , dbo.[F_GET_PRICE]('T', i.item_code) AS TAKEOUT_PRICE");
            sbSql.AppendLine(" , dbo.[F_GET_PRICE]('R', i.item_code) as DELIVERY_PRICE");
            sbSql.AppendLine(" , dbo.[F_GET_PRICE]('C', i.item_code) as DRIVETHRU_PRICE, i.Calories, i.TM_CODE, i.SUBPROCESS, i.DISCOUNTCHK from item i");
            sbSql.AppendLine(" join menu_item m on i.item_code = m.item_code");

            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), ds, false);
            // The names assume exactly this SELECT order. Index 25 is the per-item price set,
            // exposed as CUSTOM_ITEM.
            ds.Tables[0].TableName = "BAS_D";
            ds.Tables[1].TableName = "ITEM_CATEGORY";
            ds.Tables[2].TableName = "ITEM";
            ds.Tables[3].TableName = "MENU_GROUP";
            ds.Tables[4].TableName = "MENU_ITEM";
            ds.Tables[5].TableName = "MODIFIER_H";
            ds.Tables[6].TableName = "MODIFIER_ENTITY";
            ds.Tables[7].TableName = "MODIFIER_D";
            ds.Tables[8].TableName = "MODIFIER_ENTITY_ADDITIONAL";
            ds.Tables[9].TableName = "ITEM_MODIFIER";
            ds.Tables[10].TableName = "ITEM_MODIFIER_H";
            ds.Tables[11].TableName = "ITEM_MODIFIER_ADDITIONAL";
            ds.Tables[12].TableName = "TEMPLET_D";
            ds.Tables[13].TableName = "Sizes";
            ds.Tables[14].TableName = "ITEM_SIZE";
            ds.Tables[15].TableName = "ITEM_SUBMENU";
            ds.Tables[16].TableName = "TAB";
            ds.Tables[17].TableName = "TAB_GROUP";
            ds.Tables[18].TableName = "TAB_INFORMATION";
            ds.Tables[19].TableName = "QuestionsTbl";
            ds.Tables[20].TableName = "TEMPLET_H";
            ds.Tables[21].TableName = "TEMPLET_LOCATION";
            ds.Tables[22].TableName = "TEMPLET_MODIFIER";
            ds.Tables[23].TableName = "ItemPromotionH";
            ds.Tables[24].TableName = "ItemPromotionD";
            ds.Tables[25].TableName = "CUSTOM_ITEM";
            return ds;
        }

        /// <summary>
        /// Loads the cash box name, the employee name and the currency rows, turns the counted
        /// coins into per-denomination lines and hands them to CashierRepository.PrintCashierIn.
        /// </summary>
        internal static Bitmap GetCashierInImage(string cashBoxCode, string employeeCode, System.Collections.ArrayList coinsArray, string customAmt, string totalAmt, bool getReceiptImage = false)
        {
            DataSet ds = new DataSet();

            StringBuilder sbSql = new StringBuilder();
            // The first two characters of cashBoxCode are dropped before the lookup, so "CB3"
            // looks up BASD_CODE 3. A code shorter than two characters throws.
            sbSql.AppendLine(string.Format("SELECT NAME FROM BAS_D WHERE BASH_CODE = 'CB' AND BASD_CODE = '{0}'", SqlEscape(cashBoxCode.Substring(2))));
            sbSql.AppendLine(string.Format("SELECT LASTNAME FROM EMPLOYEE WHERE EMPLOYEE_CODE = '{0}'", SqlEscape(employeeCode)));
            sbSql.AppendLine("SELECT NAME, FILED1, HIDE FROM BAS_D WHERE BASH_CODE = 'CU'");
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), ds, true);

            // Rows[0] is read directly, so an unknown cash box or employee throws instead of
            // printing a blank name.
            string CashBoxName = ds.Tables[0].Rows[0]["NAME"].ToString();
            string EmployeeName = ds.Tables[1].Rows[0]["LASTNAME"].ToString();

            List<string> strCoinName = new List<string>();
            List<string> strTotalCount = new List<string>();
            List<string> strTotalValue = new List<string>();

            int i = 0;
            // coinsArray is indexed in step with every 'CU' row, hidden ones included, because i
            // grows on every pass. Counts must therefore line up with all currency rows in query
            // order, not only the visible ones.
            foreach (DataRow row in ds.Tables[2].Rows)
            {
                if (row["HIDE"].ToString() == "0")
                {
                    // Each line value is face value times count. FILED1 0.25 with a count of 8
                    // gives 2, formatted with the current precision.
                    var totalval = double.Parse(row["FILED1"].ToString().Trim()) * double.Parse(coinsArray[i].ToString().Trim());
                    strCoinName.Add(row["NAME"].ToString());
                    strTotalCount.Add(coinsArray[i].ToString());
                    strTotalValue.Add(Util.GetNumberByCurrentPrecision(totalval));
                }
                i += 1;
            }

            return CashierRepository.PrintCashierIn(CashBoxName, EmployeeName, strCoinName.ToArray(), strTotalCount.ToArray(), strTotalValue.ToArray(), totalAmt, customAmt, "CASH", getReceiptImage);
        }

        /// <summary>
        /// Same shape as GetTopCategories but per item. The non-mobile percentage is the item's
        /// share of total quantity rather than revenue. Item codes 100000 and 999999 are excluded.
        /// </summary>
        public static DataTable GetTopItems(string datefrom, string dateto, bool forMobile, int? round = null, int? takecount = null, bool orderByDESC = true)
        {
            var sbSql = new StringBuilder();

            if (round == null)
                round = ZENMETOR.Util.clsUtil.str2int32(clsConfig.codevals("FM101", 3));

            if (forMobile)
            {
                sbSql.AppendLine(string.Format("SELECT  {0} I.ITEM_CODE,I.NAME1 [NAME], SUM(S.QTY) AS QTY, SUM(ROUND(S.SPRICE, {1})) as AMT, count(*) CNT",
                     takecount == null ? "" : $" TOP {takecount}", round));
            }
            else
            {
                sbSql.AppendLine(string.Format("SELECT  {0} I.ITEM_CODE,I.NAME1 [NAME]",
                      takecount == null ? "" : $" TOP {takecount}"));
            }

            if (!forMobile)
            {
                sbSql.AppendLine("		, (	SUM(S.QTY)");
                // As in the category query, a zero total quantity becomes NULL, so Percentage is
                // NULL instead of raising an error.
                sbSql.AppendLine("		/ (	SELECT CASE WHEN SUM(QTY) <> 0 THEN SUM(QTY) ELSE NULL END");
                sbSql.AppendLine("			FROM SALE_D");
                sbSql.AppendLine("			WHERE HDATE BETWEEN '" + SqlEscape(datefrom) + "' AND '" + SqlEscape(dateto) + "' AND LNO = 0");
                sbSql.AppendLine("			) * 100) Percentage");
            }

            sbSql.AppendLine("FROM SALE_D [S]");
            sbSql.AppendLine("LEFT JOIN ITEM [I] ON S.ITEM_CODE = I.ITEM_CODE");
            sbSql.AppendLine("WHERE S.HDATE BETWEEN '" + SqlEscape(datefrom) + "' AND '" + SqlEscape(dateto) + "' AND S.LNO = 0");
            sbSql.AppendLine("AND I.ITEM_CODE <> 100000 AND I.ITEM_CODE <> 999999");

            if (forMobile)
            {
                sbSql.AppendLine("GROUP by I.ITEM_CODE,I.NAME1");
            }
            else
            {
                sbSql.AppendLine("GROUP by I.ITEM_CODE,I.NAME1");
            }

            sbSql.AppendLine("HAVING SUM(S.QTY) > 0");
            sbSql.AppendLine($"ORDER BY {(forMobile ? "QTY" : "Percentage")} {(orderByDESC ? "DESC" : "ASC")}");

            DataTable returnData = new DataTable();
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), returnData, false, true);

            return returnData;
        }

        /// <summary>
        /// Both places a table lock and then a check lock. CheckNO and Table place only their own.
        /// Any other lock type does nothing.
        /// </summary>
        internal static void Lock(string tabCode, string saledate, string checkNo, string posID, string empCode, OrdCommon.TableCheckLockType lockType)
        {
            if (tabCode == null) tabCode = "1000";
            var clsCommon = new CLS_COMMON();

            if (lockType == OrdCommon.TableCheckLockType.Both)
            {
                clsCommon.FN_Lock(tabCode, posID);
                clsCommon.FN_Lock(tabCode, saledate, checkNo, posID, empCode);
            }
            else if (lockType == OrdCommon.TableCheckLockType.CheckNO)
            {
                clsCommon.FN_Lock(tabCode, saledate, checkNo, posID, empCode);
            }
            else if (lockType == OrdCommon.TableCheckLockType.Table)
            {
                clsCommon.FN_Lock(tabCode, posID);
            }
        }

        /// <summary>
        /// Mirrors Lock. Both releases the table lock first and then the check lock, passing false
        /// to each FN_Unlock call.
        /// </summary>
        internal static void UnLock(string tabCode, string saledate, string checkNo, OrdCommon.TableCheckLockType lockType)
        {
            if (tabCode == null) tabCode = "1000";
            var clsCommon = new CLS_COMMON();

            if (lockType == OrdCommon.TableCheckLockType.Both)
            {
                clsCommon.FN_Unlock(tabCode, false);
                clsCommon.FN_Unlock(tabCode, saledate, checkNo, false);
            }
            else if (lockType == OrdCommon.TableCheckLockType.CheckNO)
            {
                clsCommon.FN_Unlock(tabCode, saledate, checkNo, false);
            }
            else if (lockType == OrdCommon.TableCheckLockType.Table)
            {
                clsCommon.FN_Unlock(tabCode, false);
            }
        }
        /// <summary>
        /// Counts payments per method for the date range. Voided sales and payments taking part in
        /// a cancellation are left out.
        /// </summary>
        public static DataTable GetPayType(string datefrom, string dateto)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("SELECT HDATE, HNO ");
            // #JoinH keeps the sale headers in range whose SALETYPE is not 'V'. NULL is treated as
            // empty here, so those sales stay in.
            sbSql.AppendLine("INTO #JoinH FROM SALE_H  ");
            sbSql.AppendLine("WHERE HDATE BETWEEN '" + SqlEscape(datefrom) + "' and '" + SqlEscape(dateto) + "'");
            sbSql.AppendLine("AND ISNULL(SALETYPE,'') <> 'V'");
            // #ExList collects receipt keys HDATE+HNO+CANCEL_SNO from rows that cancel another
            // payment. The cancelled payment is then excluded by that key.
            sbSql.AppendLine("SELECT HDATE + HNO + CONVERT(VARCHAR, CANCEL_SNO) AS Reciept");
            sbSql.AppendLine("INTO #ExList FROM SALE_AC  ");
            sbSql.AppendLine("WHERE HDATE BETWEEN '" + SqlEscape(datefrom) + "' and '" + SqlEscape(dateto) + "'");
            sbSql.AppendLine("AND CANCEL_SNO IS NOT NULL");
            sbSql.AppendLine("SELECT SUM(1) CNT,CASE WHEN PAY_TYPE='PY100' THEN 'Cash' WHEN PAY_TYPE='PY101' THEN 'Credit Card' WHEN PAY_TYPE='PY102' THEN 'Cheque' ");
            sbSql.AppendLine("WHEN PAY_TYPE='PY103' THEN 'Gift Card' WHEN PAY_TYPE='PY104' THEN 'House Account' WHEN PAY_TYPE='PY105' THEN 'Points'");
            // Codes missing from the CASE give a NULL Payment label. The PAY_TYPE column keeps
            // three characters from position 3, so 'PY101' becomes '101'.
            sbSql.AppendLine("WHEN PAY_TYPE='PY107' THEN 'Charity Donation' END AS Payment, SUBSTRING(PAY_TYPE,3,3) PAY_TYPE");
            sbSql.AppendLine("FROM SALE_AC A ");
            sbSql.AppendLine("INNER JOIN #JoinH H ON A.HDATE = H.HDATE AND A.HNO = H.HNO ");
            sbSql.AppendLine("WHERE A.HDATE BETWEEN '" + SqlEscape(datefrom) + "' and '" + SqlEscape(dateto) + "'");
            // Rows that themselves cancel a payment carry a non-zero CANCEL_SNO and are dropped
            // here, so both sides of a cancellation are excluded.
            sbSql.AppendLine("AND ISNULL(A.CANCEL_SNO, '0') = '0' ");
            sbSql.AppendLine("AND A.HDATE + A.HNO + CONVERT(VARCHAR,A.SNO)  NOT IN (SELECT Reciept FROM #ExList)");
            sbSql.AppendLine("GROUP BY PAY_TYPE");

            DataTable payMethod = new DataTable();
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), payMethod, false, true);

            return payMethod;
        }

        public static DataTable GetInventoryItems()
        {
            var sbSql = new StringBuilder();
            // Returns inventory-type items (ITEMTYPE '2') that are not hidden. The left join to IV
            // leaves QTY NULL for items with no stock row.
            sbSql.AppendLine("SELECT I.ITEM_CODE,CATEGORY_CODE,NAME1,PRICE,COST,UNIT,IV.QTY");
            sbSql.AppendLine("FROM ITEM I");
            sbSql.AppendLine("LEFT JOIN IV ON IV.ITEM_CODE=I.ITEM_CODE");
            sbSql.AppendLine("WHERE ITEMTYPE='2' AND HIDE=0");

            var returnData = new DataTable();
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), returnData, false, true);

            return returnData;
        }

        /// <summary>
        /// Writes one SAH header of type '90' and one SAD line per item in a single batch. An empty
        /// list still writes a header with AMT 0. It always returns true, and database errors
        /// propagate.
        /// </summary>
        public static bool TransferInvItems(string Date, List<InventoryItem> Items)
        {
            var sbSql = new StringBuilder();

            // The header amount is the sum of quantity times unit cost. Items of 3 at 1.5 and 1 at
            // 4 give 4.5 + 4 = 8.5.
            var totalCost = Items.Sum(m => (m.Qty * m.UnitCost));

            sbSql.AppendLine("DECLARE @HNO CHAR(4)");
            // The document number comes from F_GETHNO_SAH for type '90' and the date as yyyyMMdd.
            // It is then reused by the header and every line through @HNO.
            sbSql.AppendLine($"SELECT @HNO = DBO.F_GETHNO_SAH('90', '{ZENMETOR.Util.clsUtil.str2datetime(Date).ToString("yyyyMMdd")}')");

            sbSql.AppendLine("INSERT INTO SAH (");
            sbSql.AppendLine("  HTYPE");
            sbSql.AppendLine(", HDATE");
            sbSql.AppendLine(", HNO");
            sbSql.AppendLine(", AMT");
            sbSql.AppendLine(", REG_EMPCODE");
            sbSql.AppendLine(", REG_DATE");
            sbSql.AppendLine(") VALUES (");
            sbSql.AppendLine("  '90' -- HTYPE"); // Parameter
            sbSql.AppendLine($", '{ZENMETOR.Util.clsUtil.str2datetime(Date).ToString("yyyyMMdd")}' -- HDATE"); // Parameter
            sbSql.AppendLine(",  @HNO  -- HNO"); // Parameter
            sbSql.AppendLine($", '{totalCost}' -- AMT"); // Parameter
            sbSql.AppendLine($", '{ZENMETOR.Util.clsUtil.getempno()}' -- REG_EMPCODE"); // Parameter
            sbSql.AppendLine(",  GETDATE()  -- REG_DATE"); // Parameter
            sbSql.AppendLine(")");
            sbSql.AppendLine();

            // Line numbers SNO start at 1 and also name each item-code parameter, so @ITEM_CODE1
            // belongs to SNO 1.
            var i = 1;
            var itemCodes = new List<SqlParameter>();
            foreach (var item in Items)
            {
                sbSql.AppendLine("INSERT INTO SAD (");
                sbSql.AppendLine("  HTYPE");
                sbSql.AppendLine(", HDATE");
                sbSql.AppendLine(", HNO");
                sbSql.AppendLine(", SNO");
                sbSql.AppendLine(", ITEM_CODE");
                sbSql.AppendLine(", QTY");
                sbSql.AppendLine(", PRICE");
                sbSql.AppendLine(", AMT");
                sbSql.AppendLine(") VALUES (");
                sbSql.AppendLine("  '90' -- HTYPE"); // Parameter
                sbSql.AppendLine($", '{ZENMETOR.Util.clsUtil.str2datetime(Date).ToString("yyyyMMdd")}' -- HDATE"); // Parameter
                sbSql.AppendLine(",  @HNO  -- HNO"); // Parameter
                sbSql.AppendLine($", '{i}' -- SNO"); // Parameter
                sbSql.AppendLine($", @ITEM_CODE{i} -- ITEM_CODE"); // Parameter
                // Only the item code goes in as a SqlParameter. Quantity, price and amount are
                // written into the text using the default ToString of their values.
                itemCodes.Add(new SqlParameter("@ITEM_CODE" + i, item.ItemCode));
                sbSql.AppendLine($",  {item.Qty}  -- QTY"); // Parameter
                sbSql.AppendLine($", '{item.UnitCost}' -- PRICE"); // Parameter
                sbSql.AppendLine($", '{item.Qty * item.UnitCost}' -- AMT"); // Parameter
                sbSql.AppendLine(")");
                sbSql.AppendLine();
                i++;
            }

            // The parameters are sent with the single batch. @HNO and each @ITEM_CODE{i} exist
            // only within that one execution.
            ZENMETOR.Util.clsDBProcess.DBExec(sbSql.ToString(), true, itemCodes.ToArray());

            return true;
        }

        /// <summary>
        /// Kept for callers of the old signature; it returns null without querying.
        /// </summary>
        [Obsolete("Use GetDashboard Instead")]
        public static IEnumerable<DataTable> GetMobileDashboard(int round, MobileDashboardCallType callType, int? topLowItemTakecount = null)
        {
            return null;
        }

        /// <summary>
        /// Same as the overload above: it returns null and ignores the dates.
        /// </summary>
        [Obsolete("Use GetDashboard Instead")]
        public static IEnumerable<DataTable> GetMobileDashboard(DateTime fromDate, DateTime toDate, int round, MobileDashboardCallType callType, int? topLowItemTakecount = null)
        {
            return null;
        }

        /// <summary>
        /// Builds the management dashboard for one period. The two in-batch queries give sales by
        /// type and by hour, and seven more tables come from other helpers. It derives aligned
        /// per-period series for sales, expense, cost, gross and net profit, and maps every table
        /// into the model.
        /// </summary>
        public static POPsManagementDasboardData GetDashboard(KeyValuePair<SelectedPeriodTabEnum, DateTimePair> period, int round, int? topLowItemTakecount = null)
        {
            POPsManagementDasboardData data = new POPsManagementDasboardData(period.Key, period.Value);
            var sbSql = new StringBuilder();
            var fromDate = period.Value.From;
            var toDate = period.Value.To;

            sbSql.AppendLine("DECLARE @round int");
            sbSql.AppendLine($"set @round = {round}");
            // An empty BUSI_TYPE is reported as 'T' in both the column and the grouping, so those
            // sales merge with type 'T'.
            sbSql.AppendLine($"SELECT  {Util.GetHdateColumnByPeriod(period.Key, "H.HDATE")} as Period, CASE WHEN BUSI_TYPE = '' THEN 'T' ELSE BUSI_TYPE END AS [TYPE], COUNT(*) AS CNT");
            sbSql.AppendLine(", SUM(ROUND(AMT, @round)) as AMT");
            sbSql.AppendLine("FROM SALE_H H");
            sbSql.AppendLine("WHERE " + Util.GetWhereHdateColumnByPeriod(period.Key, fromDate, toDate, "H.HDATE"));
            sbSql.AppendLine($"GROUP BY {Util.GetHdateColumnByPeriod(period.Key, "H.HDATE")}, CASE WHEN BUSI_TYPE = '' THEN 'T' ELSE BUSI_TYPE END");
            sbSql.AppendLine("");
            sbSql.AppendLine($"SELECT  {Util.GetHdateColumnByPeriod(period.Key, "H.HDATE")} as Period");
            // The hour is taken from FIRST_DATE, so SALES_HOURS groups sales by the hour each sale
            // began.
            sbSql.AppendLine("	, DATEPART(HOUR, H.FIRST_DATE) AS [HOUR]");
            sbSql.AppendLine(" , SUM(ROUND(AMT, @round)) as AMT");
            sbSql.AppendLine("	, COUNT(*) AS CNT");
            sbSql.AppendLine("FROM SALE_H H");
            sbSql.AppendLine("WHERE " + Util.GetWhereHdateColumnByPeriod(period.Key, fromDate, toDate, "H.HDATE"));
            sbSql.AppendLine($"GROUP BY  {Util.GetHdateColumnByPeriod(period.Key, "H.HDATE")} , DATEPART(HOUR, H.FIRST_DATE)");
            sbSql.AppendLine();

            DataSet retData = new DataSet();

            // This batch yields exactly two tables, SALES_TYPES then SALES_HOURS. The helpers
            // below are appended after them in a fixed order.
            ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), retData, true);

            retData.Tables.Add(GetEmpSales(ZENMETOR.DateExtensions.ToHdateFormat(fromDate), ZENMETOR.DateExtensions.ToHdateFormat(toDate), period.Key, round));
            retData.Tables.Add(ReportsRepository.REP_PROFIT_LOSS_REPORT(ZENMETOR.DateExtensions.ToHdateFormat(fromDate), ZENMETOR.DateExtensions.ToHdateFormat(toDate), round, period.Key));
            retData.Tables.Add(ReportsRepository.REP_Expense(ZENMETOR.DateExtensions.ToHdateFormat(fromDate), ZENMETOR.DateExtensions.ToHdateFormat(toDate), round, period.Key));
            // The top lists sort descending. The two calls below repeat the same queries with
            // orderByDESC false to get the lowest-selling items and categories.
            retData.Tables.Add(GetTopItems(ZENMETOR.DateExtensions.ToHdateFormat(fromDate), ZENMETOR.DateExtensions.ToHdateFormat(toDate), true, round, topLowItemTakecount));
            retData.Tables.Add(GetTopCategories(ZENMETOR.DateExtensions.ToHdateFormat(fromDate), ZENMETOR.DateExtensions.ToHdateFormat(toDate), true, round, topLowItemTakecount));
            retData.Tables.Add(GetTopItems(ZENMETOR.DateExtensions.ToHdateFormat(fromDate), ZENMETOR.DateExtensions.ToHdateFormat(toDate), true, round, topLowItemTakecount, false));
            retData.Tables.Add(GetTopCategories(ZENMETOR.DateExtensions.ToHdateFormat(fromDate), ZENMETOR.DateExtensions.ToHdateFormat(toDate), true, round, topLowItemTakecount, false));

            // These names depend on the order of the two batch SELECTs and of the seven Tables.Add
            // calls above.
            retData.Tables[0].TableName = "SALES_TYPES";
            retData.Tables[1].TableName = "SALES_HOURS";
            retData.Tables[2].TableName = "SALES_EMPLOYEE";
            retData.Tables[3].TableName = "SALES_PROFIT";
            retData.Tables[4].TableName = "SALES_EXPENSE";
            retData.Tables[5].TableName = "TOP_ITEMS";
            retData.Tables[6].TableName = "TOP_GROUP";
            retData.Tables[7].TableName = "LOW_ITEMS";
            retData.Tables[8].TableName = "LOW_GROUP";

            var totalSalesData = new List<KeyValuePair<string, decimal>>();
            var totalExpenseData = new List<KeyValuePair<string, decimal>>();
            var totalCostData = new List<KeyValuePair<string, decimal>>();
            var totalGrossProfitData = new List<KeyValuePair<string, decimal>>();
            var totalNetProfitData = new List<KeyValuePair<string, decimal>>();

            foreach (DataRow row in retData.Tables["SALES_EXPENSE"].Rows)
            {
                // Expense and profit rows are keyed by their Period text. A TOTAL, COST or PROFIT
                // value that decimal.Parse cannot read throws.
                totalExpenseData.Add(new KeyValuePair<string, decimal>(row["Period"].ToString(), decimal.Parse(row["TOTAL"].ToString())));
            }

            foreach (DataRow row in retData.Tables["SALES_PROFIT"].Rows)
            {
                totalSalesData.Add(new KeyValuePair<string, decimal>(row["Period"].ToString(), decimal.Parse(row["TOTAL"].ToString())));
                totalCostData.Add(new KeyValuePair<string, decimal>(row["Period"].ToString(), decimal.Parse(row["COST"].ToString())));
                totalGrossProfitData.Add(new KeyValuePair<string, decimal>(row["Period"].ToString(), decimal.Parse(row["PROFIT"].ToString())));
            }

            foreach (var grossProfit in totalGrossProfitData)
            {
                // Net profit for a period is gross profit minus the expenses with the same key.
                // Gross 500 with expenses 120 gives 380, and a period with no expense subtracts 0.
                totalNetProfitData.Add(new KeyValuePair<string, decimal>(grossProfit.Key,
                    (grossProfit.Value - totalExpenseData.Where(o => o.Key == grossProfit.Key).DefaultIfEmpty(new KeyValuePair<string, decimal>("", 0)).Select(o => o.Value).Sum())));
            }

            // Fills every period in the range that a series lacks with 0, so all five series share
            // the same keys before they are turned into chart points.
            EnsureValuesLengthIsSame(period, totalSalesData, totalExpenseData, totalCostData, totalGrossProfitData, totalNetProfitData);

            // Keys are sorted as text, which is chronological for yyyyMMdd-style values.
            // Util.GetDateTimePeriod turns each key back into a point on the time axis.
            data.OverviewCharts.TotalSalesSeriesValues = totalSalesData.OrderBy(o => o.Key).Select(o => new POPsManagementDasboardData.OverviewChartData.SeriesValue(Util.GetDateTimePeriod(period.Key, o.Key), o.Value)).ToArray();
            data.OverviewCharts.TotalExpenseSeriesValues = totalExpenseData.OrderBy(o => o.Key).Select(o => new POPsManagementDasboardData.OverviewChartData.SeriesValue(Util.GetDateTimePeriod(period.Key, o.Key), o.Value)).ToArray();
            data.OverviewCharts.TotalCostSeriesValues = totalCostData.OrderBy(o => o.Key).Select(o => new POPsManagementDasboardData.OverviewChartData.SeriesValue(Util.GetDateTimePeriod(period.Key, o.Key), o.Value)).ToArray();
            data.OverviewCharts.TotalGrossProfitSeriesValues = totalGrossProfitData.OrderBy(o => o.Key).Select(o => new POPsManagementDasboardData.OverviewChartData.SeriesValue(Util.GetDateTimePeriod(period.Key, o.Key), o.Value)).ToArray();
            data.OverviewCharts.TotalNetProfitSeriesValues = totalNetProfitData.OrderBy(o => o.Key).Select(o => new POPsManagementDasboardData.OverviewChartData.SeriesValue(Util.GetDateTimePeriod(period.Key, o.Key), o.Value)).ToArray();

            // The lists are cleared only after ToArray has copied their data into the chart
            // arrays, so clearing does not empty the charts.
            totalSalesData.Clear();
            totalExpenseData.Clear();
            totalCostData.Clear();
            totalGrossProfitData.Clear();
            totalNetProfitData.Clear();

            // Each remaining table is mapped row by row in its query order. A value that int.Parse
            // or decimal.Parse cannot read, such as NULL text, throws out of GetDashboard.
            data.SalesByType = GetDataBy(data,
                retData.Tables["SALES_TYPES"],
                (row) => new POPsManagementDasboardData.SalesByTypeData()
                {
                    BusinessType = row["TYPE"].ToString(),
                    SaleCount = int.Parse(row["CNT"].ToString()),
                    SaleAmt = decimal.Parse(row["AMT"].ToString())
                }).ToArray();

            data.SalesByHour = GetDataBy(data,
                retData.Tables["SALES_HOURS"],
                (row) => new POPsManagementDasboardData.SalesByHourData()
                {
                    Hour = int.Parse(row["HOUR"].ToString()),
                    SaleCountByHour = int.Parse(row["CNT"].ToString()),
                    SaleAmtByHour = decimal.Parse(row["AMT"].ToString()),
                }).ToArray();

            data.SalesByEmployees = GetDataBy(data,
                retData.Tables["SALES_EMPLOYEE"],
                (row) => new POPsManagementDasboardData.EmployeeData()
                {
                    EmployeeName = row["LastName"].ToString(),
                    SalesCount = int.Parse(row["CNT"].ToString()),
                    SalesAmount = decimal.Parse(row["AMT"].ToString()),
                    GroupName = row["group_name"].ToString()
                }).ToArray();

            data.TopItems = GetDataBy(data,
                retData.Tables["TOP_ITEMS"],
                (row) => new POPsManagementDasboardData.TopLowData()
                {
                    Name = row["NAME"].ToString(),
                    Amt = decimal.Parse(row["AMT"].ToString()),
                    Qty = double.Parse(row["QTY"].ToString()),
                    OrderByType = POPsManagementDasboardData.TopLowData.OrderByTypeEnum.Top,
                    SalesCount = int.Parse(row["CNT"].ToString())
                }).ToArray();

            data.TopCategories = GetDataBy(data,
                retData.Tables["TOP_GROUP"],
                (row) => new POPsManagementDasboardData.TopLowData()
                {
                    Name = row["CATEGORY"].ToString(),
                    Amt = decimal.Parse(row["AMT"].ToString()),
                    Qty = double.Parse(row["QTY"].ToString()),
                    OrderByType = POPsManagementDasboardData.TopLowData.OrderByTypeEnum.Top,
                    SalesCount = int.Parse(row["CNT"].ToString())
                }).ToArray();

            data.LowItems = GetDataBy(data,
                retData.Tables["LOW_ITEMS"],
                (row) => new POPsManagementDasboardData.TopLowData()
                {
                    Name = row["NAME"].ToString(),
                    Amt = decimal.Parse(row["AMT"].ToString()),
                    Qty = double.Parse(row["QTY"].ToString()),
                    OrderByType = POPsManagementDasboardData.TopLowData.OrderByTypeEnum.Low,
                    SalesCount = int.Parse(row["CNT"].ToString())
                }).ToArray();

            data.LowCategories = GetDataBy(data,
                retData.Tables["LOW_GROUP"],
                (row) => new POPsManagementDasboardData.TopLowData()
                {
                    Name = row["CATEGORY"].ToString(),
                    Amt = decimal.Parse(row["AMT"].ToString()),
                    Qty = double.Parse(row["QTY"].ToString()),
                    OrderByType = POPsManagementDasboardData.TopLowData.OrderByTypeEnum.Low,
                    SalesCount = int.Parse(row["CNT"].ToString())
                }).ToArray();

            return data;
        }

        /// <summary>
        /// Builds every period key from From to To inclusive and adds a zero entry to each buffer
        /// that lacks that key. Existing entries are kept, including any outside the range. Keys
        /// from Util.GetHdateByPeriod must use the same text as the SQL Period column, or
        /// duplicates appear.
        /// </summary>
        private static void EnsureValuesLengthIsSame(KeyValuePair<SelectedPeriodTabEnum, DateTimePair> period, params List<KeyValuePair<string, decimal>>[] buffers)
        {
            var dates = new List<string>();

            switch (period.Key)
            {
                case SelectedPeriodTabEnum.Month:
                    // Month steps through every month from From to To. With From in January and To
                    // in March the difference is 2, so three keys are made.
                    for (int i = 0; i <= Util.GetMonthDifference(period.Value.To, period.Value.From); i++)
                        dates.Add(Util.GetHdateByPeriod(period.Key, period.Value.From.AddMonths(i)));
                    break;
                case SelectedPeriodTabEnum.Year:
                    for (int i = 0; i <= period.Value.To.Year - period.Value.From.Year; i++)
                        dates.Add(Util.GetHdateByPeriod(period.Key, period.Value.From.AddYears(i)));
                    break;
                default:
                    // The day loop compares against fractional TotalDays. A span of 2.5 days gives
                    // i = 0, 1 and 2, so three keys are made.
                    for (int i = 0; i <= (period.Value.To - period.Value.From).TotalDays; i++)
                        dates.Add(Util.GetHdateByPeriod(period.Key, period.Value.From.AddDays(i)));
                    break;
            }

            foreach (var date in dates)
            {
                foreach (var buffer in buffers)
                {
                    // Keys are matched by exact string. A buffer that already holds a key, even
                    // with value 0, is left unchanged.
                    if (!buffer.Any(o => o.Key == date))
                    {
                        buffer.Add(new KeyValuePair<string, decimal>(date, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Applies onRowLoopped to each row in table order and returns the results as a list. An
        /// exception inside the mapper stops the whole call.
        /// </summary>
        private static IEnumerable<T> GetDataBy<T>(POPsManagementDasboardData data, DataTable dataTable, Func<DataRow, T> onRowLoopped)
        {
            List<T> values = new List<T>();

            foreach (DataRow row in dataTable.Rows)
            {
                values.Add(
                   onRowLoopped.Invoke(row)
                 );
            }
            return values;
        }

        /// <summary>
        /// Zips the Log folder under the application directory into Log.zip, reads the archive into
        /// memory and deletes the file. Any failure returns null instead of bytes.
        /// </summary>
        public static byte[] GetLog()
        {
            try
            {
                // Both paths are built by concatenating with a backslash, so they assume
                // BaseDirectory is a Windows path.
                var folderPath = AppDomain.CurrentDomain.BaseDirectory + "\\Log.zip";
                var folderForZip = AppDomain.CurrentDomain.BaseDirectory + "\\Log";

                C1ZipFile zip = new C1ZipFile();
                zip.Create(folderPath);
                zip.Entries.AddFolder(folderForZip);
                var bytes = File.ReadAllBytes(folderPath);
                // The temporary archive is removed after its bytes are read, so only the returned
                // array keeps the log contents.
                if (File.Exists(folderPath))
                    File.Delete(folderPath);
                return bytes;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes sale date and check number pairs and returns one status and timestamp per pair, in
        /// input order. If any step throws, one (null, "") entry is added and the remaining pairs
        /// are skipped. Entries already added are kept.
        /// </summary>
        public static List<KeyValuePair<OrderSenderStatusEnum?, string>> GetOrderStatus(List<KeyValuePair<string, string>> orderIdienty)
        {
            var retlist = new List<KeyValuePair<OrderSenderStatusEnum?, string>>();
            try
            {
                foreach (var pair in orderIdienty)
                {
                    var list = new ArrayList();
                    string saledate = pair.Key.ToString(), checkNo = pair.Value.ToString();
                    // The ORDER_RECEIVED status is read as a single value. An empty result means
                    // no received-order row exists for this pair.
                    var result = clsDBProcess.DBSelect($"SELECT STATUS FROM ORDER_RECEIVED WHERE SALEDATE = '{SqlEscape(saledate)}' AND CHECK_NO = '{SqlEscape(checkNo)}'", true);

                    StringBuilder sbSql = new StringBuilder();
                    sbSql.AppendLine("DECLARE @SALEDATE VARCHAR(8)");
                    sbSql.AppendLine("DECLARE @CHECK_NO VARCHAR(5)");
                    sbSql.AppendLine("DECLARE @ORDER_EXIST CHAR(1)");
                    sbSql.AppendLine("DECLARE @SALE_EXIST CHAR(1)");
                    sbSql.AppendLine("SELECT @SALEDATE = '" + SqlEscape(saledate) + "'");
                    sbSql.AppendLine("SELECT @CHECK_NO = '" + SqlEscape(checkNo) + "'");
                    sbSql.AppendLine("IF (SELECT COUNT(*) FROM ORDER_H WHERE SALEDATE = @SALEDATE AND CHECK_NO = @CHECK_NO) > 0");
                    sbSql.AppendLine("	SELECT @ORDER_EXIST = 1;");
                    sbSql.AppendLine("ELSE");
                    sbSql.AppendLine("	SELECT @ORDER_EXIST = 0;");
                    // A finished sale is found through CHECK_LINK, which holds the sale date
                    // followed by the check number. "20" and "001" look for "20001".
                    sbSql.AppendLine("IF (SELECT COUNT(*) FROM SALE_H WHERE CHECK_LINK = @SALEDATE + @CHECK_NO) > 0");
                    sbSql.AppendLine("	SELECT @SALE_EXIST = 1;");
                    sbSql.AppendLine("ELSE");
                    sbSql.AppendLine("	SELECT @SALE_EXIST = 0;");
                    sbSql.AppendLine("SELECT @ORDER_EXIST AS OrderExist,  @SALE_EXIST AS SaleExist");

                    ZENMETOR.Util.clsDBProcess.DBSelect(sbSql.ToString(), list, true);
                    String[] rowFields = list[0] as String[];
                    bool isOrderExist = rowFields[0] != "0";
                    bool isSaleExist = rowFields[1] != "0";
                    // A finished sale wins over everything else and is reported with the sale's
                    // REG_DATE.
                    if (isSaleExist)
                    {
                        var regdate = RegistrationHelpers.Util.DateTimeToString(DateTime.Parse(clsDBProcess.DBSelect($"SELECT REG_DATE FROM SALE_H WHERE CHECK_LINK = '{SqlEscape(saledate + checkNo)}'", true)));
                        retlist.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.CompletedSaleExist, regdate));
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            var lastdate = RegistrationHelpers.Util.DateTimeToString(DateTime.Parse(clsDBProcess.DBSelect($"SELECT LASTDATE FROM ORDER_RECEIVED WHERE SALEDATE = '{SqlEscape(saledate)}' AND CHECK_NO = '{SqlEscape(checkNo)}'", true)));
                            // The stored status is cast straight to the enum. An open ORDER_H row
                            // reports it as is, without checking the number is a defined member.
                            var statusEnum = (OrderSenderStatusEnum)int.Parse(result);
                            if (isOrderExist)
                            {
                                retlist.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(statusEnum, lastdate));
                            }
                            else if(statusEnum == OrderSenderStatusEnum.BusyOrderRequest)
                            {
                                // Without an open order, only BusyOrderRequest is passed through.
                                // Any other stored status becomes ErrorOrderExist with the
                                // received-order LASTDATE.
                                retlist.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.BusyOrderRequest, lastdate));
                            } 
                            else
                            {
                                retlist.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.ErrorOrderExist, lastdate));
                            }
                        }
                        else
                        {
                            // With no sale, no status row and no open order, the pair is reported
                            // as ErrorOrderExist with an empty timestamp.
                            retlist.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(OrderSenderStatusEnum.ErrorOrderExist, ""));
                        }
                    }

                }
            } catch
            {
                // The single null entry marks the point of failure. Callers see fewer entries than
                // pairs sent whenever an error interrupts the loop.
                retlist.Add(new KeyValuePair<OrderSenderStatusEnum?, string>(null, ""));
            }
            return retlist;
        }
        /// <summary>
        /// Starts "Update Manager.exe" from the application directory with the -A argument, then
        /// ends this process with exit code 0. Nothing after the call runs, and no further requests
        /// are served.
        /// </summary>
        public static void AutoUpdate()
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update Manager.exe"), "-A");
            Environment.Exit(0);
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal: "O'Brien"
        /// becomes "O''Brien". Null stays null, and a null inside string concatenation adds nothing
        /// between the quotes.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
