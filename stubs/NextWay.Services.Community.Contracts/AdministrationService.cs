// Stand-in for the client of the Community Administration service, another system's server that is not here:
// SendSystemNotification writes the notification to standard output instead of sending it.
namespace NextWay.Services.Community.Contracts.Administration
{
    using System;
    using Fenlalio.CommonLibrary.SOA;

    public class SendSystemNotificationRequestMessage
    {
        public SendSystemNotificationRequestMessage(RequestMessageInfo requestInfo)
        {
            RequestInfo = requestInfo;
        }

        public RequestMessageInfo RequestInfo { get; private set; }

        public string MessageSubject { get; set; }

        public string MessageBody { get; set; }
    }

    public class AdministrationServiceClient : IDisposable
    {
        public void SendSystemNotification(SendSystemNotificationRequestMessage request)
        {
            Console.WriteLine("System notification from " + request.RequestInfo.ApplicationName + ": " + request.MessageSubject);
            Console.WriteLine(request.MessageBody);
        }

        public void Dispose()
        {
        }
    }
}
