using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server. valueA is the server's host and
    /// port (e.g. "localhost:8523"), valueB the service's name (e.g. "KNmShodo").
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            // net.tcp carries the session the contract requires; Windows security does not exist
            // under Mono.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + valueA + "/" + valueB);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
