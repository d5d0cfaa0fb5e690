/*
 * Builds the inputs of the entry forms as render fragments, plus Cell, which places a label and
 * one such input in a grid item. Each input takes the current value and a setter, and wires the
 * setter as its change callback with owner as the receiver, so the owning component re-renders
 * after a change. A form nests them, as in Cell(..., Select(...)), and the value shown is the one
 * passed when the fragment was built. Each render of the form therefore has to build the fragments
 * again to show updated values.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace IxdaLor.ERP.Web.Components.Shared;

/// <summary>
/// The pieces the C# entry forms build their grid of: a labelled cell (a FormField in a MudItem)
/// and the inputs put in it, each handing its value to a setter of the form that owns it.
/// </summary>
public static class Fields
{
    /// <summary>xs and sm are the MudItem's column spans out of 12.</summary>
    public static RenderFragment Cell(int xs, int sm, string label, bool required, RenderFragment input) => b =>
    {
        b.OpenComponent<MudItem>(0);
        b.AddComponentParameter(1, "xs", xs);
        b.AddComponentParameter(2, "sm", sm);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(i =>
        {
            i.OpenComponent<FormField>(4);
            i.AddComponentParameter(5, "Label", label);
            i.AddComponentParameter(6, "Required", required);
            // The input fragment becomes the FormField's child content, so the label and the
            // required mark wrap it.
            i.AddAttribute(7, "ChildContent", input);
            i.CloseComponent();
        }));
        b.CloseComponent();
    };

    /// <summary>A value none of the options holds (an empty id) shows as no choice.</summary>
    public static RenderFragment Select<T>(object owner, T value, Action<T> set, IEnumerable<(T Value, string? Text)> options) => b =>
    {
        b.OpenComponent<MudSelect<T>>(0);
        b.AddComponentParameter(1, "Variant", Variant.Outlined);
        b.AddComponentParameter(2, "Margin", Margin.Dense);
        b.AddComponentParameter(3, "Dense", true);
        b.AddComponentParameter(4, "Value", value);
        b.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create(owner, set));
        // The display text of a value comes from the first option whose value is equal under the
        // default comparer. When nothing matches, FirstOrDefault returns a default tuple whose
        // Text is null, so nothing is shown.
        b.AddComponentParameter(6, "ToStringFunc", new Func<T?, string?>(v => options.FirstOrDefault(o => EqualityComparer<T>.Default.Equals(o.Value, v)).Text));
        b.AddAttribute(7, "ChildContent", (RenderFragment)(items =>
        {
            // options is enumerated here on every render and again on every text lookup above. It
            // is read once per option per render, in the order given, which is the order of the
            // dropdown.
            foreach (var (v, text) in options)
            {
                items.OpenComponent<MudSelectItem<T>>(8);
                items.AddComponentParameter(9, "Value", v);
                items.AddAttribute(10, "ChildContent", (RenderFragment)(t => t.AddContent(11, text)));
                items.CloseComponent();
            }
        }));
        b.CloseComponent();
    };

    public static RenderFragment Number<T>(object owner, T value, Action<T> set, bool readOnly = false) => b =>
    {
        b.OpenComponent<MudNumericField<T>>(0);
        b.AddComponentParameter(1, "Variant", Variant.Outlined);
        b.AddComponentParameter(2, "Margin", Margin.Dense);
        b.AddComponentParameter(3, "HideSpinButtons", true);
        // Spin buttons are hidden, and readOnly shows the value without allowing edits, for fields
        // whose value is worked out elsewhere.
        b.AddComponentParameter(4, "ReadOnly", readOnly);
        b.AddComponentParameter(5, "Value", value);
        b.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create(owner, set));
        b.CloseComponent();
    };

    public static RenderFragment Date(object owner, DateTime? value, Action<DateTime?> set) => b =>
    {
        b.OpenComponent<MudDatePicker>(0);
        b.AddComponentParameter(1, "Variant", Variant.Outlined);
        b.AddComponentParameter(2, "Margin", Margin.Dense);
        // Dates are displayed as year-month-day with zero-padded parts. The value is nullable, so
        // a cleared picker hands null to the setter.
        b.AddComponentParameter(3, "DateFormat", "yyyy-MM-dd");
        b.AddComponentParameter(4, "Date", value);
        b.AddComponentParameter(5, "DateChanged", EventCallback.Factory.Create(owner, set));
        b.CloseComponent();
    };

    public static RenderFragment Text(object owner, string? value, Action<string> set) => b =>
    {
        b.OpenComponent<MudTextField<string>>(0);
        b.AddComponentParameter(1, "Variant", Variant.Outlined);
        b.AddComponentParameter(2, "Margin", Margin.Dense);
        b.AddComponentParameter(3, "Value", value);
        b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create(owner, set));
        b.CloseComponent();
    };
}
