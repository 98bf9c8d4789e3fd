namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Creates the session channel for contract T at net.tcp://{server}:{port}/{name of T},
    /// over net.tcp with no security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", server, port, typeof(T).Name)));
            Channel = factory.CreateChannel();
        }

        /// <summary>The channel that every call of KNmRemmd goes through.</summary>
        public T Channel { get; private set; }
    }
}
