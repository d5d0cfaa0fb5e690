/*
 * Maps CompanyProfile entities to output models, copying id, name and English name, note and
 * English note, logo path and bank account. It also supplies a filter that leaves out soft-deleted
 * profiles. ToModel compiles the mapping expression on each call and applies it to one profile.
 */
using IxdaLor.ERP.Core.Domains.CompanyProfiles;
using IxdaLor.ERP.Core.Models.CompanyProfiles;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;

public static class AsCompanyProfile
{
    public static Expression<Func<CompanyProfile, OutputModel>> Model
    {
        get
        {
            return (c) => new OutputModel
            {
                Id = c.Id,
                Name = c.Name,
                EnglishName = c.EnglishName,
                Note = c.Note,
                EnglishNote = c.EnglishNote,
                LogoPath = c.LogoPath,
                BankAccount = c.BankAccount
            };
        }
    }

    public static OutputModel ToModel(this CompanyProfile profile)
    {
        return Model.Compile()(profile);
    }

    public static Expression<Func<CompanyProfile, bool>> IgnoreDeleted
    {
        get { return c => !c.IsDeleted; }
    }
}
