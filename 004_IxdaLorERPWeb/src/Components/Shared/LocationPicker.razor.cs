/*
 * Renders four cascading MudSelect dropdowns for country, city, location and street, each filled
 * from the children of the tier above through IPlacesApi. On first load it pre-selects each tier
 * from the Initial* parameters or a default, and it stops at the first tier that yields no
 * selection. Changing a tier resets every tier below it and clears the street through
 * SetStreetAsync before reloading the next tier's options. Only the street leaves the component as
 * a value, through the two-way StreetId binding. LocationsChanged receives the current location
 * list when the country or city changes and during initial load once a country is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Services.Reference;

namespace IxdaLor.ERP.Web.Components.Shared;

/// <summary>
/// Cascading country &gt; city &gt; location &gt; street lookup. The dropdowns read the seeded
/// <c>Places</c> tree through <see cref="IPlacesApi"/>; street is a real, nullable form
/// value (<see cref="StreetId"/>). Locations with no children (a trimmed sample tree) end
/// the chain: a single country-&gt;city-&gt;location path still fills Country/City/Location
/// and the street list is empty. Callers needing more than a street can listen for
/// <see cref="LocationsChanged"/>, which fires whenever the location list changes.
/// </summary>
public class LocationPicker : ComponentBase
{
    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private IPlacesApi Api { get; set; } = default!;

    [Parameter]
    public bool Required { get; set; } = true;

    /// <summary>
    /// Two-way bound with StreetIdChanged; the component writes it itself in SetStreetAsync and at
    /// the end of initialization, then raises StreetIdChanged so the parent's copy matches.
    /// </summary>
    [Parameter]
    public Guid? StreetId { get; set; }

    [Parameter]
    public EventCallback<Guid?> StreetIdChanged { get; set; }

    /// <summary>
    /// The three Initial* values are read only in OnInitializedAsync, so later changes to them do
    /// not reload any list.
    /// </summary>
    [Parameter]
    public Guid? InitialCountryId { get; set; }

    [Parameter]
    public Guid? InitialCityId { get; set; }

    [Parameter]
    public Guid? InitialLocationId { get; set; }

    [Parameter]
    public EventCallback<List<KeyValueOption>> LocationsChanged { get; set; }

    /// <summary>
    /// Option lists per tier; each is replaced or cleared when the tier above changes, and an empty
    /// list renders a select with no items.
    /// </summary>
    private List<KeyValueOption> _countries = new();
    private List<KeyValueOption> _cities = new();
    private List<KeyValueOption> _locations = new();
    private List<KeyValueOption> _streets = new();

    /// <summary>
    /// Selections for the upper three tiers only, since the street selection lives in StreetId; a
    /// null here disables the next dropdown.
    /// </summary>
    private Guid? _countryId;
    private Guid? _cityId;
    private Guid? _locationId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 3);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            // Each select is disabled until the tier above has a value, while the country select
            // is never disabled.
            RenderSelect(grid, 10, "الدولة", _countryId, OnCountryChangedAsync, false, "اختر الدولة", _countries);
            RenderSelect(grid, 20, "المدينة", _cityId, OnCityChangedAsync, _countryId is null, "اختر المدينة", _cities);
            RenderSelect(grid, 30, "المنطقة / الموقع", _locationId, OnLocationChangedAsync, _cityId is null, "اختر المنطقة", _locations);
            RenderSelect(grid, 40, "الشارع", StreetId, OnStreetChangedAsync, _locationId is null, "اختر الشارع", _streets);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence numbers sequence through sequence+3, so callers step by 10 to keep frames
    /// distinct; nested fragments restart at 0 because each fragment has its own sequence scope.
    /// </summary>
    private void RenderSelect(
        RenderTreeBuilder builder,
        int sequence,
        string label,
        Guid? value,
        Func<Guid?, Task> onChanged,
        bool disabled,
        string placeholder,
        List<KeyValueOption> options)
    {
        builder.OpenComponent<MudItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "xs", 12);
        builder.AddComponentParameter(sequence + 2, "sm", 6);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<FormField>(0);
            item.AddComponentParameter(1, "Label", label);
            item.AddComponentParameter(2, "Required", Required);
            item.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<MudSelect<Guid?>>(0);
                field.AddComponentParameter(1, "Value", value);
                // Creating the callback against this component makes Blazor re-render it after the
                // handler's task completes, which shows the reloaded lists.
                field.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, onChanged));
                field.AddComponentParameter(3, "Disabled", disabled);
                field.AddComponentParameter(4, "Variant", Variant.Outlined);
                field.AddComponentParameter(5, "Margin", Margin.Dense);
                field.AddComponentParameter(6, "Dense", true);
                field.AddComponentParameter(7, "Placeholder", placeholder);
                field.AddAttribute(8, "ChildContent", (RenderFragment)(list =>
                {
                    foreach (var option in options)
                    {
                        list.OpenComponent<MudSelectItem<Guid?>>(0);
                        // The key is cast to Guid? so each item's value matches the select's Guid?
                        // type.
                        list.AddComponentParameter(1, "Value", (Guid?)option.Key);
                        list.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, option.Value)));
                        list.CloseComponent();
                    }
                }));
                field.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Countries are the root tier, so they are fetched by type rather than by parent.
        var countriesResult = await Api.GetByTypeAsync(1);
        if (countriesResult.IsSuccess && countriesResult.Value is not null)
        {
            _countries = countriesResult.Value
                .Select(p => new KeyValueOption { Key = p.Id, Value = p.Name })
                .ToList();
        }
        else
        {
            Snackbar.Add(countriesResult.Error ?? "تعذّر تحميل الدول", Severity.Error);
        }

        // Each tier falls back to the first loaded option when the seeded one is absent.
        var countryId = InitialCountryId ?? PickDefault(_countries, "0dc3541c-11f4-488e-982c-08d89ef29329");
        // Without a country nothing below can load, and LocationsChanged is not raised either.
        if (countryId is null)
        {
            return;
        }

        _countryId = countryId;
        _cities = await LoadChildrenAsync(countryId.Value);

        var cityId = InitialCityId ?? PickDefault(_cities, "0dc7841c-22f4-778e-922c-08d89ef54889");
        if (cityId is null)
        {
            // A country with no cities still reports an empty location list.
            await NotifyLocationsAsync([]);
            return;
        }

        _cityId = cityId;
        _locations = await LoadChildrenAsync(cityId.Value);
        await NotifyLocationsAsync(_locations);

        var locationId = InitialLocationId ?? PickDefault(_locations, "0dc3881c-42f4-128e-852c-08d89ef25689");
        if (locationId is null)
        {
            return;
        }

        _locationId = locationId;
        _streets = await LoadChildrenAsync(locationId.Value);

        var streetId = StreetId ?? PickDefault(_streets, "0dc3651c-82f4-488e-692c-08d89ef28989");
        // StreetIdChanged is raised only when a default was actually picked; a bound StreetId is
        // kept, and with no streets the value stays null.
        if (streetId != StreetId)
        {
            StreetId = streetId;
            await StreetIdChanged.InvokeAsync(streetId);
        }
    }

    /// <summary>
    /// Resets city, location and street before the first await, so the lower selects are disabled
    /// and emptied before cities reload.
    /// </summary>
    private async Task OnCountryChangedAsync(Guid? id)
    {
        _countryId = id;
        _cityId = null;
        _locationId = null;
        _locations.Clear();
        _streets.Clear();
        await NotifyLocationsAsync([]);
        await SetStreetAsync(null);

        _cities = id is null ? [] : await LoadChildrenAsync(id.Value);
    }

    /// <summary>
    /// Keeps the country, drops location and street, then sends the new location list, or an empty
    /// one when cleared, to LocationsChanged.
    /// </summary>
    private async Task OnCityChangedAsync(Guid? id)
    {
        _cityId = id;
        _locationId = null;
        _streets.Clear();
        await SetStreetAsync(null);

        _locations = id is null ? [] : await LoadChildrenAsync(id.Value);
        await NotifyLocationsAsync(_locations);
    }

    /// <summary>
    /// Only the street tier depends on a location, so just the street value and list are reset.
    /// </summary>
    private async Task OnLocationChangedAsync(Guid? id)
    {
        _locationId = id;
        await SetStreetAsync(null);

        _streets = id is null ? [] : await LoadChildrenAsync(id.Value);
    }

    private async Task OnStreetChangedAsync(Guid? id)
    {
        await SetStreetAsync(id);
    }

    /// <summary>
    /// Skips the callback when the value is unchanged; for example, resetting an already-null
    /// street raises nothing.
    /// </summary>
    private async Task SetStreetAsync(Guid? id)
    {
        if (StreetId == id)
        {
            return;
        }

        StreetId = id;
        await StreetIdChanged.InvokeAsync(id);
    }

    /// <summary>
    /// A failure or a null payload shows an error snackbar and yields an empty list, so callers
    /// always get a list.
    /// </summary>
    private async Task<List<KeyValueOption>> LoadChildrenAsync(Guid parentId)
    {
        var result = await Api.GetChildrenAsync(parentId);
        if (result.IsSuccess && result.Value is not null)
        {
            return result.Value;
        }

        Snackbar.Add(result.Error ?? "تعذّر تحميل المواقع", Severity.Error);
        return [];
    }

    private Task NotifyLocationsAsync(List<KeyValueOption> locations)
    {
        // Returns a completed task when no handler is bound, so callers can always await it.
        return LocationsChanged.HasDelegate ? LocationsChanged.InvokeAsync(locations) : Task.CompletedTask;
    }

    /// <summary>
    /// Returns null for an empty list, the seeded id when it is among the options, otherwise the
    /// first option's key; for example, options [A, B] without the seeded id give A.
    /// </summary>
    private static Guid? PickDefault(List<KeyValueOption> options, string seededId)
    {
        if (options.Count == 0)
        {
            return null;
        }

        var seeded = new Guid(seededId);
        return options.Any(o => o.Key == seeded) ? seeded : options[0].Key;
    }
}
