/*
 * Holds an account item's number, name, nature, level, order and integer parent id; OutputModel
 * extends it with a Guid Id.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountItemModels
{
    public class InputModel
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public AccountNature Type { get; set; }
        public AccountItemLevel Level { get; set; }
        public int Order { get; set; }
        public int ParentId { get; set; }
    }
}
