/*
 * Connection and pooling settings for the message broker. The defaults point at a local broker on
 * port 5672 with a pool of five channels.
 */
namespace IxdaLor.ERP.Infrastructure.Messaging
{
    public class MessageBrokerOptions
    {
        public bool Enabled { get; set; } = true;
        public string HostName { get; set; } = "localhost";
        public int Port { get; set; } = 5672;
        public string UserName { get; set; } = "guest";
        public string Password { get; set; } = "guest";
        public string VirtualHost { get; set; } = "/";
        public int ChannelPoolSize { get; set; } = 5;

    }

}
