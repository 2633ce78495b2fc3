/*
 * Checks that, with no registration stored, POPsManagmentServer opens neither a socket client nor
 * a SignalR manager and cannot send notifications. It also checks that ORD_SENDER, after looking
 * up a branch's product key, answers every call centre request as unknown, not connected or null.
 */
using System.Linq;
using Models;
using Models.AdapterExtend.POPs;
using POPsAPI.Common;
using POPsServiceClient.Models;
using Xunit;

namespace POPsAPI.Tests
{
    public class ManagementServerTests : DbTest
    {
        [Fact]
        public void Without_a_registration_no_connection_opens_and_nothing_is_sent()
        {
            var server = new POPsManagmentServer();

            // Init, InitAsync and SendNotify are all called in turn to show that none of them
            // opens a connection or fails.
            server.Init();
            server.InitAsync();
            server.SendNotify(default(POPsManagemntNotificationType), "x");

            Assert.Null(server.socketClient);
            Assert.Null(server.GetSignalRManager());
            Assert.False(server.CanSendNotification);
        }

        [Fact]
        public void Call_centre_orders_look_up_the_branch_and_without_a_registration_answer_unknown()
        {
            var local = new POPsAPI.Models.OrderID { SaleDate = "20261213", CheckNo = "0001" };
            // The branch lookup's answer; the product key itself is not needed for the outcome.
            Answer(Rows("PRODUCT_KEY", "KEY-1"));

            var sent = ORD_SENDER.SendToBranch("O'B", new Order(), local, null).Result;

            Assert.Equal(ORD_SENDER.SendOrderEnum.Unknown, sent.Item1);
            Assert.Null(sent.Item2);
            // The branch code is inlined with its quote doubled.
            Assert.Equal("SELECT PRODUCT_KEY FROM BRANCHES WHERE BRANCH_CODE = 'O''B'", Sql(0));
            Assert.Equal(ORD_SENDER.ConnectionEnum.NonConnected, ORD_SENDER.CheckBranchByBranchCode("B1").Result);
            Assert.Equal(ORD_SENDER.ConnectionEnum.NonConnected, ORD_SENDER.CheckBranchByProductKey("KEY-1").Result);

            // Builds a group of one status order keyed "B1", the shape GetOrdersStatusByBranch
            // takes.
            var branch = new[] { new StatusOrder { RemoteSaleDate = "20261213", RemoteCheckNo = "0001" } }.GroupBy(o => "B1").Single();
            Assert.Null(ORD_SENDER.GetOrdersStatusByBranch(branch).Result);
        }
    }
}
