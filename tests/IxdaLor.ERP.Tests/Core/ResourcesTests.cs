/*
 * Checks that resource lookups return their texts, and by reflection that every string key on
 * Messages and Titles has non-blank text.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Tests.Core;

public class ResourcesTests
{
    [Fact]
    public void Message_and_title_lookups_return_their_texts()
    {
        Assert.Equal("There is no account with this grouping", Messages.AccountNotFound);
        Assert.Equal("تمت العملية بنجاح", Messages.SuccessComplete);
        Assert.Equal("حفظ", Titles.Save);
        // The Pharmacy display name comes from the Titles resource.
        Assert.Equal(Titles.ActivityDomainPharmacy, ActivityDomain.Pharmacy.DisplayName());
    }

    [Fact]
    public void Every_designer_key_has_a_text()
    {
        // Reads each public static string property, and the assert message names any key left
        // blank.
        foreach (var type in new[] { typeof(Messages), typeof(Titles) })
            foreach (var property in type.GetProperties().Where(p => p.PropertyType == typeof(string)))
                Assert.False(string.IsNullOrWhiteSpace((string)property.GetValue(null)!), type.Name + "." + property.Name);
    }
}
