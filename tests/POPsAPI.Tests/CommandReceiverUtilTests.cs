/*
 * Tests for CommandReceiverUtil's database helpers: licence checks, price changes, order screen,
 * menu sync, mobile rights, manual discounts, locks and notifications. Each test queues result
 * tables with Answer in the order the tested method issues its selects. It then reads the recorded
 * SQL text and parameters back by their position in clsDBProcess.Statements. Reordering or adding
 * a query in a tested method shifts every index passed to Sql and Param after it. Many checks
 * confirm that inlined text has its single quotes doubled.
 */
using System.Collections.Generic;
using System.Linq;
using POPsAPI.Common;
using POPsAPI.Helper;
using POPsAPI.Models.Enum;
using POPsAuthService.Models;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    public class CommandReceiverUtilTests : DbTest
    {
        /// <summary>
        /// Column list shared by every licence answer, so the values of each Rows call follow this
        /// order and the sixth value becomes POS_ID.
        /// </summary>
        const string License = "PRODUCT_KEY,DEVICE_NUMBER,CERTIFY_NUMBER,POSTYPE,VALID_DUE,POS_ID";

        [Fact]
        public void IsPOSDeviceNumberActive_checks_the_licence_row_but_never_activates_here()
        {
            string posID;
            // Nothing is queued, so the lookup finds no licence row; the expected result is Valid
            // with a null posID.
            Assert.Equal(ClientActiveEnum.Valid, CommandReceiverUtil.IsPOSDeviceNumberActive("D'1", PosTypeEnum.ManagementPad, false, out posID));
            Assert.Null(posID);
            // The device number's quote is doubled in the inlined SQL, and ManagementPad is
            // written as POSTYPE '1'.
            Assert.Contains("WHERE PL.DEVICE_NUMBER = 'D''1' AND P.POSTYPE = '1'", Sql(0));

            // A past VALID_DUE with a product key gives Invalid, yet the row's POS_ID is still
            // handed back.
            Answer(Rows(License, "KEY", "D1", "C1", "0", "2000-01-01", "P1"));
            Assert.Equal(ClientActiveEnum.Invalid, CommandReceiverUtil.IsPOSDeviceNumberActive("D1", PosTypeEnum.WaiterPad, false, out posID));
            Assert.Equal("P1", posID);

            // An empty PRODUCT_KEY with a future due date gives Valid and the row's POS_ID.
            Answer(Rows(License, "", "D1", "C1", "0", "2099-01-01", "P2"));
            Assert.Equal(ClientActiveEnum.Valid, CommandReceiverUtil.IsPOSDeviceNumberActive("D1", PosTypeEnum.WaiterPad, false, out posID));
            Assert.Equal("P2", posID);

            // The same valid row answers both calls, so the fourth argument being false or true
            // leaves the result unchanged.
            Answer(Rows(License, "KEY", "D1", "C1", "0", "2099-01-01", "P1"));
            Assert.Equal(ClientActiveEnum.Valid, CommandReceiverUtil.IsPOSDeviceNumberActive("D1", PosTypeEnum.WaiterPad, false, out posID));
            Answer(Rows(License, "KEY", "D1", "C1", "0", "2099-01-01", "P1"));
            Assert.Equal(ClientActiveEnum.Valid, CommandReceiverUtil.IsPOSDeviceNumberActive("D1", PosTypeEnum.WaiterPad, true, out posID));
        }

        [Fact]
        public void Change_price_reads_two_tables_and_sends_the_update()
        {
            // Both tables go into one Answer, so GetChangePriceCommand takes them from a single
            // select; that select is statement 0, and the update below becomes statement 1.
            Answer(Rows("CATEGORY_CODE,CATEGORY_NAME", "10", "Drinks"), Rows("ITEM_CODE,PRICE", "100001", "2.5"));
            var ds = CommandReceiverUtil.GetChangePriceCommand();
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal("Drinks", ds.Tables[0].Rows[0]["CATEGORY_NAME"]);
            Assert.Equal("2.5", ds.Tables[1].Rows[0]["PRICE"]);

            // The assignment list is split into columns, and each value is bound as @VALUE0,
            // @VALUE1 in order with its quotes stripped. The comma inside '1,5' stays part of the
            // value. The item code is inlined with its quote doubled.
            Assert.True(CommandReceiverUtil.SetChangePriceCommand("PRICE = 3, COST='1,5'", "10'1"));
            Assert.Equal("update ITEM set PRICE = @VALUE0, COST = @VALUE1 where ITEM_CODE='10''1'", Sql(1));
            Assert.Equal("3", Param(1, "@VALUE0"));
            Assert.Equal("1,5", Param(1, "@VALUE1"));

            // With Failure set, the database call fails and SetChangePriceCommand reports false
            // instead of throwing.
            clsDBProcess.Failure = new System.InvalidOperationException();
            Assert.False(CommandReceiverUtil.SetChangePriceCommand("PRICE = 3", "1"));
        }

        [Fact]
        public void Order_screen_updates_or_inserts_and_reads_its_tables()
        {
            // A first argument of "1" updates the item named by the seventh argument; the name is
            // written as N'...' with its quote doubled.
            Assert.True(CommandReceiverUtil.SetOrderScreenMenu("1", "Tom's", "5", "PT1", "1", "0", "100001", "10", "20", "1", "2", "0"));
            Assert.StartsWith("UPDATE ITEM SET", Sql(0));
            Assert.Contains("NAME1=N'Tom''s'", Sql(0));
            Assert.Contains("WHERE ITEM_CODE='100001'", Sql(0));

            // A first argument of "0" with an empty item code inserts instead. The new code is
            // bound once as @ITEM_CODE and used in both the ITEM insert and a second insert
            // carrying the fourth argument, 'PT1'.
            Assert.True(CommandReceiverUtil.SetOrderScreenMenu("0", "Tea", "5", "PT1", "1", "0", "", "10", "20", "1", "2", "0"));
            Assert.Contains("INSERT INTO ITEM(", Sql(1));
            // The ninth argument leads the values, followed by @ITEM_CODE and the tenth to twelfth
            // arguments.
            Assert.Contains("VALUES ('20' ,@ITEM_CODE,'1','2','0'", Sql(1));
            Assert.Contains("VALUES (@ITEM_CODE,'PT1')", Sql(1));

            // One category update statement renames both the menu group (third argument) and the
            // item category (fourth argument).
            Assert.True(CommandReceiverUtil.SetOrderScreenCategory("1", "Kid's", "20", "10", "1", "0"));
            Assert.Contains("UPDATE MENU_GROUP SET NAME1=N'Kid''s' WHERE GROUP_CODE='20'", Sql(2));
            Assert.Contains("UPDATE ITEM_CATEGORY SET CATEGORY_NAME=N'Kid''s' WHERE CATEGORY_CODE='10'", Sql(2));

            // Inserting puts the third argument first and the fifth argument ('3') among the fixed
            // flag values.
            Assert.True(CommandReceiverUtil.SetOrderScreenCategory("0", "Soup", "21", "11", "3", "0"));
            Assert.Contains("INSERT INTO ITEM_CATEGORY", Sql(3));
            Assert.Contains("VALUES ('21',N'Soup','1','1','1','1','0','0','3','0'", Sql(3));

            // Each read takes one Answer holding all its tables: three for the order screen and
            // six for modifiers.
            Answer(Rows("GROUP_CODE", "20"), Rows("ITEM_CODE", "1"), Rows("BAS_PT", "PT1"));
            Assert.Equal(3, CommandReceiverUtil.GetOrderScreen().Tables.Count);
            Answer(Rows("A", "1"), Rows("A", "1"), Rows("A", "1"), Rows("A", "1"), Rows("A", "1"), Rows("A", "1"));
            Assert.Equal(6, CommandReceiverUtil.GetModifierCommand().Tables.Count);
        }

        [Fact]
        public void GetSyncMenu_names_its_26_tables()
        {
            // Table i holds the value i in column A, so a table's position can be checked against
            // its content.
            Answer(Enumerable.Range(0, 26).Select(i => Rows("A", i)).ToArray());

            var ds = CommandReceiverUtil.GetSyncMenu();

            Assert.Equal(26, ds.Tables.Count);
            // GetSyncMenu names the tables by position: index 0 is BAS_D, 13 is Sizes and 25 is
            // CUSTOM_ITEM.
            Assert.Equal("BAS_D", ds.Tables[0].TableName);
            Assert.Equal("Sizes", ds.Tables[13].TableName);
            Assert.Equal("CUSTOM_ITEM", ds.Tables[25].TableName);
            // Looking up CUSTOM_ITEM by name yields the table holding 25, which proves names
            // follow the answer order.
            Assert.Equal("25", ds.Tables["CUSTOM_ITEM"].Rows[0]["A"]);
        }

        [Fact]
        public void CheckMobileAccess_asks_the_right_of_the_pad_type()
        {
            // Access is granted when CNT is non-zero; WaiterPad asks for right 631.
            Answer(Rows("CNT", "1"));
            Assert.True(CommandReceiverUtil.CheckMobileAccess("E1", PosTypeEnum.WaiterPad));
            Assert.Equal(631, Param(0, "@SEC_NO"));
            Assert.Equal("E1", Param(0, "@EMPLOYEE_CODE"));

            // CNT 0 denies access; ManagementPad asks for right 632.
            Answer(Rows("CNT", "0"));
            Assert.False(CommandReceiverUtil.CheckMobileAccess("E1", PosTypeEnum.ManagementPad));
            Assert.Equal(632, Param(1, "@SEC_NO"));

            // ManagementMobile asks for the same right as ManagementPad.
            Answer(Rows("CNT", "1"));
            Assert.True(CommandReceiverUtil.CheckMobileAccess("E1", PosTypeEnum.ManagementMobile));
            Assert.Equal(632, Param(2, "@SEC_NO"));
        }

        [Fact]
        public void Manual_discount_lists_bills_and_types_and_applies_the_discount()
        {
            // Two separate answers, because bills and discount types come from two selects in that
            // order.
            Answer(Rows("CHECK_NO,AMT,TAMT", "0001", "10", "11.5"));
            // Type R rows land in result[1] and type A rows in result[2], each as a name/value
            // pair.
            Answer(Rows("NAME,Value,Type", "Staff", "10", "R", "Coupon", "5", "A"));

            var result = CommandReceiverUtil.GetBillsAndDiscountTypes("20261213");

            // Each bill is an object array of its row's values in column order.
            var bill = ((List<object[]>)result[0]).Single();
            Assert.Equal(new object[] { "0001", "10", "11.5" }, bill);
            Assert.Equal(new KeyValuePair<string, double>("Staff", 10), ((List<KeyValuePair<string, double>>)result[1]).Single());
            Assert.Equal(new KeyValuePair<string, double>("Coupon", 5), ((List<KeyValuePair<string, double>>)result[2]).Single());
            Assert.Contains("WHERE SALEDATE = '20261213'", Sql(0));

            // ApplyDiscount's update is statement 2, after the two selects. DC_ALL adds the amount
            // to rate/100 of AMT, so rate 10 and amount 5 give 5 + (0.1 * AMT).
            CommandReceiverUtil.ApplyDiscount("20261213", "0001", 10, 5);
            Assert.Contains("SET DC_RATE = 10", Sql(2));
            Assert.Contains(",DC_AMT = 5", Sql(2));
            Assert.Contains(",DC_ALL = 5 + (0.1 * AMT)", Sql(2));
            Assert.Contains("WHERE SALEDATE = '20261213' AND CHECK_NO = '0001'", Sql(2));
        }

        [Fact]
        public void IsLock_Both_checks_the_table_then_each_order_of_the_table()
        {
            // With no table code, the table lock check finds nothing and the table's orders are
            // listed (0001, 0002). Each order's lock is then checked: 0001 answers empty and 0002
            // is held by P2, whose POS_ID is returned.
            Answer();
            Answer(Rows("SALEDATE,CHECK_NO", "20261213", "0001", "20261213", "0002"));
            Answer();
            Answer(Rows("POS_ID", "P2"));

            Assert.Equal("P2", CommandReceiverUtil.IsLock(null, null, null, OrdCommon.TableCheckLockType.Both));
            // A null table code is sent as "1000".
            Assert.Equal("1000", Param(0, "@TAB_CODE"));
            Assert.Contains("WHERE TAB_CODE = '1000'", Sql(1));
            Assert.Equal("0002", Param(3, "@CHECK_NO"));

            // When the table itself is locked, P1 is returned at once; only one more statement
            // runs, so the total is 5.
            Answer(Rows("POS_ID", "P1"));
            Assert.Equal("P1", CommandReceiverUtil.IsLock("5", null, null, OrdCommon.TableCheckLockType.Both));
            Assert.Equal(5, clsDBProcess.Statements.Count);

            // The CheckNO type checks only the order lock; with nothing queued the result is an
            // empty string.
            Assert.Equal("", CommandReceiverUtil.IsLock("5", "20261213", "0001", OrdCommon.TableCheckLockType.CheckNO));
            Assert.Equal("0001", Param(5, "@CHECK_NO"));
        }

        [Fact]
        public void Lock_and_UnLock_record_and_remove_the_locks_of_the_type()
        {
            // Both writes a table lock then an order lock, CheckNO only the order lock and Table
            // only the table lock; UnLock deletes in the same pattern.
            CommandReceiverUtil.Lock(null, "20261213", "0001", "P1", "E1", OrdCommon.TableCheckLockType.Both);
            CommandReceiverUtil.Lock("5", "20261213", "0001", "P1", "E1", OrdCommon.TableCheckLockType.CheckNO);
            CommandReceiverUtil.Lock("5", "20261213", "0001", "P1", "E1", OrdCommon.TableCheckLockType.Table);
            CommandReceiverUtil.UnLock(null, "20261213", "0001", OrdCommon.TableCheckLockType.Both);
            CommandReceiverUtil.UnLock("5", "20261213", "0001", OrdCommon.TableCheckLockType.CheckNO);
            CommandReceiverUtil.UnLock("5", "20261213", "0001", OrdCommon.TableCheckLockType.Table);

            // The first and third words of each statement give its verb and table, such as "INSERT
            // INTO TAB_LOCK" giving "INSERT TAB_LOCK".
            var tables = clsDBProcess.Statements.Select(o => o.Key.Split(' ')[0] + " " + o.Key.Split(' ')[2]).ToArray();
            Assert.Equal(new[] { "INSERT TAB_LOCK", "INSERT CHECK_LOCK", "INSERT CHECK_LOCK", "INSERT TAB_LOCK",
                "DELETE TAB_LOCK", "DELETE CHECK_LOCK", "DELETE CHECK_LOCK", "DELETE TAB_LOCK" }, tables);
            // A null table code is recorded as "1000", as in IsLock.
            Assert.Equal("1000", Param(0, "@TAB_CODE"));
            Assert.Equal("E1", Param(1, "@EMPLOYEE_CODE"));
            Assert.Equal("P1", Param(3, "@POS_ID"));
        }

        [Fact]
        public void NotifyClients_puts_the_text_into_the_message_of_its_type()
        {
            // Message codes by notification type 0, 1 and 2. Each type records two statements: a
            // message select with @MSG_CODE, then a write with the formatted @TEXT and @CODE
            // NT103. That is why the indexes are type * 2 and type * 2 + 1.
            var codes = new[] { "6358", "6359", "6597" };
            for (int type = 0; type < 3; type++)
            {
                // {0} in the message is filled with the table code, so "5" yields "Table 5 calls".
                Answer(Rows("MSG", "Table {0} calls"));
                CommandReceiverUtil.NotifyClients("5", type);
                Assert.Equal(codes[type], Param(type * 2, "@MSG_CODE"));
                Assert.Equal("Table 5 calls", Param(type * 2 + 1, "@TEXT"));
                Assert.Equal("NT103", Param(type * 2 + 1, "@CODE"));
            }

            // Type 3 records no statement, so the count stays at 6.
            CommandReceiverUtil.NotifyClients("5", 3);
            Assert.Equal(6, clsDBProcess.Statements.Count);
        }
    }
}
