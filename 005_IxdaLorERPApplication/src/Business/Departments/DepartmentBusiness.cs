/*
 * Exposes department listing, lookup, creation, editing and deletion by wrapping each call's
 * arguments in a MediatR query or command and sending it through the mediator taken from the
 * application parameters. No method awaits or changes the result. Each returns the handler
 * pipeline's task as is, so the success, failure and payload all come from the matching handler.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartment;
using IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartments;
using IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartmentsFull;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Shared;
using MediatR;

namespace IxdaLor.ERP.Application.Business.Departments
{
    public class DepartmentBusiness : Business
    {
        private readonly IMediator _mediator;

        /// <summary>
        /// Passes the same parameters to the base class and keeps only their mediator, which every
        /// method below uses.
        /// </summary>
        public DepartmentBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _mediator = parameters.Mediator;
        }

        public Task<Response<List<KeyValuePair>>> IndexAsync()
        {
            var query = new GetDepartmentsQuery();
            return _mediator.Send(query);
        }

        /// <summary>
        /// Unlike IndexAsync, which replies with key-value pairs, this returns the full output
        /// model for each department.
        /// </summary>
        public Task<Response<List<OutputModel>>> IndexFullAsync()
        {
            var query = new GetDepartmentsFullQuery();
            return _mediator.Send(query);
        }

        public Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            var command = new CreateDepartmentCommand(model);
            return _mediator.Send(command);
        }

        /// <summary>
        /// The id selects the department to change and the model carries its new values. The reply
        /// is the short key-value form, not the full output model that creation returns.
        /// </summary>
        public Task<Response<KeyValuePair>> EditAsync(Guid id, InputModel model)
        {
            var command = new UpdateDepartmentCommand(id, model);
            return _mediator.Send(command);
        }

        public Task<Response<OutputModel>> FindAsync(Guid id)
        {
            var query = new GetDepartmentQuery(id);
            return _mediator.Send(query);
        }

        public Task<Response> DeleteAsync(Guid id)
        {
            var command = new DeleteDepartmentCommand(id);
            return _mediator.Send(command);
        }
    }
}
