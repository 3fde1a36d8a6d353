/*
 * Modal password prompt. Ask builds it with the given message. It sets the owner to the given
 * window, or, with no owner, centres it on screen and gives it a taskbar button. It returns the
 * typed text only when OK closed it.
 */
using System.Windows;

namespace ZipRush;

/// <summary>Password prompt.</summary>
public partial class PasswordDialog : Window
{
    private PasswordDialog(string message)
    {
        InitializeComponent();
        Msg.Text = message;
        Loaded += (_, _) => Box.Focus();
    }

    private void OnOk(object sender, RoutedEventArgs e) => DialogResult = true;

    /// <summary>Prompts for a password. Returns null on cancel or empty input.</summary>
    public static string? Ask(Window? owner, string message)
    {
        var dlg = new PasswordDialog(message);
        if (owner is not null) dlg.Owner = owner;
        else { dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen; dlg.ShowInTaskbar = true; }
        // ShowDialog returns a nullable bool, so a false or null result counts as cancel, and an
        // empty password also yields null.
        return dlg.ShowDialog() == true && dlg.Box.Password.Length > 0 ? dlg.Box.Password : null;
    }
}
