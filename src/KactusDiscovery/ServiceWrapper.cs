using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: valueA is the server (host:port) and
    /// valueB the service's name on it, reached at net.tcp://valueA/valueB.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            SerializadorTiposConocidos.Aplicar(fabrica.Endpoint.Contract);
            Channel = fabrica.CreateChannel();
        }
    }
}
