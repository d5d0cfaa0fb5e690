/*
 * Reads three support contact values (phone, WhatsApp, email) from the localization resources and
 * shows a row for each one that has a value. When none is set, it shows a note in their place.
 * Clicking a row hands a tel:, wa.me or mailto: link to the shell. Phone numbers go through Digits
 * first so the link holds only digits and an optional leading plus.
 */
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.View.Login;

public partial class ContactUsDialog : Window
{
    private readonly string _phone;
    private readonly string _whatsApp;
    private readonly string _email;

    public ContactUsDialog()
    {
        InitializeComponent();

        // The fields are filled here once and never change, so the click handlers always use the
        // same values the rows display.
        _phone = Value("SupportPhone");
        _whatsApp = Value("SupportWhatsApp");
        _email = Value("SupportEmail");

        PhoneValue.Text = _phone;
        WhatsAppValue.Text = _whatsApp;
        EmailValue.Text = _email;

        PhoneRow.Visibility = Show(_phone);
        WhatsAppRow.Visibility = Show(_whatsApp);
        EmailRow.Visibility = Show(_email);

        // Nothing configured at all → say so instead of leaving a blank box.
        if (_phone.Length == 0 && _whatsApp.Length == 0 && _email.Length == 0)
        {
            EmptyNote.Visibility = Visibility.Visible;
        }
    }

    /// Trimmed resource value, empty when the row was left unconfigured.
    private static string Value(string key)
    {
        string value = TranslationSource.Instance[key] ?? string.Empty;
        // A missing, blank or whitespace resource counts as unconfigured, and so does a value that
        // is identical to its own key.
        return !string.IsNullOrWhiteSpace(value) && value != key ? value.Trim() : string.Empty;
    }

    private static Visibility Show(string value) => value.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// A row with an empty value is collapsed, so a click normally only happens when there is a
    /// value to dial.
    /// </summary>
    private void PhoneRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => Launch("tel:" + Digits(_phone));
    private void WhatsAppRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => Launch("https://wa.me/" + Digits(_whatsApp));
    private void EmailRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => Launch("mailto:" + _email);

    /// Keeps a leading '+' and digits only, so autodial links are valid.
    private static string Digits(string value)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in value)
        {
            // Only a '+' that comes before any kept character is appended. For example, "+1 (555)
            // 010-2030" becomes "+15550102030", while "1+2" becomes "12".
            if (char.IsDigit(c) || (c == '+' && sb.Length == 0)) sb.Append(c);
        }
        return sb.ToString();
    }

    /// Best effort: never let a failed launch break the dialog.
    private static void Launch(string uri)
    {
        try
        {
            // UseShellExecute lets the system's registered handler open the tel:, https or mailto:
            // link.
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
        catch (Exception) { }
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Close();
}
