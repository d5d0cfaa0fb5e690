/*
 * Publishes messages to RabbitMQ. The topic is split into an exchange and a routing key, and a
 * channel is rented for the call. A durable topic exchange is declared, the body is sent as a
 * persistent JSON message, and the call then waits for the broker to confirm it.
 */
using Microsoft.Extensions.Logging;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using IxdaLor.ERP.Application.Contracts.Messaging;
using System;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Events;


namespace IxdaLor.ERP.Infrastructure.Messaging
{
    public class RabbitMQPublisher : IMessageBrokerPublisher
    {
        private readonly ChannelPool _channelPool;
        private readonly ILogger<RabbitMQPublisher> _logger;

        public RabbitMQPublisher(ChannelPool channelPool, ILogger<RabbitMQPublisher> logger)
        {
            _channelPool = channelPool;
            _logger = logger;
        }

        public async Task PublishAsync<T>(string topic, T message) where T : class
        {
            var (exchangeName, routingKey) = TopicParser.ParseTopic(topic);

            // The using returns the channel to the pool when the method ends, including when the
            // publish or the confirm wait throws.
            using var pooled = await _channelPool.RentAsync();     
            var channel = pooled.Model;
            // Declare exchange (idempotent — no-op if already exists with same settings)
            channel.ExchangeDeclare(
                exchange: exchangeName,
                type: ExchangeType.Topic,
                durable: true,
                autoDelete: false);

            // A string message is sent as it is; a message of any other type is serialized to
            // JSON.
            var payload = message as string ?? JsonSerializer.Serialize(message, JsonSerializerOptionsProvider.Default);

            var body = Encoding.UTF8.GetBytes(payload);


            var props = channel.CreateBasicProperties();
            props.Persistent = true;
            props.ContentType = "application/json";
            props.Timestamp = new AmqpTimestamp(DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            channel.BasicPublish(
                exchange: exchangeName,
                routingKey: routingKey,
                basicProperties: props,
                body: body);

            // Blocks for up to five seconds waiting for the broker to acknowledge, and throws if
            // the message is not confirmed in that time.
            channel.WaitForConfirmsOrDie(TimeSpan.FromSeconds(5));

            _logger.LogInformation(
                "Published to exchange={Exchange}, routingKey={RK}",
                exchangeName, routingKey);
        }
    }

}
