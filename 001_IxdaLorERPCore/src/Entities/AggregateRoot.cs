/*
 * Gives derived entities a Sequence counter: NextSequence pre-increments, so from 0 it returns 1,
 * matching CreatedEventSequence.
 */
namespace IxdaLor.ERP.Core.Entities;

public abstract class AggregateRoot
{
    public const long CreatedEventSequence = 1;

    public long Sequence { get; protected set; }

    public long NextSequence() => ++Sequence;

    public void SetSequence(long value) => Sequence = value;

    protected AggregateRoot()
    {
    }
}
