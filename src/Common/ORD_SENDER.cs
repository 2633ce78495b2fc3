/*
 * Sends call-centre requests to branch terminals over the shared SignalR manager and maps the
 * replies into result enums. Each public method turns a branch code into the terminal's product
 * key with a database lookup. It then sends a named command from source "Call Center" through
 * SendAndWaitForResponse and turns errors into enum values or null, so exceptions do not reach the
 * caller. SendToBranch places an order, the two Check methods ask for the terminal's version, and
 * GetOrdersStatusByBranch asks for the status of several remote orders in one request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZENMETOR.Util;
using Models;
using Models.AdapterExtend.POPs;
using Newtonsoft.Json;
using POPsMiddleEast_Certify.Helper;
using POPsServiceClient.Models;

namespace POPsAPI.Common
{
    public class ORD_SENDER
    {
        /// <summary>
        /// Terminals that reply with a version number below this are reported as VersionOld.
        /// </summary>
        public const int MIN_VERSION = 411069;
        public enum SendOrderEnum { NoItemError, Success, Unknown, NonConnected }
        public enum ConnectionEnum { Connected, NonConnected, VersionOld }
        public enum MappingEnum { NoAction, ToBeSend, Sent, DontSend, Error }
        public enum StatusEnum { Pending, InProcess, Rejected, Departured, Complated, NotFound, Arival }
        /// <summary>
        /// Returns Success with the terminal's result text, or NoItemError with "-1" when the
        /// terminal answers "-1". Cancellation or timeout gives NonConnected with an empty string.
        /// Anything else gives Unknown, with an empty string for a processing error and null for
        /// any other exception.
        /// </summary>
        static public async Task<Tuple<SendOrderEnum, string>> SendToBranch(string branchCode, Order order, Models.OrderID localID, Models.OrderID remoteID, int? timeout = null)
        {
            try
            {
                var remoteProductKey = GetProductKeyByBranch(branchCode);

                // The arguments are positional: the order, source CallCenter, a null, the remote
                // sale date and check number (both null when remoteID is null), and the local sale
                // date joined with the local check number.
                var response = await Initializer.PopsManagementServer.GetSignalRManager()
                                                    .SendAndWaitForResponse(remoteProductKey,
                                                    new POPsServiceClient.Models.Request()
                                                    {
                                                        CommandName = "place_order",
                                                        CommandData = new object[] { order, Models.Enum.SourceTypeEnum.CallCenter, null, remoteID?.SaleDate, remoteID?.CheckNo, localID.SaleDate + localID.CheckNo },
                                                        SourceAddress = "Call Center"
                                                    },
                                                    timeout);
                if (response.CommandProcessError)
                {
                    return new Tuple<SendOrderEnum, string>(SendOrderEnum.Unknown, "");
                }
                else if (response.CommandResult?.ToString() == "-1")
                {
                    return new Tuple<SendOrderEnum, string>(SendOrderEnum.NoItemError, "-1");
                }
                else
                {
                    // A reply with no process error but a null result makes this ToString throw,
                    // and the general catch turns that into Unknown with null.
                    return new Tuple<SendOrderEnum, string>(SendOrderEnum.Success, response.CommandResult.ToString());
                }
            }
            catch (OperationCanceledException)
            {
                return new Tuple<SendOrderEnum, string>(SendOrderEnum.NonConnected, "");
            }
            catch (TimeoutException)
            {
                return new Tuple<SendOrderEnum, string>(SendOrderEnum.NonConnected, "");
            }
            catch (Exception)
            {
                return new Tuple<SendOrderEnum, string>(SendOrderEnum.Unknown, null);
            }
        }

        /// <summary>
        /// Looks up the product key and hands it to CheckBranchByProductKey with the same timeout.
        /// </summary>
        static public Task<ConnectionEnum> CheckBranchByBranchCode(string branchCode, int timeout = 10)
        {
            return CheckBranchByProductKey(GetProductKeyByBranch(branchCode), timeout);
        }

        /// <summary>
        /// Returns Connected or VersionOld from the version the terminal reports. A process error,
        /// a non-integer or null reply, a missing SignalR manager or a timeout all end in the catch
        /// and give NonConnected.
        /// </summary>
        static public async Task<ConnectionEnum> CheckBranchByProductKey(string productKey, int timeout = 10)
        {
            try
            {
                var result = await Initializer.PopsManagementServer.GetSignalRManager()
                                                                        .SendAndWaitForResponse(productKey,
                                                                        new POPsServiceClient.Models.Request()
                                                                        {
                                                                            CommandName = "get_version",
                                                                            SourceAddress = "Call Center"
                                                                        },
                                                                        timeout);

                if (result.CommandProcessError)
                {
                    // Thrown only to reach the catch below, which reports NonConnected.
                    throw new Exception();
                }

                if (int.Parse(result.CommandResult.ToString()) < MIN_VERSION)
                {
                    return ConnectionEnum.VersionOld;
                }
                else
                {
                    return ConnectionEnum.Connected;
                }
            }
            catch
            {
                return ConnectionEnum.NonConnected;
            }
        }


        /// <summary>
        /// Asks one branch for the status of all its grouped orders in a single request; the group
        /// key is the branch code. Returns the deserialized pairs, or null when the manager is
        /// disconnected, the terminal is offline, the reply is an error or empty, or anything
        /// throws.
        /// </summary>
        static public async Task<List<KeyValuePair<StatusEnum?, string>>> GetOrdersStatusByBranch(System.Linq.IGrouping<string, StatusOrder> branch)
        {
            try
            {
                if (Initializer.PopsManagementServer.GetSignalRManager().Connected)
                {
                    List<KeyValuePair<StatusEnum?, string>> results = new List<KeyValuePair<StatusEnum?, string>>();

                    var productKey = GetProductKeyByBranch(branch.Key);
                    // Checks that the terminal itself is online before any request is sent.
                    bool connected = await Initializer.PopsManagementServer.GetSignalRManager().IsUserConnected(productKey);
                    if (connected)
                    {
                        // Each entry pairs an order's remote sale date with its remote check
                        // number, in the group's order.
                        var request = new List<KeyValuePair<string, string>>();
                        foreach (var so in branch)
                        {
                            request.Add(new KeyValuePair<string, string>(so.RemoteSaleDate, so.RemoteCheckNo));
                        }

                        var response = await Initializer.PopsManagementServer.GetSignalRManager()
                            .SendAndWaitForResponse(productKey,
                            new POPsServiceClient.Models.Request()
                            {
                                CommandName = "get_order_status",
                                CommandData = new object[] { request },
                                SourceAddress = "Call Center"
                            });

                        if (!response.CommandProcessError && response.CommandResult != null)
                        {
                            // The result text is JSON for a list of status and string pairs, and a
                            // status may be null.
                            results.AddRange(JsonConvert.DeserializeObject<List<KeyValuePair<StatusEnum?, string>>>(response.CommandResult.ToString()));
                        }

                        if (results.Count > 0)
                        {
                            return results;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }


        private static string GetProductKeyByBranch(string branchCode)
        {
            // A null code becomes an empty string, and each single quote is doubled as SQL string
            // literals require; the query's result is used as the product key.
            return ZENMETOR.Util.clsDBProcess.DBSelect("SELECT PRODUCT_KEY FROM BRANCHES WHERE BRANCH_CODE = '" + (branchCode ?? string.Empty).Replace("'", "''") + "'", true);
        }
    }
}
