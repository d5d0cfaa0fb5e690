/*
 * Publishes any reference-type message to a named topic asynchronously.
 */
namespace IxdaLor.ERP.Application.Contracts.Messaging
{
    public interface IMessageBrokerPublisher
    {
        Task PublishAsync<T>(string topic, T message) where T : class;
    }
}
