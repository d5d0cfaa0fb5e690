/*
 * A bare identifier row under an item; the constructor sets only Id and leaves ItemId unset.
 */
namespace IxdaLor.ERP.Core.Entities.ItemComponent
{
    public class ItemIdentifier
    {
        private ItemIdentifier() { }

        public Guid Id { get; private set; }
        public Guid ItemId { get; private set; }

        public ItemIdentifier(Guid id)
        {
            Id = id;
        }
    }
}
