/*
 * Account tree node shapes. The input names a node under a parent. The output adds number, nature,
 * level, edit flag and links to its parent and children. A trial balance row holds name, number
 * and balance.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;

public class InputModel : IAccountTreeModel
{
    public string Name     { get; set; }
    public Guid   ParentId { get; set; }
}

public class OutputModel : InputModel
{
    public Guid    Id       { get; set; }
    public string  Number   { get; set; }
    public AccountNature    Nature   { get; set; }
    public AccountsTreeLevel Level   { get; set; }
    /// <summary>
    /// This nullable ParentId hides the inherited Guid ParentId; code holding the object as
    /// InputModel or IAccountTreeModel reads the other property, so the two values can differ.
    /// </summary>
    public Guid?   ParentId { get; set; }
    public bool    IsEditable { get; set; }

    public OutputModel ParentAccount { get; set; }
    /// <summary>
    /// Childrens starts empty; together with ParentAccount it lets a node be walked both up and
    /// down the tree.
    /// </summary>
    public ICollection<OutputModel> Childrens { get; set; } = new List<OutputModel>();
}

public class TrialBalanceModel
{
    public string Name    { get; set; }
    public string Number  { get; set; }
    public decimal Balance { get; set; }
}
