/*
 * Shapes Inventory entities into a full output model, a small sales model and an id-name pair, and
 * provides filters on the soft-delete flag. Each shape is an expression tree, with a To... helper
 * that compiles it and invokes it on one loaded inventory.
 */
using IxdaLor.ERP.Core.Entities;
using System;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.Inventorys;

namespace IxdaLor.ERP.Core.Extensions.GeneralExtentions
{
    public static class AsInventory
    {
        public static Expression<Func<Inventory, OutputModel>>
         Model
        {
            get
            {
                return i => new OutputModel()
                {
                    Id = i.Id,
                    Name = i.Name,
                    Area = i.Area,
                    PlaseId = i.PlaseId,
                    StartDate = i.StartDate,
                    RentValue = i.RentValue,
                    IsDeleted = i.IsDeleted,
                    IsDefault = i.IsDefault,
                    DepartmentName=i.Department == null ? null : i.Department.Name,
                    DepartmentId=i.DepartmentId??Guid.Empty,
            };
            }

        }

        public static OutputModel ToModel(this Inventory inventory)
        {
            return Model.Compile().Invoke(inventory);
        }

        public static Expression<Func<Inventory, KeyValuePair>>
        KeyValuePair
        {
            get
            {
                return g => new KeyValuePair
                {
                    Key = g.Id,
                    Value = g.Name
                };
            }
        }
        public static KeyValuePair ToKeyValuePair(this Inventory inventory)
        {
            return KeyValuePair.Compile().Invoke(inventory);
        }

        public static Expression<Func<Inventory, InvSalesModel>>
         SaleModelFunc
        {
            get
            {
                // Carries only Id, Name and IsDefault, a smaller shape than Model.
                return i => new InvSalesModel()
                {
                    Id = i.Id,
                    Name = i.Name,
                    IsDefault = i.IsDefault
                };
            }

        }
        /// <summary>
        /// Compiles SaleModelFunc on each call before invoking it on the given inventory.
        /// </summary>
        public static InvSalesModel ToSaleModel(this Inventory inventory)
        {
            return SaleModelFunc.Compile().Invoke(inventory);
        }

        public static Expression<Func<Inventory, bool>> IgnoreDeleted
        {
            get
            {
                // Complement of OnlyDeleted, so every inventory passes exactly one of the two
                // filters.
                return c => !c.IsDeleted;
            }
        }
        public static Expression<Func<Inventory, bool>> OnlyDeleted
        {
            get
            {
                return c => c.IsDeleted;
            }
        }
    }

}
