using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel of contract T to net.tcp://{valueA}/{valueB}, valueA being the
    /// server's host:port and valueB the service's name. Nothing is opened here: the channel opens
    /// on its first call.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
