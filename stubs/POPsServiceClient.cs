// Plain stand-in for the maker's client of the management server, which relays commands between
// branches and can't be had here: it never connects, and each call fails saying so.
using System;
using System.Net;
using System.Threading.Tasks;
using POPsServiceClient.Models;

namespace POPsServiceClient
{
    public interface ICommandReceiver
    {
        T GetOptionalCommandData<T>(object[] commandData, int index, bool useJsonDeseriallizer = false);
    }

    public class SignalRManager
    {
        public SignalRManager(IPEndPoint endPoint, string clientName, int timeoutSeconds, ICommandReceiver receiver)
        {
        }

        public bool Connected { get { return false; } }

        private static Exception Unavailable()
        {
            return new InvalidOperationException("The management server can't be reached from here.");
        }

        public Task Connect() { throw Unavailable(); }

        public Task PublishNotification(Request request) { throw Unavailable(); }

        public Task<Response> SendAndWaitForResponse(string productKey, Request request, int? timeout = null) { throw Unavailable(); }

        public Task<bool> IsUserConnected(string productKey) { throw Unavailable(); }
    }

    public class SocketManager
    {
        public SocketManager(TimeSpan timeout, ICommandReceiver receiver)
        {
        }
    }
}

namespace POPsServiceClient.Models
{
    public class Request
    {
        public Request()
        {
        }

        public Request(string commandName, object[] commandData, string sourceAddress)
        {
            CommandName = commandName;
            CommandData = commandData;
            SourceAddress = sourceAddress;
        }

        public string CommandName { get; set; }
        public object[] CommandData { get; set; }
        public string SourceAddress { get; set; }
    }

    public class Response
    {
        public bool CommandProcessError { get; set; }
        public object CommandResult { get; set; }
    }

    public enum POPsManagemntNotificationType
    {
    }
}
