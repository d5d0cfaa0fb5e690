/*
 * Models a named place of a given PlaceType, arranged in a tree through an optional parent. It
 * also exposes the suppliers, marketers and markets that refer to it. The constructors and Modify
 * overloads assign values without validation. A parent can be set either as an object or, through
 * one Modify overload, only by its id.
 */
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Models.Enums.Place;

namespace IxdaLor.ERP.Core.Entities.Places;

public class Place : AggregateRoot
{
    public Guid Id { get; private set; }
    public string Name { get; private set; } = default!;
    public PlaceType PlaceType { get; private set; }
    /// <summary>
    /// ParentId is null for a root place; the constructors without a parent leave it null.
    /// </summary>
    public Guid? ParentId { get; private set; }
    public Place Parent { get; private set; } = default!;
    public ICollection<Place> Childrens { get; private set; }
        = new HashSet<Place>();
    public ICollection<Supplier> Suppliers { get; private set; }
         = new HashSet<Supplier>();
    /// <summary>
    /// MarketerStreets and MarketingAreas are two separate Marketer collections, mapping two
    /// distinct relationships to the same place.
    /// </summary>
    public ICollection<Marketer> MarketerStreets { get; private set; }
         = new HashSet<Marketer>();
    public ICollection<Marketer> MarketingAreas { get; private set; }
         = new HashSet<Marketer>();
    public ICollection<Market> MarketStreets { get; private set; }
         = new HashSet<Market>();


    private Place() { }
    public Place(string name, PlaceType placeType, Place parent)
    {
        Name = name;
        PlaceType = placeType;
        Parent = parent;
    }
    public Place(Guid id, string name, PlaceType placeType, Place parent)
    {
        Id = id;
        Name = name;
        PlaceType = placeType;
        Parent = parent;
    }
    public Place(string name, PlaceType placeType)
    {
        Name = name;
        PlaceType = placeType;
    }
    /// <summary>
    /// This overload sets only ParentId and does not touch Parent, so in memory Parent may disagree
    /// with ParentId.
    /// </summary>
    public void Modify(string name, Guid parentId)
    {
        Name = name;
        ParentId = parentId;
    }

    /// <summary>
    /// This overload sets only the Parent navigation; ParentId is not updated here.
    /// </summary>
    public void Modify(string name, Place parent)
    {
        Name = name;
        Parent = parent;
    }

    public void Modify(string name)
    {
        Name = name;
    }
}
