/*
 * Configures a DotNetKit auto-complete combo box and adds an attached behavior that lets Enter
 * commit typed text. The setting passes every filter query to a callback and matches items by
 * case-insensitive substring. The behavior keeps a per-combo flag for keyboard navigation through
 * the list. When Enter is pressed with the dropdown open and no navigation, the typed text is
 * matched to an item.
 */
using DotNetKit.Windows.Controls;
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.Controls;

public class AutoCompleteComboBoxSetting : DotNetKit.Windows.Controls.AutoCompleteComboBoxSetting
{
	/// <summary>
	/// Receives each query string passed to GetFilter, before the predicate is built.
	/// </summary>
	private readonly Action<string> _action;
	public AutoCompleteComboBoxSetting(Action<string> action)
	{
		_action = action;
	}

	public override Predicate<object> GetFilter(string query, Func<object, string?> stringFromItem)
	{
		_action(query);
		// Substring match ignoring case: query "ap" keeps both "Apple" and "Grape".
		return item => stringFromItem(item).IndexOf(query, StringComparison.InvariantCultureIgnoreCase) >= 0;
	}
	public override int MaxSuggestionCount => 100;
	public override TimeSpan Delay => TimeSpan.FromMilliseconds(300);

}

public static class AutoCompleteEnterBehavior
{
	/// <summary>
	/// Setting Enable to true on a ComboBox wires the key, dropdown and text handlers; elements
	/// that are not combo boxes are ignored.
	/// </summary>
	public static readonly DependencyProperty EnableProperty =
		DependencyProperty.RegisterAttached("Enable", typeof(bool), typeof(AutoCompleteEnterBehavior),
			new PropertyMetadata(false, OnEnableChanged));

	/// <summary>
	/// Per-combo flag set to true by Up, Down, PageUp or PageDown and reset when the dropdown opens
	/// or the text changes.
	/// </summary>
	private static readonly DependencyProperty KeyboardNavigatedProperty =
		DependencyProperty.RegisterAttached("KeyboardNavigated", typeof(bool), typeof(AutoCompleteEnterBehavior),
			new PropertyMetadata(false));

	public static bool GetEnable(DependencyObject element)
	{
		return (bool)element.GetValue(EnableProperty);
	}

	public static void SetEnable(DependencyObject element, bool value)
	{
		element.SetValue(EnableProperty, value);
	}

	private static void OnEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not ComboBox combo)
		{
			return;
		}

		// Handlers are removed before any are added, so setting true repeatedly never subscribes
		// twice and setting false leaves none attached.
		combo.PreviewKeyDown -= OnPreviewKeyDown;
		combo.DropDownOpened -= OnDropDownOpened;
		// TextChanged bubbles up from the inner TextBox, so it is attached as a routed handler
		// rather than a combo event.
		combo.RemoveHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));

		if (e.NewValue is not true)
		{
			return;
		}

		combo.PreviewKeyDown += OnPreviewKeyDown;
		combo.DropDownOpened += OnDropDownOpened;
		combo.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
	}

	private static void OnDropDownOpened(object? sender, EventArgs e)
	{
		((DependencyObject)sender!).SetValue(KeyboardNavigatedProperty, false);
	}

	private static void OnTextChanged(object sender, TextChangedEventArgs e)
	{
		((DependencyObject)sender).SetValue(KeyboardNavigatedProperty, false);
	}

	private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
	{
		var combo = (ComboBox)sender;
		switch (e.Key)
		{
			case Key.Up:
			case Key.Down:
			case Key.PageUp:
			case Key.PageDown:
				combo.SetValue(KeyboardNavigatedProperty, true);
				break;
			// Enter only commits when the dropdown is open and the user has not moved through the
			// list by keyboard; otherwise this handler leaves it alone.
			case Key.Enter when combo.IsDropDownOpen &&
			                    (bool)combo.GetValue(KeyboardNavigatedProperty) == false:
				{
					// Text is captured before the dropdown closes and written back when nothing
					// matches, so the typed text remains.
					var text = combo.Text;
					var match = FindItemByText(combo, text);

					combo.IsDropDownOpen = false;
					if (match != null)
					{
						combo.SelectedItem = match;
					}
					else
					{
						combo.Text = text;
					}

					break;
				}
		}
	}

	/// <summary>
	/// Returns the first item whose text equals the input ignoring case, else the first whose text
	/// starts with it: items Apple and Applesauce with input "app" give Apple. Blank input gives
	/// null.
	/// </summary>
	private static object? FindItemByText(ComboBox combo, string text)
	{
		if (string.IsNullOrWhiteSpace(text))
		{
			return null;
		}

		object? startsWithMatch = null;

		foreach (var item in combo.Items)
		{
			var itemText = GetItemText(combo, item);
			if (string.IsNullOrEmpty(itemText))
			{
				continue;
			}

			if (string.Equals(itemText, text, StringComparison.CurrentCultureIgnoreCase))
			{
				return item;
			}

			if (startsWithMatch == null &&
			    itemText.StartsWith(text, StringComparison.CurrentCultureIgnoreCase))
			{
				startsWithMatch = item;
			}
		}

		return startsWithMatch;
	}

	private static string? GetItemText(ComboBox combo, object item)
	{
		if (item == null)
		{
			return null;
		}

		// TextSearch.TextPath takes priority over DisplayMemberPath; with neither set, the item's
		// ToString is used.
		var textPath = TextSearch.GetTextPath(combo);
		if (string.IsNullOrEmpty(textPath))
		{
			textPath = combo.DisplayMemberPath;
		}

		if (string.IsNullOrEmpty(textPath))
		{
			return item.ToString();
		}

		// A throwaway dependency object evaluates the property path against the item through a
		// one-time binding, which is then cleared.
		var evaluator = new TextEvaluator();
		BindingOperations.SetBinding(evaluator, TextEvaluator.ValueProperty,
			new Binding(textPath) { Source = item, Mode = BindingMode.OneTime });

		var value = evaluator.GetValue(TextEvaluator.ValueProperty);
		BindingOperations.ClearBinding(evaluator, TextEvaluator.ValueProperty);

		return value?.ToString();
	}

	private sealed class TextEvaluator : DependencyObject
	{
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(object), typeof(TextEvaluator));
	}
}
