/*
 * Fast menu item input: the menu Guid plus an item list that starts empty.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.FastMenuItems
{
    public class InputModel
    {
        public Guid FastMenuId { get; set; }
        public List<KeyValuePair> Items { get; set; } = new List<KeyValuePair>();
    }
}
