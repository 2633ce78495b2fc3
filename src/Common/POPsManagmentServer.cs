/*
 * Holds this program's connections to the management server: a socket client and a SignalR client
 * identified by the registered product key. Init creates both only for Pos or
 * OrderMonitorForClinet registrations. GetSignalRManager reconnects on demand under a lock, and
 * SendNotify publishes notification requests once a branch check has allowed it.
 */
using Newtonsoft.Json;
using POPsMiddleEast_Certify;
using POPsMiddleEast_Certify.Helper;
using POPsServiceClient;
using POPsServiceClient.Models;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace POPsAPI.Common
{
    public class POPsManagmentServer
    {
        /// <summary>
        /// Null until connected, and reset to null whenever connecting fails.
        /// </summary>
        SignalRManager signalRClient;
        readonly object signalRLock = new object();
        public SocketManager socketClient;
        /// <summary>
        /// Set true by a successful branch check during connection, and reset to false when
        /// connecting fails.
        /// </summary>
        public bool CanSendNotification = false;
        public SignalRManager GetSignalRManager()
        {
            // Blocks the calling thread until reconnection ends, one caller at a time; the result
            // is null when connecting failed.
            lock (signalRLock)
            {
                if (signalRClient == null || signalRClient.Connected == false)
                    InitallizeSignalR().Wait();
                return signalRClient;
            }
        }
        /// <summary>
        /// Runs Init on a thread-pool thread; as an async void method, its caller cannot await it
        /// or observe its exceptions.
        /// </summary>
        public async void InitAsync()
        {
            await Task.Run(() => Init());
        }
        public void Init()
        {
            RegInfo regInfo = ActiviationHelper.GetInfo();


            // Nothing is created without a registration that has a non-blank product key.
            if (regInfo != null && string.IsNullOrWhiteSpace(regInfo.Product_Key) == false)
            {
                if (regInfo.Type == KeyStatus.OrderMonitorForClinet || regInfo.Type == KeyStatus.Pos)
                {

                    if (socketClient == null)
                        InitallizeSocket();

                    // Starts the SignalR connection without waiting for it, so Init can return
                    // before the client is connected.
                    if (signalRClient == null)
                        InitallizeSignalR();
                }
            }
        }

        private void InitallizeSocket()
        {
            try
            {
                // Any exception from the constructor is swallowed, which leaves socketClient null.
                socketClient = new SocketManager(TimeSpan.FromSeconds(5), null);
            }
            catch
            { }
        }
        private async Task InitallizeSignalR()
        {
            try
            {
                var regInfo = ActiviationHelper.GetInfo();
                IPEndPoint ipEndPoint = REST_Helper.GetSignalREndPoint();
                // The SignalR identity is the product key followed by "_popsclient".
                signalRClient = new SignalRManager(ipEndPoint, regInfo.Product_Key + "_popsclient"
                    , 30
                    , null);
                await Initializer.PopsManagementServer.signalRClient.Connect().ConfigureAwait(false);

                var request = new POPsAuthService.Models.POPsData() { productKey = regInfo.Product_Key };
                var branchExists = REST_Helper.IsbBranchExists(request);
                // A failed branch check leaves CanSendNotification at its earlier value.
                if (branchExists.Pass)
                {
                    CanSendNotification = branchExists.Pass;
                }
            }
            catch
            {
                // Any failure, including one in the branch check, drops the client so that the
                // next GetSignalRManager call tries again.
                signalRClient = null;
                CanSendNotification= false;
            }
        }
        /// <summary>
        /// Publishes a request named "notify_" plus the enum name, so a type Foo becomes
        /// "notify_Foo", carrying the parameters and the product key. Getting the manager may block
        /// while it reconnects. Nothing is sent without a manager or while CanSendNotification is
        /// false, and publish errors are ignored.
        /// </summary>
        public async void SendNotify(POPsManagemntNotificationType notifyType, object parameters)
        {
            var value = GetSignalRManager();
            if (value != null)
            {
                if (CanSendNotification == false)
                    return;
                try
                {
                    var regInfo = ActiviationHelper.GetInfo();
                    await value.PublishNotification(new Request($"notify_{notifyType.ToString()}", new object[] { parameters }, regInfo.Product_Key));
                }
                catch
                { }
            }
        }
    }
}
