using Microsoft.Extensions.Logging;
using RabbitMQ.Client;
using System.Threading.Channels;

namespace IxdaLor.ERP.Infrastructure.Messaging;

/// <summary>
/// Pool of publisher channels.  A RabbitMQ channel is NOT thread-safe; a single shared channel under 
/// high publish concurrency introduces per-publish synchronisation overhead.  This pool allocates
/// N channels (the given pool size) and hands one out per caller.
/// 
/// All pooled channels share one TCP connection — RabbitMQ multiplexes them at Framing level.
/// </summary>
public sealed class ChannelPool : IDisposable
{
    private readonly IConnection _connection;
    private readonly Channel<IModel> _pool;
    private readonly int _poolSize;
    private readonly ILogger<ChannelPool> _logger;
    /// <summary>
    /// Read and written only through Interlocked, so Return and Dispose see the same state across
    /// threads.
    /// </summary>
    private int _disposed;            // Interlocked: 0 = alive, 1 = disposed

    public ChannelPool(IConnection connection, int poolSize, ILogger<ChannelPool> logger)
    {
        _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        // A size of zero would create a pool from which RentAsync could never take a channel.
        if (poolSize <= 0) throw new ArgumentOutOfRangeException(nameof(poolSize));
        _poolSize = poolSize;
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));

        // The capacity equals the number of channels created below, so TryWrite never fails during
        // warm-up.
        _pool = Channel.CreateBounded<IModel>(poolSize);

        // Pre-warm pool
        for (int i = 0; i < poolSize; i++)
            _pool.Writer.TryWrite(CreateConfirmedChannel());
    }

    /// <summary>
    /// Publisher confirms are turned on for every channel, so every channel handed out supports
    /// confirms.
    /// </summary>
    private IModel CreateConfirmedChannel()
    {
        var ch = _connection.CreateModel();
        ch.ConfirmSelect();
        return ch;
    }

    public async ValueTask<PooledChannel> RentAsync(CancellationToken ct = default)
    {
        // Waits until a channel is returned when all of them are rented out. The wait can be
        // cancelled through ct.
        IModel channel = await _pool.Reader.ReadAsync(ct);
        // A channel that closed while it sat in the pool is swapped for a new one, so a caller
        // never gets a closed channel.
        if (!channel.IsOpen)
        {
            channel.Dispose();
            channel = CreateConfirmedChannel();   // recreate broken channel
        }
        return new PooledChannel(channel, this);
    }

    internal void Return(IModel model)
    {
        // Channels returned after Dispose are closed at once and not put back into the completed
        // pool.
        if (Interlocked.CompareExchange(ref _disposed, 0, 0) == 1)   // already disposed
        {
            model.Dispose();
            return;
        }
        if (!model.IsOpen) { model.Dispose(); model = CreateConfirmedChannel(); }
        // TryWrite fails once the writer is completed, and the channel is then disposed so it does
        // not leak.
        if (!_pool.Writer.TryWrite(model)) model.Dispose();           // pool is full or completed
    }

    public void Dispose()
    {
        // Exchange lets only the first call do the work, so calling Dispose twice is harmless.
        if (Interlocked.Exchange(ref _disposed, 1) == 1) return;   // already disposed
        // Completing the writer first makes later Return calls fail to write, so the drain loop
        // below empties the pool.
        _pool.Writer.Complete();
        while (_pool.Reader.TryRead(out var ch)) ch.Dispose();
    }
}
