/*
 * Reads and updates the one company profile returned by UnitOfWork.CompanyInfo: LoadAsync copies
 * its name, image, address, email, note and phone into a Model, and SaveAsync writes a Model's
 * values back onto that same record and commits the unit of work.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IBusiness.CompanyInfo;
using IxdaLor.ERP.Core.Models.CompanyInfos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.CompanyInfos
{
    public class CompanyInfoBusiness : Business, ICompanyInfoBusiness
    {
        public CompanyInfoBusiness(ApplicationParameters parameters) : base(parameters) { }

        //---------------

        public async Task<Response<Model>> LoadAsync()
        {
            var co_info = await UnitOfWork.CompanyInfo.GetInfoAsync();

            var output_model = new Model()
            {
                Name=co_info.Name,
                Image=co_info.Image,
                Address=co_info.Address,
                Email=co_info.Email,
                CompanyNote=co_info.CompanyNote,
                Phone=co_info.Phone
            };

            return Response.Success(output_model);
        }

        //---------------

        public async Task<Response<Model>> SaveAsync(Model model)
        {
            var co_info = await UnitOfWork.CompanyInfo.GetInfoAsync();

            // The loaded record is modified in place, not replaced, and CompleteAsync below
            // persists it; the response echoes the incoming model rather than a reloaded copy.
            co_info.Modify(model.Name, model.Image,model.CompanyNote,model.Phone,model.Email, model.Address);

            await UnitOfWork.CompleteAsync();

            return Response.SuccessEdit(model);
        }

        //---------------
    }
}
