/*
 * Maps a Department domain object into its created, updated and deleted payloads, renaming Id to
 * DepartmentId.
 */
using IxdaLor.ERP.Core.Domains.Departments;

namespace IxdaLor.ERP.Application.Dtos.Send.Departments.V1
{
    public static class DepartmentDtoExtensions
    {
        public static DepartmentCreatedDto ToCreatedDto(this Department d)
          => new()
          {
              DepartmentId = d.Id,
              Name = d.Name,
              Number = d.Number,
              Level = d.Level,
              IsMain = d.IsMain
          };

        /// <summary>
        /// oldName is nullable but has no default, so callers pass it explicitly. Passing null
        /// leaves the old-name slot of the edit sentence empty.
        /// </summary>
        public static DepartmentUpdatedDto ToUpdatedDto(this Department d, string? oldName)
            => new()
            {
                DepartmentId = d.Id,
                Name = d.Name,
                OldName = oldName,
                Number = d.Number,
                Level = d.Level,
                IsMain = d.IsMain
            };

        public static DepartmentDeletedDto ToDeletedDto(this Department d)
            => new()
            {
                DepartmentId = d.Id,
                Name = d.Name
            };
    }
}
