/*
 * Builds a CompanyInfo object from the key/value rows of the Infos set and writes edits back to
 * those rows. GetInfoAsync reads every row into a dictionary, takes six fixed keys, and subscribes
 * the repository to the object's DomainChanged event. Raising that event runs Update, which copies
 * the object's properties onto the tracked rows. Nothing here saves, so a later save on the same
 * context must persist the edits.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.CompanyInfos;
using IxdaLor.ERP.Core.Entities.CompanyInfos;
using IxdaLor.ERP.Core.Models.CompanyInfos;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.CompanyInfos
{
    public class CompanyInfoRepository : Repository<CompanyInfo>, ICompanyInfoRepository
    {
        private readonly ERPDbContext _context;
        public CompanyInfoRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<CompanyInfo> GetInfoAsync()
        {
            // Each row's Id becomes the dictionary key, so duplicate Ids make ToDictionaryAsync
            // throw.
            var infoList = await _context.Infos.ToDictionaryAsync(s => s.Id, s => s.Value);
            // Each of the six keys must exist; a missing row makes the indexer throw
            // KeyNotFoundException.
            var info = new CompanyInfo(infoList["Name"],infoList["Image"], infoList["CompanyNote"], infoList["Phone"], infoList["Email"], infoList["Address"]);
            info.DomainChanged += OnDomainChaned;

            return info;
        }
        public void Update(CompanyInfo companyInfo)
        {
            // The rows are loaded and tracked by the context, so setting Value marks them
            // modified; rows with other Ids keep their values.
            foreach (var info in _context.Infos.ToList())
            {
                switch (info.Id)
                {
                    case "Name":
                        info.Value = companyInfo.Name;
                        break;
                    case "CompanyNote":
                        info.Value = companyInfo.CompanyNote;
                        break;
                    case "Phone":
                        info.Value = companyInfo.Phone;
                        break;
                    case "Email":
                        info.Value = companyInfo.Email;
                        break;
                    case "Address":
                        info.Value = companyInfo.Address;
                        break;
                    case "Image":
                        info.Value = companyInfo.Image;
                        break;
                }
            }
        }
        private void OnDomainChaned(object? sender, CompanyInfo companyInfo)
        {
            Update(companyInfo);
        }
    }
}
