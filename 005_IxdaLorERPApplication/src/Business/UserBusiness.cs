/*
 * Handles user administration: listing, creating, editing, soft-style deleting and loading users,
 * and self-service password and email changes for the signed-in user. The admin methods validate
 * through UserValidation, which also produces the failure response. The self-service methods act
 * only on CurrentUser's own record and skip the permission check. Each write is hashed, applied to
 * the entity, and recorded as a DTO under a sequence number, then committed with a single
 * CompleteAsync call.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Users.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.User;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.Departments;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business
{
	public class UserBusiness : Business
	{
		#region Fields

		/// <summary>
		/// This object both runs the checks and holds the failure response that callers return when
		/// a check fails.
		/// </summary>
		private readonly UserValidation _validation;
		private readonly IPasswordHasherService _passwordHasher;

		#endregion

		#region Constructors

		public UserBusiness(ApplicationParameters parameters) : base(parameters)
		{
			_validation = new UserValidation(parameters);

			_passwordHasher = parameters.PasswordHasher;
		}

		#endregion

		#region PublicMethods

		public async Task<Response<PreloadModel>> IndexAsync()
		{
			if (!await _validation.IsCorrectAsync(EnumPermission.ViewUser)) return _validation.Response;

			// The index bundles groups, departments, users that are not deleted, and the current
			// highest user number, so the client can prefill a new user's number.
			var groups = await UnitOfWork.Groups.GetAllAsync(AsGroup.KeyValuePair);

			var departments = await UnitOfWork.Departments.GetAllAsync(AsDepartment.KeyValuePair);

			var users = await UnitOfWork.Users.SearchAsync(AsUser.Model, AsUser.IgnoreDeleted);

			var maxNumber = await UnitOfWork.Users.GetMaxNumberAsync();

			return Response.Success(new PreloadModel { Groups = groups, Users = users, MaxNumber = maxNumber, Departments = departments });
		}

		public async Task<Response<int>> GetMaxNumberAsync()
		{
			if (!await _validation.IsCorrectAsync(EnumPermission.AddUser)) return _validation.Response;

			var maxNumber = await UnitOfWork.Users.GetMaxNumberAsync();

			return Response.Success(maxNumber);
		}

		public async Task<Response<OutputModel>> CreateAsync(InputModel model)
		{
			if (!await _validation.IsCorrectAsync(model, EnumPermission.AddUser)) return _validation.Response;

			var group = await UnitOfWork.Groups.FindAsync(model.GroupId, true);

			var department = await UnitOfWork.Departments.FindAsync(model.DepartmentId);

			// The department is checked before the group, so when both are missing the caller sees
			// only DepartmentNotFound.
			if (department == null) return Response.Fail(ResponseState.NotFound, Messages.DepartmentNotFound);

			if (group == null) return Response.Fail(ResponseState.NotFound, Messages.GroupNotFound);

			// The password is trimmed before hashing, which matches the trim applied in
			// ChangePasswordAsync and Verify, so surrounding spaces never form part of a password.
			var password = _passwordHasher.Hash(model.Password.Trim());

			User user = new(model.Name, model.Number, password, group, department);

			// The same hash is passed to ResetPasswordToTemporary, so the new account begins on a
			// temporary password.
			user.ResetPasswordToTemporary(password);

			user.SetEmail(model.Email);

			await UnitOfWork.Users.AddAsync(user);

			// A new user's history starts at sequence 1, and the entity is given the same value so
			// that later NextSequence calls continue from it.
			await user.ToCreatedDto().PersistAsync(user.Id, 1, CurrentUser, UnitOfWork, null);

			user.SetSequence(1);

			await UnitOfWork.CompleteAsync();

			return Response.SuccessCreate(user.ToModel());
		}

		public async Task<Response<OutputModel>> EditAsync(Guid id, InputModel model)
		{
			if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditUser)) return _validation.Response;

			var group = await UnitOfWork.Groups.FindAsync(model.GroupId, true);

			var department = await UnitOfWork.Departments.FindAsync(model.DepartmentId);

			if (department == null) return Response.Fail(ResponseState.NotFound, Messages.DepartmentNotFound);

			if (group == null) return Response.Fail(ResponseState.NotFound, Messages.GroupNotFound);

			var user = await UnitOfWork.Users.FindAsync(id, true);

			if (user == null) return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);

			// The old name is captured before Modify, so the log message and the updated DTO can
			// refer to the name the user had before the edit.
			var username = user.Name;

			// A blank or whitespace password keeps the stored hash unchanged; only a supplied
			// value is rehashed.
			var password = string.IsNullOrWhiteSpace(model.Password) ? user.Password : _passwordHasher.Hash(model.Password.Trim());

			// The user with this fixed name can change only its password. That change is recorded
			// as a UserLog entry rather than a persisted DTO, and the name, number, group,
			// department and email are not applied.
			if (user.Name == "مستخدم النظام")
			{
				user.Modify(password);

				await UnitOfWork.UserLogs.AddAsync(new UserLog(CurrentUser.Id, LogProcessType.Edit, string.Format(Messages.UpdateMessage, "مستخدم", username, user.Name)));

				await UnitOfWork.CompleteAsync();

				return Response.Success(user.ToModel(), Messages.SystemUserEdited);
			}

			user.Modify(model.Name, model.Number, password, group, department);

			user.SetEmail(model.Email);

			// The sequence comes from NextSequence, so each edit is stored as the next entry after
			// the previous create, edit or delete.
			await user.ToUpdatedDto(username).PersistAsync(user.Id, user.NextSequence(), CurrentUser, UnitOfWork, null);

			await UnitOfWork.CompleteAsync();

			return Response.SuccessEdit(user.ToModel());
		}

		public async Task<Response<PreloadModelV2>> LoadAsync(Guid id)
		{
			if (!await _validation.IsCorrectAsync(EnumPermission.EditUser)) return _validation.Response;

			var users = await UnitOfWork.Users.GetUsersAsync(id);

			return Response.Success(new PreloadModelV2 { Users = users });
		}

		public async Task<Response> DeleteAsync(Guid id)
		{
			if (!await _validation.IsCorrectAsync(EnumPermission.DeleteUser)) return _validation.Response;

			var user = await UnitOfWork.Users.FindAsync(id, true);

			if (user == null) return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);

			// The fixed-name system user and the signed-in user can never be deleted. Both cases
			// are checked before Delete is called.
			if (user.Name == "مستخدم النظام") return Response.Fail(ResponseState.BadRequest, Messages.CannotRemoveSystemUser);

			if (user.Id == CurrentUser.Id) return Response.Fail(ResponseState.BadRequest, Messages.CannotRemoveLoginUser);

			user.Delete();

			await user.ToDeletedDto().PersistAsync(user.Id, user.NextSequence(), CurrentUser, UnitOfWork, null);

			await UnitOfWork.CompleteAsync();

			return Response.SuccessDelete();
		}

		public async Task<Response> ChangePasswordAsync(ChangePasswordModel model)
		{
			// FindSelfAsync with CurrentUser.Id limits this method to the caller's own account,
			// which is why no permission check is made.
			var user = await UnitOfWork.Users.FindSelfAsync(CurrentUser.Id);

			if (user is null)
			{
				return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);
			}

			// The old password is verified against the stored hash first. A wrong old password
			// fails before the new password or the email are looked at.
			if (!_passwordHasher.Verify(user.Password, model.Password?.Trim()))
			{
				return Response.Fail(ResponseState.BadRequest, Messages.PasswordNotValid);
			}

			// The comparison uses trimmed values, so "abc" and "abc " count as a match.
			if (model.NewPassword.Trim() != model.ConfirmNewPassword.Trim())
			{
				return Response.Fail(ResponseState.BadRequest, Messages.NewPassNotConfirmed);
			}

			if (!await _validation.IsCorrectPasswordAsync(model.NewPassword))
			{
				return _validation.Response;
			}

			// An email is required only when the account has none. An email already on the account
			// is left as it is, and model.Email is ignored.
			if (string.IsNullOrWhiteSpace(user.Email))
			{
				if (!await _validation.IsCorrectEmailAsync(model.Email))
				{
					return _validation.Response;
				}

				user.SetEmail(model.Email);
			}

			// Only the trimmed new password is hashed and stored. The change is saved by
			// CompleteAsync without a persisted DTO.
			user.ChangePassword(_passwordHasher.Hash(model.NewPassword.Trim()));

			await UnitOfWork.CompleteAsync();

			return Response.Success(Messages.SuccessComplete);
		}

		public async Task<Response> SetOwnEmailAsync(string email)
		{
			var user = await UnitOfWork.Users.FindSelfAsync(CurrentUser.Id);

			if (user is null)
			{
				return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);
			}

			// The email is validated before anything is set, so an invalid address leaves the
			// account unchanged and nothing is committed.
			if (!await _validation.IsCorrectEmailAsync(email))
			{
				return _validation.Response;
			}

			user.SetEmail(email);

			await UnitOfWork.CompleteAsync();

			return Response.Success(Messages.SuccessComplete);
		}

		#endregion
	}
}
