namespace IxdaLor.ERP.Web.Contracts.Reference;

/// <summary>
/// التاريخ: 25/04/2026 — التصنيفات متعددة المستويات.
/// الخطر المتوقع: Children يُحمَّل lazy (Loaded). Level يبدأ 0 (جذري).
/// </summary>
public sealed class CategoryNode
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public Guid? ParentId { get; set; }
    public int Level { get; set; }
    public bool Loaded { get; set; }
    public bool Expanded { get; set; }
    /// <summary>
    /// Only meaningful when Loaded is true; an empty list with Loaded false means not fetched yet.
    /// </summary>
    public List<CategoryNode> Children { get; set; } = new();

    /// <summary>
    /// Levels 0 to 3 allow four tiers; a node at Level 3 is a leaf and cannot hold children.
    /// </summary>
    public bool CanHaveChildren => Level < 3; // 4 مستويات: 0..3
}
