/*
 * Builds a fixed-size window of key buttons from the row table, then adds a row for space and
 * backspace. A click types the key's text into the focused TextBox of the active window that is
 * not the keyboard, or of the main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.Controls
{
    /// <summary>
    /// On-screen keyboard (ERPServices.DisplayWindowsKeyboard; kept out of a Keyboard namespace, which would hide
    /// System.Windows.Input.Keyboard in every view): each key types its character into the text box that had the keyboard
    /// focus in the application's other windows.
    /// </summary>
    public class TouchScreenKeyboard : Window
    {
        /// <summary>
        /// Each string becomes one grid row, and each character becomes a key whose caption and
        /// typed text are that character.
        /// </summary>
        private static readonly string[] Rows = { "1234567890", "ضصثقفغعهخحجد", "شسيبلاتنمكط", "ئءؤرلاىةوزظ", "qwertyuiop", "asdfghjkl", "zxcvbnm.@" };

        public TouchScreenKeyboard()
        {
            Title = "Keyboard";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            var panel = new StackPanel();
            foreach (var row in Rows)
            {
                var line = new UniformGrid { Rows = 1 };
                foreach (var key in row)
                    line.Children.Add(KeyButton(key.ToString(), key.ToString()));
                panel.Children.Add(line);
            }
            var last = new UniformGrid { Rows = 1 };
            last.Children.Add(KeyButton("Space", " "));
            // The backspace key sends "\b", which Type treats as a delete rather than as text.
            last.Children.Add(KeyButton("⌫", "\b"));
            panel.Children.Add(last);
            Content = panel;
        }

        private static Button KeyButton(string caption, string text)
        {
            // Focusable = false stops a click from moving keyboard focus onto the button itself.
            var button = new Button { Content = caption, MinWidth = 40, MinHeight = 40, Focusable = false };
            button.Click += (_, _) => Type(text);
            return button;
        }

        private static void Type(string text)
        {
            // The keyboard's own window is skipped so that keys reach the window being typed into.
            // If no other window is active, the main window is used.
            var owner = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w is not TouchScreenKeyboard)
                        ?? System.Windows.Application.Current.MainWindow;
            if (owner == null || FocusManager.GetFocusedElement(owner) is not TextBox box) return;
            if (text == "\b")
            {
                // Backspace removes the selection if there is one. Otherwise it removes the
                // character before the caret and moves the caret back one; at caret 0 nothing
                // changes.
                if (box.SelectionLength > 0) box.SelectedText = string.Empty;
                else if (box.CaretIndex > 0) { var at = box.CaretIndex - 1; box.Text = box.Text.Remove(at, 1); box.CaretIndex = at; }
                return;
            }
            box.SelectedText = text;
            box.CaretIndex += text.Length;
            box.SelectionLength = 0;
        }
    }
}
