/*
 * Keeps a company's profile texts, logo path and bank account as an entity with creation, update
 * and soft-delete stamps. The constructor and Modify both reject a null or blank name and store
 * every text trimmed, while null optional texts stay null. Remove only flags the record, and after
 * it both Modify and a second Remove throw InvalidOperationException.
 */
using System;
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Core.Domains.CompanyProfiles;

public class CompanyProfile : AggregateRoot
{
    public CompanyProfile(string name, string englishName, string note, string englishNote, string logoPath, string bankAccount, System.Guid createdBy)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("Company profile name is required.", nameof(name));

        Id = System.Guid.NewGuid();
        // Trimming runs after the blank check, so "  Main Office  " is stored as "Main Office"
        // while "   " is rejected.
        Name = name.Trim();
        EnglishName = englishName?.Trim();
        Note = note?.Trim();
        EnglishNote = englishNote?.Trim();
        LogoPath = logoPath?.Trim();
        BankAccount = bankAccount?.Trim();
        CreatedBy = createdBy;
        // Timestamps here and in Modify and Remove come from the local clock via DateTime.Now.
        CreatedAt = DateTime.Now;
        IsDeleted = false;
    }

    private CompanyProfile() { }

    public System.Guid Id { get; private set; }
    public string Name { get; private set; }
    public string EnglishName { get; private set; }
    public string Note { get; private set; }
    public string EnglishNote { get; private set; }
    public string LogoPath { get; private set; }
    public string BankAccount { get; private set; }
    public bool IsDeleted { get; private set; }
    public System.Guid CreatedBy { get; private set; }
    public DateTime CreatedAt { get; private set; }
    public System.Guid? UpdatedBy { get; private set; }
    public DateTime? UpdatedAt { get; private set; }

    public void Modify(string name, string englishName, string note, string englishNote, string logoPath, string bankAccount, System.Guid updatedBy)
    {
        if (IsDeleted)
            throw new InvalidOperationException("Cannot modify a deleted company profile.");

        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("Company profile name is required.", nameof(name));

        Name = name.Trim();
        EnglishName = englishName?.Trim();
        Note = note?.Trim();
        EnglishNote = englishNote?.Trim();
        LogoPath = logoPath?.Trim();
        BankAccount = bankAccount?.Trim();
        UpdatedBy = updatedBy;
        UpdatedAt = DateTime.Now;
    }

    public void Remove(System.Guid deletedBy)
    {
        if (IsDeleted)
            throw new InvalidOperationException("Company profile is already deleted.");

        IsDeleted = true;
        // Deletion reuses UpdatedBy and UpdatedAt, overwriting the last edit stamp with who
        // removed the profile and when.
        UpdatedBy = deletedBy;
        UpdatedAt = DateTime.Now;
    }
}
