/*
 * Publisher that accepts any topic and message and completes at once, without sending or checking
 * anything.
 */
using IxdaLor.ERP.Application.Contracts.Messaging;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Messaging
{
    /// <summary>
    /// No-operation implementation of IMessageBrokerPublisher.
    /// </summary>
    public sealed class NoOpMessageBrokerPublisher : IMessageBrokerPublisher
    {
        public Task PublishAsync<T>(string topic, T message) where T : class
            => Task.CompletedTask;
    }
}
