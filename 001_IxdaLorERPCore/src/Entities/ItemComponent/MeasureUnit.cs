/*
 * A named unit of measure, shared by the item measure units that point to it. Both constructors
 * and Modify reject a null, empty or whitespace name with an ArgumentException. The constructor
 * that takes a Guid runs that check and the creation stamp first, then sets Id. Timestamps come
 * from the local clock.
 */
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities.ItemComponent
{
    /// <summary>
    /// كيان مستقل لوحدات القياس
    /// </summary>
    public class MeasureUnit : AggregateRoot
    {
        public ICollection<ItemMeasureUnit> ItemMeasureUnits { get; private set; } = new HashSet<ItemMeasureUnit>();

        private MeasureUnit() { }

        public MeasureUnit(string name, Guid createdBy = default)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("MeasureUnit name is required.", nameof(name));

            Name = name;
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
        }

        public MeasureUnit(Guid id, string name, Guid createdBy = default)
            : this(name, createdBy)
        {
            Id = id;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string? EnglishName { get; private set; }
        public void SetEnglishName(string? englishName)
        {
            // Same rule as Item.SetEnglishName: blank input clears the value to null, and other
            // input is stored trimmed.
            EnglishName = string.IsNullOrWhiteSpace(englishName) ? null : englishName.Trim();
        }
        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public void Modify(string name, Guid updatedBy = default)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("MeasureUnit name is required.", nameof(name));

            Name = name;
            // Omitting updatedBy keeps the previous UpdatedBy, but every successful call still
            // stamps UpdatedAt.
            if (updatedBy != default)
                UpdatedBy = updatedBy;

            UpdatedAt = DateTime.Now;
        }
    }
}
