/*
 * Maps Bank entities to output models and key/value pairs, and supplies a filter that leaves out
 * soft-deleted banks. Each mapping is an expression tree, which a LINQ query can take as a
 * projection. Each mapping also has an extension method that compiles that same expression and
 * runs it on one bank in memory. The plural methods apply the single-bank method to every bank in
 * a sequence.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;

public static class AsBank
{
    public static Expression<Func<Bank, OutputModel>> Model
    {
        get
        {
            return (b) => new OutputModel
            {
                Id = b.Id,
                Name = b.Name
            };
        }
    }

    public static OutputModel ToModel(this Bank bank)
    {
        // The expression is compiled again on every call, so mapping a sequence compiles once per
        // bank.
        return Model.Compile()(bank);
    }

    public static ICollection<OutputModel> ToModels(this IEnumerable<Bank> banks)
    {
        return banks.Select(b => b.ToModel()).ToList();
    }

    public static Expression<Func<Bank, KeyValuePair>> KeyValuePair
    {
        get
        {
            return (b) => new KeyValuePair
            {
                Key = b.Id,
                Value = b.Name
            };
        }
    }

    public static KeyValuePair ToKeyValuePair(this Bank bank)
    {
        return KeyValuePair.Compile()(bank);
    }

    public static ICollection<KeyValuePair> ToKeyValuePairs(this IEnumerable<Bank> banks)
    {
        return banks.Select(b => b.ToKeyValuePair()).ToList();
    }

    public static Expression<Func<Bank, bool>> IgnoreDeleted
    {
        get
        {
            return b => !b.IsDeleted;
        }
    }
}
