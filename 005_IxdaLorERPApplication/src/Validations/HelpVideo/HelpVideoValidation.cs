/*
 * Validates help-video input for create and update. Unlike most checks here, it calls the
 * inherited permission check with true as the second argument. Three required-field rules follow,
 * and then a uniqueness query over Domain, ScreenKey and FileName together. The first failing step
 * returns false, and steps of this class store the reason in the inherited Response.
 */
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.HelpVideo
{
    public class HelpVideoValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
    {
        readonly IUnitOfWork _unitOfWork = parameters.UnitOfWork;

        /// <summary>
        /// The uniqueness query receives Domain, ScreenKey and FileName, and a true answer fails
        /// with HelpVideoExists. Domain is not among the required fields, yet it is still passed to
        /// the query.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, true))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.HelpVideos.IsExistAsync(model.Domain, model.ScreenKey, model.FileName))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.HelpVideoExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Same as the create check, with the id of the edited record added to the uniqueness
        /// query.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, true))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.HelpVideos.IsExistAsync(id, model.Domain, model.ScreenKey, model.FileName))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.HelpVideoExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// All three rules run before errors are counted, so errors from several fields reach the
        /// caller together in one BadRequest response.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.ScreenKey, "ScreenKey", Titles.HelpVideoScreen);
            await Validator.IsRequired(model.Title, "Title", Titles.HelpVideoTitle);
            await Validator.IsRequired(model.FileName, "FileName", Titles.HelpVideoFileName);


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
