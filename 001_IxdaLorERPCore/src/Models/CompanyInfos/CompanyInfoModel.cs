/*
 * CompanyInfo holds company details that change only through the constructor or Modify. Modify
 * raises DomainChanged with itself as both sender and argument. Model is a plain mutable copy of
 * the same six fields.
 */
using System;

namespace IxdaLor.ERP.Core.Models.CompanyInfos;

public class CompanyInfo
{
    /// <summary>
    /// Starts with a no-op handler, so the Invoke in Modify does not meet null even with no outside
    /// subscribers.
    /// </summary>
    public event EventHandler<CompanyInfo> DomainChanged = (sender, info) => { };

    /// <summary>
    /// The constructor sets the fields without raising DomainChanged.
    /// </summary>
    public CompanyInfo(string name, string image, string companyNote, string phone, string email, string address)
    {
        Name = name;
        CompanyNote = companyNote;
        Phone = phone;
        Email = email;
        Image = image;
        Address = address;
    }

    public string Name        { get; private set; }
    public string CompanyNote { get; private set; }
    public string Phone       { get; private set; }
    public string Email       { get; private set; }
    public string Image       { get; private set; }
    public string Address     { get; private set; }

    /// <summary>
    /// Parameters come in the order name, image, note, phone, email, address, which differs from
    /// the property order; callers must pass image second.
    /// </summary>
    public void Modify(string name, string image, string companyNote, string phone, string email, string address)
    {
        Name = name;
        CompanyNote = companyNote;
        Phone = phone;
        Email = email;
        Image = image;
        Address = address;
        // Raised after all six fields are set, so handlers see the complete new state; it fires
        // even when nothing changed.
        DomainChanged.Invoke(this, this);
    }
}

public class Model
{
    public string Name        { get; set; }
    public string CompanyNote { get; set; }
    public string Phone       { get; set; }
    public string Email       { get; set; }
    public string Image       { get; set; }
    public string Address     { get; set; }
}
