using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel of contract T to net.tcp://{serverAddress}/{serviceName},
    /// serverAddress being the server's host:port and serviceName the service's name. Nothing is
    /// opened here: the channel opens on its first call.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string serverAddress, string serviceName)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + serverAddress + "/" + serviceName));
            Channel = factory.CreateChannel();
        }
    }
}
