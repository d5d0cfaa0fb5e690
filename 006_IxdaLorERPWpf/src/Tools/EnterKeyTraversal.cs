/*
 * Makes the Enter key move keyboard focus to the next element inside any FrameworkElement whose
 * attached IsEnabled is true. Turning the property on hooks PreviewKeyDown plus a Loaded handler
 * that hooks it again; turning it off removes both. The key handler skips buttons, combo boxes,
 * data grid cells, the editable combo text part and opted-out elements. Otherwise it marks the key
 * handled and moves focus forward with wrap-around. Each step can be logged to a file when a
 * marker file exists.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.Tools
{
    public class EnterKeyTraversal
    {
        // Instrumentation. Enable by dropping an empty file named "enter-trace.on"
        // into the application output folder.
        private static readonly bool _trace = File.Exists(Path.Combine(AppContext.BaseDirectory, "enter-trace.on"));

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(EnterKeyTraversal), new UIPropertyMetadata(false, IsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void Trace(string message)
        {
            if (!_trace)
            {
                return;
            }

            try
            {
                // Logging errors are swallowed so tracing cannot interrupt key handling.
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "enter-trace.log"),
                    DateTime.Now.ToString("HH:mm:ss.fff") + "  " + message + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        private static void ue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            // OriginalSource is the innermost element that received the key, not the element the
            // handler was attached to, so the skip checks apply to the actual focused control.
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            Trace("Enter on " + (source == null ? e.OriginalSource?.GetType().Name : source.GetType().Name + "/" + source.Name));

            // leave controls that already understand Enter alone
            if (e.OriginalSource is Button || e.OriginalSource is ComboBox || e.OriginalSource is DataGridCell)
            {
                Trace("  -> skipped (Button/ComboBox/DataGridCell)");
                return;
            }

            if (source == null)
            {
                Trace("  -> skipped (OriginalSource is not FrameworkElement)");
                return;
            }

            // The editable text part of a combo box, or an element opted out through its Tag.
            if (source.Name == "PART_EditableTextBox" || (source.Tag != null && source.Tag.ToString() == "IgnoreEnterKeyTraversal"))
            {
                Trace("  -> skipped (editable combo part / opted out)");
                return;
            }

            // Marking the event handled stops Enter from being processed further once focus is
            // moved here.
            e.Handled = true;

            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
            // Wrapped lets focus return to the first element after the last one instead of
            // stopping.
            request.Wrapped = true;
            bool moved = source.MoveFocus(request);
            Trace("  -> MoveFocus=" + moved + " now=" + (Keyboard.FocusedElement as FrameworkElement)?.Name);
        }

        private static void IsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // Removing before adding keeps a single subscription when the property is set true
                // repeatedly; removal works with a new delegate because delegates for the same
                // static method compare equal.
                element.PreviewKeyDown -= new KeyEventHandler(ue_PreviewKeyDown);
                element.PreviewKeyDown += new KeyEventHandler(ue_PreviewKeyDown);
                // re-attach once loaded
                element.Loaded -= new RoutedEventHandler(ue_Loaded);
                element.Loaded += new RoutedEventHandler(ue_Loaded);
                Trace("attached to " + element.GetType().Name + "/" + element.Name);
            }
            else
            {
                element.PreviewKeyDown -= new KeyEventHandler(ue_PreviewKeyDown);
                element.Loaded -= new RoutedEventHandler(ue_Loaded);
            }
        }

        private static void ue_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // The same remove-then-add runs on each Loaded, so an element loaded several times
            // still has one handler.
            element.PreviewKeyDown -= new KeyEventHandler(ue_PreviewKeyDown);
            element.PreviewKeyDown += new KeyEventHandler(ue_PreviewKeyDown);
        }
    }
}
