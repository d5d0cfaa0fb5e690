/*
 * Describes a numbered claims menu for one date and an hour range, with a total value and a set of
 * detail lines. The header fields and the line collection are changed through separate Modify
 * overloads.
 */
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;

namespace IxdaLor.ERP.Core.Entities.ClaimsMenus;

public class ClaimsMenu
{
    private ClaimsMenu() { }

    public Guid Id { get;  private set; }
    public int Number { get; private set; }
    public DateTime Date { get; private set; }
    public TimeSpan FromHour { get; private set; }
    public TimeSpan ToHour { get; private set; }
    public decimal Value { get; private set; }

    public ICollection<ClaimsMenuDetail> ClaimsMenuDetails { get; private set; } = new HashSet<ClaimsMenuDetail>();


    public ClaimsMenu(int number, DateTime date, TimeSpan fromHour, TimeSpan toHour, decimal value)
    {
       
        Number = number;
        Date = date;
        FromHour = fromHour;
        ToHour = toHour;
        Value = value;
    }

    /// <summary>
    /// Number is kept. Value is stored as given and is not derived from the detail lines.
    /// </summary>
    public void Modify(DateTime date, TimeSpan fromHour, TimeSpan toHour, decimal value)
    {
       
        Date = date;
        FromHour = fromHour;
        ToHour = toHour;
        Value = value;
     
    }

    public void Modify(ICollection<ClaimsMenuDetail> claimsMenuDetails) 
    {
        // Replaces the collection reference instead of merging, so lines missing from the new
        // collection can no longer be reached from this menu.
        ClaimsMenuDetails = claimsMenuDetails;
        
    }
}
