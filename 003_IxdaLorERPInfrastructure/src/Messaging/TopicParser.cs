/*
 * Splits a topic at its last dot, so 'erp.sales.order.created' gives exchange 'erp.sales.order'
 * and routing key 'created'.
 */
using System;

namespace IxdaLor.ERP.Infrastructure.Messaging
{
    public static class TopicParser
    {

        public static (string ExchangeName, string RoutingKey) ParseTopic(string topicName)
        {
            if (string.IsNullOrWhiteSpace(topicName))
                throw new ArgumentException("Topic name cannot be null or empty.", nameof(topicName));

            var lastDot = topicName.LastIndexOf('.');
            // -1 (no dot) and 0 (a leading dot, as in '.x') are both rejected here. A trailing
            // dot, as in 'abc.', passes this check but fails the empty check below.
            if (lastDot <= 0)
                throw new ArgumentException(
                    $"Invalid topic format: '{topicName}'. Expected 'prefix.entity.action'.");

            var exchangeName = topicName[..lastDot];
            var routingKey   = topicName[(lastDot + 1)..];

            if (string.IsNullOrWhiteSpace(exchangeName) || string.IsNullOrWhiteSpace(routingKey))
                throw new ArgumentException(
                    $"Invalid topic format: '{topicName}'. Exchange and routing key must not be empty.");

            return (exchangeName, routingKey);
        }
    }
}
