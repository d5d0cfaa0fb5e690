/*
 * Wraps a channel rented from a ChannelPool, so that disposing the wrapper, usually through using,
 * hands the channel back through ChannelPool.Return.
 */
using RabbitMQ.Client;

namespace IxdaLor.ERP.Infrastructure.Messaging
{
    public readonly struct PooledChannel : IDisposable
    {
        private readonly IModel _model;
        private readonly ChannelPool _pool;

        public IModel Model => _model;

        internal PooledChannel(IModel model, ChannelPool pool)
        {
            _model = model;
            _pool = pool;
        }

        public void Dispose() => _pool.Return(Model);
    }
}
