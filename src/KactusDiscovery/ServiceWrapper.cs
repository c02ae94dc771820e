using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the application server: server is its host name or address,
    /// port its TCP port. The contract requires sessions, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String server, String port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
